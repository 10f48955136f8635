// Stand-in for the DOTween tween library (DG.Tweening): position and scale tweens of transforms
// that run on the engine's frames (Engine.Frame steps them).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these two eases exist in this stub, while DOTween offers many more; the Tweener default
    /// of OutQuad matches DOTween's default ease.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        OutSine,
    }

    public class Tweener
    {
        public TweenCallback onComplete;
        internal readonly Component _target;
        internal readonly float _duration;
        internal float _elapsed;
        internal Ease _ease = Ease.OutQuad;
        // Sets the target's value at a progress from 0 to 1.
        internal Action<float> _apply;
        internal bool _done;

        internal Tweener(Component target, float duration)
        {
            _target = target;
            _duration = duration;
        }

        public Tweener SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        // With complete, jumps to the end and runs onComplete.
        public void Kill(bool complete = false)
        {
            if (_done) return;
            _done = true;
            if (complete && _target != null) Finish();
        }

        internal float Eased(float t)
        {
            return _ease == Ease.OutSine ? (float)Math.Sin(t * Math.PI / 2) : 1 - (1 - t) * (1 - t);
        }

        // Dropped without onComplete once its target is destroyed.
        internal void Step(float deltaTime)
        {
            if (_target == null)
            {
                _done = true;
                return;
            }
            _elapsed += deltaTime;
            float t = _duration <= 0 ? 1 : Math.Min(1, _elapsed / _duration);
            if (t < 1)
            {
                _apply(t);
                return;
            }
            _done = true;
            Finish();
        }

        private void Finish()
        {
            _apply(1);
            onComplete?.Invoke();
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tweener> _tweens = new List<Tweener>();

        internal static Tweener Add(Tweener tween)
        {
            _tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tweener tween in _tweens.ToArray())
            {
                if (!tween._done) tween.Step(deltaTime);
            }
            _tweens.RemoveAll(tween => tween._done);
        }

        internal static int Kill(Component target, bool complete)
        {
            int count = 0;
            foreach (Tweener tween in _tweens.ToArray())
            {
                if (tween._done || !ReferenceEquals(tween._target, target)) continue;
                tween.Kill(complete);
                count++;
            }
            return count;
        }

        internal static void Clear()
        {
            _tweens.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = target.position;
            var tween = new Tweener(target, duration);
            tween._apply = t => target.position = Snap(Lerp(start, endValue, tween.Eased(t)), snapping);
            return TweenManager.Add(tween);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = target.localPosition;
            var tween = new Tweener(target, duration);
            tween._apply = t => target.localPosition = Snap(Lerp(start, endValue, tween.Eased(t)), snapping);
            return TweenManager.Add(tween);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.localScale;
            var tween = new Tweener(target, duration);
            tween._apply = t => target.localScale = Lerp(start, new Vector3(endValue, endValue, endValue), tween.Eased(t));
            return TweenManager.Add(tween);
        }

        // Swings the local position around its start, fading out, and ends back at the start.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = target.localPosition;
            var tween = new Tweener(target, duration);
            tween._apply = t =>
            {
                // randomness is ignored: this stub moves along strength's own direction each step,
                // while DOTween's shake picks randomized directions.
                float k = t >= 1 ? 0 : (float)Math.Sin(t * vibrato * Math.PI) * (fadeOut ? 1 - t : 1);
                target.localPosition = Snap(new Vector3(start.x + strength.x * k, start.y + strength.y * k, start.z + strength.z * k), snapping);
            };
            return TweenManager.Add(tween);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }
}
