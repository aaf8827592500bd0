// Small working replacement for the DOTween tweening library: tweens, sequences, eases, loops and the shortcuts called.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only a few of DOTween's eases; Unset falls back to OutQuad, as DOTween's default does.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, elapsed, seqStart;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve curve;
        internal bool started, killed, completed, relative;
        internal TweenCallback onUpdate, onComplete;

        /// <summary>With its loops; endless ones never end.</summary>
        public float Duration() => loops < 0 ? float.PositiveInfinity : duration * loops;
        /// <summary>
        /// Stops without completing; DOTween's Kill(true), which jumps to the end first, has no
        /// counterpart here.
        /// </summary>
        public void Kill() => killed = true;

        internal abstract void Startup();
        internal abstract void Goto(float position);

        internal float Eased(float ratio)
        {
            if (curve != null) return curve.Evaluate(ratio);
            switch (ease)
            {
                case Ease.Linear: return ratio;
                case Ease.InQuad: return ratio * ratio;
                case Ease.InOutQuad: return ratio < 0.5f ? 2 * ratio * ratio : 1 - 2 * (1 - ratio) * (1 - ratio);
                case Ease.InCubic: return ratio * ratio * ratio;
                case Ease.OutCubic: return 1 - (1 - ratio) * (1 - ratio) * (1 - ratio);
                case Ease.InOutCubic: return ratio < 0.5f ? 4 * ratio * ratio * ratio : 1 - 4 * (1 - ratio) * (1 - ratio) * (1 - ratio);
                default: return 1 - (1 - ratio) * (1 - ratio);
            }
        }

        /// <summary>Shows the tween at a time from its start, loops and yoyo included.</summary>
        internal void Render(float time)
        {
            float position = duration;
            if (duration > 0)
            {
                int loop = (int)(time / duration);
                if (loops >= 0 && loop >= loops) loop = loops - 1;
                else position = time - loop * duration;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) position = duration - position;
            }
            Goto(position);
            if (!killed) onUpdate?.Invoke();
        }

        /// <summary>One frame of a tween that is not inside a sequence; false once it is over.</summary>
        internal bool Update(float dt)
        {
            if (killed) return false;
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            Render(Math.Min(elapsed, Duration()));
            if (killed) return false;
            if (elapsed < Duration()) return true;
            onComplete?.Invoke();
            return false;
        }
    }

    public class Tweener : Tween
    {
        readonly Action<bool> startup;
        readonly Action<float> apply;

        internal Tweener(float duration, Action<bool> startup, Action<float> apply)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            ease = Ease.OutQuad;
            DOTween.Add(this);
        }

        internal override void Startup() => startup(relative);
        internal override void Goto(float position) => apply(Eased(duration > 0 ? position / duration : 1));
    }

    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Join(Tween t) => Insert(lastStart, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            t.seqStart = lastStart = atPosition;
            duration = Math.Max(duration, atPosition + t.Duration());
            children.Add(t);
            return this;
        }

        internal override void Startup() { }

        /// <summary>A nested tween starts when the sequence reaches it; going back, those passed rewind first.</summary>
        internal override void Goto(float position)
        {
            float at = duration > 0 ? Eased(position / duration) * duration : duration;
            for (int i = children.Count - 1; i >= 0; i--)
                if (children[i].started && at < children[i].seqStart) children[i].Render(0);
            foreach (var c in children)
            {
                if (killed) return;
                if (at < c.seqStart) continue;
                if (!c.started) { c.started = true; c.Startup(); }
                float local = Math.Min(at - c.seqStart, c.Duration());
                if (c.completed && local >= c.Duration()) continue;
                c.Render(local);
                if (local >= c.Duration()) { c.completed = true; c.onComplete?.Invoke(); }
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent driver;

        public static Sequence Sequence() => new Sequence();

        public static void KillAll()
        {
            foreach (var t in active) t.killed = true;
            active.Clear();
        }

        internal static void Add(Tween t)
        {
            if (!driver) driver = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            active.Add(t);
        }

        internal static void Remove(Tween t) => active.Remove(t);

        /// <summary>The engine object that moves every running tween on by the frame time.</summary>
        internal class DOTweenComponent : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in active.ToArray())
                    if (!t.Update(Time.deltaTime)) active.Remove(t);
            }

            void OnDestroy() => KillAll();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, Func<Vector3, Vector3> target = null)
        {
            Vector3 from = default, to = end;
            return new Tweener(duration, relative => { from = get(); to = relative ? from + end : target?.Invoke(from) ?? end; },
                r => set(from + (to - from) * r));
        }

        static Tweener To(Func<float> get, Action<float> set, float end, float duration) =>
            To(() => new Vector3(get(), 0), v => set(v.x), new Vector3(end, 0), duration);

        static Tweener Fade(Func<Color> get, Action<Color> set, float alpha, float duration) =>
            To(() => get().a, a => { Color c = get(); c.a = a; set(c); }, alpha, duration);

        public static Tweener DOMoveX(this Transform t, float end, float duration) =>
            To(() => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), end, duration);

        public static Tweener DOMoveY(this Transform t, float end, float duration) =>
            To(() => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), end, duration);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) => To(() => t.localScale, s => t.localScale = s, end, duration);

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(Vector3.one * end, duration);

        public static Tweener DOScaleX(this Transform t, float end, float duration) =>
            To(() => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), end, duration);

        public static Tweener DOScaleY(this Transform t, float end, float duration) =>
            To(() => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), end, duration);

        /// <summary>Fast turns each axis the short way round; FastBeyond360 goes the whole way to the end angles.</summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            To(() => t.eulerAngles, e => t.eulerAngles = e, end, duration,
                mode == RotateMode.Fast ? from => from + new Vector3(Delta(end.x - from.x), Delta(end.y - from.y), Delta(end.z - from.z)) : null);

        static float Delta(float d) => ((d % 360) + 540) % 360 - 180;

        /// <summary>Swings the rotation about its start by up to strength, vibrato times over the duration.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 from = default;
            float phase = 0;
            return new Tweener(duration, _ => { from = t.eulerAngles; phase = UnityEngine.Random.Range(-randomness, randomness) * Mathf.PI / 180; },
                r => t.eulerAngles = r >= 1 ? from : from + strength * (Mathf.Sin(r * vibrato * 2 * Mathf.PI + phase) * (fadeOut ? 1 - r : 1)))
                .SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this SpriteRenderer sp, float alpha, float duration) => Fade(() => sp.color, c => sp.color = c, alpha, duration);

        public static Tweener DOFade(this TextMeshPro text, float alpha, float duration) => Fade(() => text.color, c => text.color = c, alpha, duration);

        public static Tweener DOColor(this Text text, Color end, float duration)
        {
            Color from = default;
            return new Tweener(duration, _ => from = text.color, r => text.color = Color.Lerp(from, end, r));
        }
    }
}
