// Stand-ins for Unity's coroutine types; Engine runs them (see Engine.StepCoroutines).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        // What it waits for: a frame number, a game time, or another coroutine.
        internal int _resumeFrame;
        internal double _resumeTime;
        internal Coroutine _waitFor;

        internal Coroutine()
        {
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }
}
