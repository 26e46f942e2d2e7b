// Stand-in for DOTween (DG.Tweening): tweens advanced by the stand-in engine's frames that really move their
// target's value from its start to its end over the duration (OutQuad easing, as DOTween's default), with
// callbacks, kill, playing backwards, restart and changing values.
using System;
using System.Collections.Generic;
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
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }

    public abstract class Tween
    {
        internal float elapsed;
        internal bool started;
        internal bool playing = true;
        internal bool backwards;
        internal bool autoKill = true;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onRewind, onUpdate, onKill;

        public float duration { get; internal set; }
        public object target { get; internal set; }
        public object id { get; set; }
        public bool active { get; internal set; } = true;
        public bool isBackwards { get { return backwards; } }

        protected Tween() { DOTween.Add(this); }

        internal abstract void Startup();
        internal abstract void Apply(float t);

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default: return t * (2 - t);
            }
        }

        internal void Goto(float time)
        {
            if (!started) { started = true; Startup(); }
            elapsed = Mathf.Clamp(time, 0f, duration);
            Apply(duration > 0 ? Eased(elapsed / duration) : 1f);
            onUpdate?.Invoke();
        }

        internal void Tick(float dt)
        {
            if (!active || !playing) return;
            Goto(elapsed + (backwards ? -dt : dt));
            if (!backwards && elapsed >= duration)
            {
                playing = false;
                onComplete?.Invoke();
                if (autoKill) Kill();
            }
            else if (backwards && elapsed <= 0f)
            {
                playing = false;
                onRewind?.Invoke();
            }
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) { Goto(duration); onComplete?.Invoke(); }
            active = false;
            onKill?.Invoke();
        }

        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        public void PlayForward() { backwards = false; playing = true; }
        public void PlayBackwards() { backwards = true; playing = true; }

        public void Restart()
        {
            if (!active) return;
            backwards = false;
            if (started) Goto(0f);
            playing = true;
        }

        public void Rewind()
        {
            if (!active) return;
            playing = false;
            if (started) Goto(0f);
            onRewind?.Invoke();
        }

        public void Complete()
        {
            if (!active) return;
            Goto(duration);
            playing = false;
            onComplete?.Invoke();
            if (autoKill) Kill();
        }

        public bool IsActive() { return active; }
        public bool IsPlaying() { return active && playing; }
        public bool IsComplete() { return elapsed >= duration && !playing; }
        public float Elapsed() { return elapsed; }
        public float Duration() { return duration; }
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f);
        internal virtual void SetRichText(bool richText) { }
    }

    /// <summary>A tween of one value of type T through a getter and a setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> m_getter;
        readonly DOSetter<T> m_setter;
        readonly Func<T, T, float, T> m_lerp;
        readonly bool m_fixedStart;
        internal T startValue, endValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T start, bool fixedStart, T end, float duration, Func<T, T, float, T> lerp)
        {
            m_getter = getter;
            m_setter = setter;
            startValue = start;
            m_fixedStart = fixedStart;
            endValue = end;
            this.duration = duration;
            m_lerp = lerp;
        }

        internal override void Startup() { if (!m_fixedStart && m_getter != null) startValue = m_getter(); }
        internal override void Apply(float t) { m_setter(m_lerp(startValue, endValue, t)); }

        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f)
        {
            startValue = (T)newStartValue;
            endValue = (T)newEndValue;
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
                if (t.target is UnityEngine.Object o && !o) { t.active = false; continue; }
                try { t.Tick(dt); }
                catch (Exception e) { Debug.LogException(e); t.active = false; }
            }
            s_tweens.RemoveAll(t => !t.active);
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return Vector2.LerpUnclamped(a, b, t); }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }
        internal static Color Lerp(Color a, Color b, float t) { return Color.LerpUnclamped(a, b, t); }

        /// <summary>The end text typed out: its first characters, in proportion to the time.</summary>
        internal static string Type(string a, string b, float t)
        {
            b = b ?? "";
            return b.Substring(0, Mathf.Clamp((int)Math.Round(b.Length * t), 0, b.Length));
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        { return new TweenerCore<float>(getter, setter, 0f, false, endValue, duration, Lerp); }

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        { return new TweenerCore<Vector2>(getter, setter, Vector2.zero, false, endValue, duration, Lerp); }

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        { return new TweenerCore<Vector3>(getter, setter, Vector3.zero, false, endValue, duration, Lerp); }

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        { return new TweenerCore<Color>(getter, setter, Color.white, false, endValue, duration, Lerp); }

        public static TweenerCore<string> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
        { return new TweenerCore<string>(getter, setter, "", false, endValue, duration, Type); }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        { return new TweenerCore<float>(null, setter, startValue, true, endValue, duration, Lerp); }

        /// <summary>Kills every tween whose target is <paramref name="targetOrId"/> or whose id equals it.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in s_tweens.ToArray())
                if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }

        internal static IEnumerable<Tween> All() { return s_tweens.ToArray(); }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }

        /// <summary>String options: rich-text tags count as whole; scrambling is not drawn here.</summary>
        public static Tweener SetOptions(this Tweener t, bool richTextEnabled, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            t.SetRichText(richTextEnabled);
            return t;
        }
    }
}
