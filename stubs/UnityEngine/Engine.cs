// The engine's loop (not part of Unity's API): the host and the tests run frames and deliver
// taps, drags, keys, focus and quit through it.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static int _frame;
        private static double _time;

        #region Loop

        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._transform._parent is null) Object.DestroyImmediate(go);
            }
            _objects.Clear();
            _coroutines.Clear();
            TweenManager.Clear();
            Input.ClearFrame();
            _frame = 0;
            _time = 0;
            Time.time = 0;
            PlayerPrefs.DropCache();
        }

        // Layout pass, pending Start, Update, tweens, coroutines, LateUpdate, then clean-up.
        public static void Frame(float deltaTime = 1f / 60f)
        {
            _frame++;
            _time += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)_time;
            Layout();
            List<Behaviour> behaviours = Behaviours();
            foreach (Behaviour b in behaviours)
            {
                if (b.isActiveAndEnabled && !b._started)
                {
                    b._started = true;
                    b.Send(Behaviour.Message.Start);
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.isActiveAndEnabled && b._started) b.Send(Behaviour.Message.Update);
            }
            TweenManager.Step(deltaTime);
            StepCoroutines();
            foreach (Behaviour b in Behaviours())
            {
                if (b.isActiveAndEnabled && b._started) b.Send(Behaviour.Message.LateUpdate);
            }
            foreach (GameObject go in _objects)
            {
                if (go._destroyed) Detach(go);
            }
            _objects.RemoveAll(go => go._destroyed);
            Input.ClearFrame();
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static void RemoveDestroyed(GameObject go)
        {
            Detach(go);
            _objects.Remove(go);
        }

        private static void Detach(GameObject go)
        {
            Transform t = go._transform;
            if (!(t._parent is null)) t._parent._children.Remove(t);
            t._parent = null;
        }

        private static List<Behaviour> Behaviours()
        {
            var result = new List<Behaviour>();
            foreach (GameObject go in _objects)
            {
                foreach (Component c in go._components)
                {
                    if (c is Behaviour b) result.Add(b);
                }
            }
            return result;
        }

        // Canvases sit at the screen's centre; layout groups place their active children.
        private static void Layout()
        {
            foreach (GameObject go in _objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._components)
                {
                    if (c is Canvas canvas && canvas._enabled) go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                    if (c is HorizontalLayoutGroup group && group._enabled) Arrange(go._transform, group.spacing);
                }
            }
        }

        private static void Arrange(Transform group, float spacing)
        {
            List<Transform> children = group._children.FindAll(t => t._gameObject._activeSelf && !t._gameObject._destroyed);
            float total = spacing * (children.Count - 1);
            foreach (Transform t in children) total += ((RectTransform)t).sizeDelta.x;
            // Children are centred on the group with no padding, and their sizes are left alone.
            // Unity's HorizontalLayoutGroup places them by its padding and childAlignment (upper
            // left by default) and can resize them.
            float x = -total / 2;
            foreach (Transform t in children)
            {
                float width = ((RectTransform)t).sizeDelta.x;
                t._localPosition = new Vector3(x + width / 2, 0, t._localPosition.z);
                x += width + spacing;
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _routine = routine };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Behaviour owner, IEnumerator routine = null)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (ReferenceEquals(co._owner, owner) && (routine == null || co._routine == routine)) co._done = true;
            }
        }

        // Runs the coroutine to its next yield and notes what it waits for.
        private static void Advance(Coroutine co)
        {
            while (!co._done)
            {
                IEnumerator top = co._stack.Peek();
                if (!top.MoveNext())
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) co._done = true;
                    continue;
                }
                co._resumeFrame = _frame + 1;
                co._resumeTime = 0;
                co._waitFor = null;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co._stack.Push(nested);
                        continue;
                    case Coroutine other:
                        co._waitFor = other;
                        return;
                    case WaitForSeconds wait:
                        co._resumeTime = _time + wait._seconds;
                        return;
                    default:
                        return;
                }
            }
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._done || _frame < co._resumeFrame || _time + 1e-5 < co._resumeTime) continue;
                if (!(co._waitFor is null) && !co._waitFor._done) continue;
                Advance(co);
            }
            _coroutines.RemoveAll(co => co._done);
        }

        #endregion

        #region Input

        // Pointer down, up and click at the target's world position.
        public static void Tap(GameObject target)
        {
            // The target's own handlers always get the tap here, even if another object covers
            // that point, whereas Unity's event system picks the receiver by raycasting from the
            // pointer position.
            if (!target.activeInHierarchy) return;
            var data = new PointerEventData();
            data.position = new Vector2(target.transform.position.x, target.transform.position.y);
            Handler<IPointerDownHandler>(target)?.OnPointerDown(data);
            Handler<IPointerUpHandler>(target)?.OnPointerUp(data);
            Handler<IPointerClickHandler>(target)?.OnPointerClick(data);
        }

        // Begin drag, three drag events on the way from the target's position to the point, end drag.
        public static void Drag(GameObject target, Vector2 screenPoint)
        {
            if (!target.activeInHierarchy) return;
            Vector3 start = target.transform.position;
            var data = new PointerEventData();
            data.position = new Vector2(start.x, start.y);
            Handler<IBeginDragHandler>(target)?.OnBeginDrag(data);
            for (int i = 1; i <= 3; i++)
            {
                data.position = new Vector2(start.x + (screenPoint.x - start.x) * i / 3f, start.y + (screenPoint.y - start.y) * i / 3f);
                Handler<IDragHandler>(target)?.OnDrag(data);
            }
            data.position = screenPoint;
            Handler<IEndDragHandler>(target)?.OnEndDrag(data);
        }

        // The nearest active, enabled handler from the target upwards.
        private static T Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target._transform; !(t is null); t = t._parent)
            {
                foreach (Component c in t._gameObject._components)
                {
                    if (c is T handler && !c._destroyed && (c is Behaviour b ? b.isActiveAndEnabled : t._gameObject.activeInHierarchy)) return handler;
                }
            }
            return null;
        }

        public static void PressKey(KeyCode key)
        {
            Input.SetKeyUp(key);
            Frame();
        }

        public static void SendFocus(bool hasFocus)
        {
            foreach (Behaviour b in Behaviours())
            {
                if (b.isActiveAndEnabled) b.Send(Behaviour.Message.OnApplicationFocus, hasFocus);
            }
        }

        public static void Quit()
        {
            foreach (Behaviour b in Behaviours())
            {
                if (b.isActiveAndEnabled) b.Send(Behaviour.Message.OnApplicationQuit);
            }
        }

        #endregion
    }
}
