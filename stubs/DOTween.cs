// Replacement for DOTween (DG.Tweening): tweens advance every frame by Time.deltaTime to their end
// value, taking their start value when they begin; a Sequence plays its parts in turn and loops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal float duration, elapsed;
        internal bool killed, complete;
        internal Func<Action<float>> begin;
        private Action<float> _apply;

        public bool IsActive() => !killed && !complete;

        /// <summary>
        /// Killing only flags the tween, which is dropped at the next DOTween.Step. The real Kill
        /// also takes an optional complete flag that this stub lacks.
        /// </summary>
        public void Kill() => killed = true;

        /// <summary>Returns the part of dt left over once the tween completes.</summary>
        internal virtual float Advance(float dt)
        {
            _apply = _apply ?? begin();
            elapsed += dt;
            // Progress is applied linearly here. Real DOTween eases tweens with Ease.OutQuad by
            // default, so values part way through a tween differ from Unity's.
            _apply(Math.Min(elapsed / duration, 1f));
            complete = elapsed >= duration;
            return complete ? elapsed - duration : 0f;
        }

        internal virtual void Restart()
        {
            elapsed = 0f;
            complete = false;
            _apply = null;
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        private readonly List<Tween> _parts = new List<Tween>();
        private int _index, _loops = 1, _loopsDone;

        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            _parts.Add(tween);
            return this;
        }

        public Sequence SetLoops(int loops)
        {
            _loops = loops;
            return this;
        }

        internal override float Advance(float dt)
        {
            while (IsActive() && _parts.Count > 0)
            {
                dt = _parts[_index].Advance(dt);
                if (!_parts[_index].complete)
                    return 0f;
                if (++_index < _parts.Count)
                    continue;
                if (_loops != -1 && ++_loopsDone >= _loops)
                    complete = true;
                else
                    Restart();
            }
            return dt;
        }

        internal override void Restart()
        {
            _index = 0;
            _parts.ForEach(part => part.Restart());
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => _Add(new Sequence());

        internal static T _Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static Tweener To(float duration, Func<Action<float>> begin) => _Add(new Tweener { duration = duration, begin = begin });

        internal static void Step(float dt)
        {
            foreach (var tween in tweens.ToList().Where(t => t.IsActive()))
                tween.Advance(dt);
            tweens.RemoveAll(t => !t.IsActive());
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Text target, float endValue, float duration) => DOTween.To(duration, () =>
        {
            float from = target.color.a;
            return t => target.color = new Color(target.color.r, target.color.g, target.color.b, from + (endValue - from) * t);
        });

        public static Tweener DOColor(this Text target, Color endValue, float duration) => DOTween.To(duration, () =>
        {
            var from = target.color;
            return t => target.color = Color.Lerp(from, endValue, t);
        });

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) => DOTween.To(duration, () =>
        {
            var from = target.sizeDelta;
            return t => target.sizeDelta = from + (endValue - from) * t;
        });

        /// <summary>Blendable tweens add their change since the last step, so others can move the target too.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration) => DOTween.To(duration, () =>
        {
            float last = 0f;
            return t => { target.localPosition = target.localPosition + byValue * (t - last); last = t; };
        });

        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration) => DOTween.To(duration, () =>
        {
            float last = 0f;
            return t => { target.localScale = target.localScale + byValue * (t - last); last = t; };
        });
    }
}
