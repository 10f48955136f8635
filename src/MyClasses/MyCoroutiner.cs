using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Runs coroutines for plain classes on a host behaviour, made when there is none (or it was destroyed).
    /// A keyed coroutine can be stopped by its key.
    /// </summary>
    public static class MyCoroutiner
    {
        private class Host : MonoBehaviour
        {
        }

        private static Host _host;
        private static Dictionary<string, Coroutine> _coroutines = new Dictionary<string, Coroutine>();

        private static Host _Host
        {
            get
            {
                if (_host == null)
                {
                    _host = new GameObject("MyCoroutiner").AddComponent<Host>();
                    _coroutines.Clear();
                }
                return _host;
            }
        }

        public static void Start(IEnumerator routine)
        {
            _Host.StartCoroutine(routine);
        }

        public static void Start(string key, IEnumerator routine)
        {
            Stop(key);
            _coroutines[key] = _Host.StartCoroutine(routine);
        }

        public static void Stop(string key)
        {
            Coroutine coroutine;
            if (_host != null && _coroutines.TryGetValue(key, out coroutine))
            {
                _host.StopCoroutine(coroutine);
            }
            _coroutines.Remove(key);
        }
    }
}
