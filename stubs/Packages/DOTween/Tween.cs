// Stand-in for DOTween (DG.Tweening): tweens advanced by the stand-in engine's frames that really move their
// target's value from its start to its end over the duration (OutQuad easing, DOTween's default), with
// callbacks, kill (on completion, or when the target is destroyed), playing backwards, restart and new values.
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    /// <summary>Scrambled characters are not drawn here: the text is typed out plainly.</summary>
    public enum ScrambleMode { None }

    public abstract class Tween
    {
        internal float elapsed, duration;
        internal bool started, playing = true, backwards, autoKill = true, active = true, richText;
        internal object target, id;
        internal TweenCallback onComplete, onRewind, onUpdate, onKill;

        protected Tween() { DOTween.Add(this); }

        internal abstract void Startup();
        internal abstract void Apply(float t);

        internal void Goto(float time)
        {
            if (!started) { started = true; Startup(); }
            elapsed = Mathf.Clamp(time, 0f, duration);
            float t = duration > 0 ? elapsed / duration : 1f;
            // The easing is always OutQuad here, as there is no SetEase, while DOTween applies
            // whichever ease was set on the tween, with OutQuad only as its default.
            Apply(t * (2 - t));
            onUpdate?.Invoke();
        }

        internal void Tick(float dt)
        {
            if (!playing) return;
            Goto(elapsed + (backwards ? -dt : dt));
            if (backwards ? elapsed > 0f : elapsed < duration) return;
            playing = false;
            if (backwards) onRewind?.Invoke();
            else
            {
                onComplete?.Invoke();
                if (autoKill) Kill();
            }
        }

        internal void Kill()
        {
            if (!active) return;
            active = false;
            playing = false;
            onKill?.Invoke();
        }

        public void PlayForward() { backwards = false; playing = active; }
        internal void PlayBackwards() { backwards = true; playing = active; }

        internal void Restart()
        {
            if (started) Goto(0f);
            PlayForward();
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>Gives the tween a new start and end (and duration) and rewinds it to the start, still playing.</summary>
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration);
    }

    /// <summary>A tween of one value of type T through a getter and a setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> m_getter;
        readonly DOSetter<T> m_setter;
        readonly Func<T, T, float, T> m_lerp;
        T m_start, m_end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T start, T end, float duration, Func<T, T, float, T> lerp)
        {
            m_getter = getter;
            m_setter = setter;
            m_start = start;
            m_end = end;
            this.duration = duration;
            m_lerp = lerp;
        }

        internal override void Startup() { if (m_getter != null) m_start = m_getter(); }
        internal override void Apply(float t) { m_setter(m_lerp(m_start, m_end, t)); }

        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration)
        {
            m_start = (T)newStartValue;
            m_end = (T)newEndValue;
            if (newDuration > 0) duration = newDuration;
            started = true;
            Goto(0f);
            return this;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static bool s_hooked;

        internal static void Add(Tween t)
        {
            if (!s_hooked)
            {
                s_hooked = true;
                Engine.onUpdate += Update;
                Engine.onReset += () => s_tweens.Clear();
            }
            s_tweens.Add(t);
        }

        static void Update(float dt)
        {
            foreach (Tween t in s_tweens.ToArray())
            {
                if (t.target is UnityEngine.Object o && !o) t.Kill();
                try { t.Tick(dt); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
            s_tweens.RemoveAll(t => !t.active);
        }

        internal static IEnumerable<Tween> All() { return s_tweens.ToArray(); }

        /// <summary>A tween from the getter's value when it first plays (the start given, without a getter) to the end.</summary>
        internal static TweenerCore<T> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, T start = default(T))
        {
            return new TweenerCore<T>(getter, setter, start, end, duration, lerp) { target = target };
        }

        /// <summary>The end text typed out over the start text, in proportion to the time; with rich text,
        /// tags count for nothing and are typed whole.</summary>
        internal static TweenerCore<string> Typing(object target, DOGetter<string> getter, DOSetter<string> setter, string end, float duration, bool richText)
        {
            TweenerCore<string> tween = null;
            tween = Make(target, getter, setter, end ?? "", duration, (a, b, t) =>
            {
                bool rich = tween.richText;
                int visible = 0;
                for (int i = 0; i < b.Length; i++)
                    if (!rich || b[i] != '<' || b.IndexOf('>', i) < 0) visible++;
                    else i = b.IndexOf('>', i);
                int n = (int)(visible * t), shown = 0;
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < b.Length; i++)
                {
                    int close = rich && b[i] == '<' ? b.IndexOf('>', i) : -1;
                    if (close >= 0) { sb.Append(b, i, close - i + 1); i = close; continue; }
                    if (shown == n) break;
                    sb.Append(b[i]);
                    shown++;
                }
                return a != null && a.Length > shown ? sb + a.Substring(shown) : sb.ToString();
            });
            tween.richText = richText;
            return tween;
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        { return Make(null, getter, setter, endValue, duration, Vector2.LerpUnclamped); }

        public static Tweener To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
        { return Typing(null, getter, setter, endValue, duration, false); }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        { return Make(null, null, setter, endValue, duration, Mathf.LerpUnclamped, startValue); }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        /// <summary>String options: with rich text, tags are typed whole.</summary>
        public static Tweener SetOptions(this Tweener t, bool richTextEnabled, ScrambleMode scrambleMode, string scrambleChars)
        {
            t.richText = richTextEnabled;
            return t;
        }
    }
}
