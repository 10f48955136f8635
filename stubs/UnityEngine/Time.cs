// Stand-in for Unity's Time: the engine loop sets the frame's delta and the game time.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }
}
