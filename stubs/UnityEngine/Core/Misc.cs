// Stand-ins for Unity's AnimationCurve, Gradient, ParticleSystem, Animator (with AnimationClip and its events)
// and the 2D colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>A curve of keys evaluated with Hermite interpolation, clamped outside its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// This field is the curve's own array, unlike Unity's keys property, which returns a copy,
        /// so writing into an element here changes the curve at once.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public int length { get { return keys.Length; } }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 1;
            while (keys[i].time < time) i++;
            Keyframe a = keys[i - 1], b = keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt
                 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }

    [Serializable] public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable] public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    /// <summary>Colour and alpha keys, each blended linearly between its neighbours.</summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_colorKeys.Clone(); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_alphaKeys.Clone(); } }

        public Color Evaluate(float time)
        {
            Color c = Blend(m_colorKeys, time, k => k.time, k => k.color, Color.LerpUnclamped);
            c.a = Blend(m_alphaKeys, time, k => k.time, k => k.alpha, Mathf.LerpUnclamped);
            return c;
        }

        static V Blend<K, V>(K[] keys, float time, Func<K, float> t, Func<K, V> v, Func<V, V, float, V> lerp)
        {
            if (time <= t(keys[0])) return v(keys[0]);
            for (int i = 1; i < keys.Length; i++)
                if (time <= t(keys[i]))
                {
                    float span = t(keys[i]) - t(keys[i - 1]);
                    return lerp(v(keys[i - 1]), v(keys[i]), span > 0 ? (time - t(keys[i - 1])) / span : 1f);
                }
            return v(keys[keys.Length - 1]);
        }
    }

    /// <summary>A particle system without particles: its main module's settings and whether it plays.</summary>
    public class ParticleSystem : Component
    {
        float m_duration = 5f;
        bool m_loop = true;
        [NonSerialized] float m_startTime = -1f;

        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }
            public bool loop { get { return m_system.m_loop; } set { m_system.m_loop = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }

        /// <summary>
        /// Only Play starts playback in this stub, so a new system is not playing, whereas Unity's
        /// default playOnAwake setting starts it when the component awakes.
        /// </summary>
        public bool isPlaying { get { return m_startTime >= 0f && (m_loop || Time.time - m_startTime < m_duration); } }

        public void Play() { m_startTime = Time.time; }
    }

    public struct AnimatorStateInfo { }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    /// <summary>Plays its clip (its controller's default state here) once from its first frame, sending each
    /// animation event's function name to the object's behaviours when its time is passed, as Unity does.</summary>
    public class Animator : Behaviour
    {
        public AnimationClip clip;
        [NonSerialized] float m_time;

        void Update()
        {
            if (clip == null) return;
            float t0 = m_time;
            m_time += Time.deltaTime;
            foreach (AnimationEvent e in clip.events)
                if (e.time >= t0 && e.time < m_time) gameObject.SendMessage(e.functionName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Always an empty state info here, unlike Unity, which describes the layer's current
            // state.
            return new AnimatorStateInfo();
        }
    }

    /// <summary>Abstract as in Unity: AddComponent of it gives null. The first collider hooks the mouse messages.</summary>
    public abstract class Collider2D : Behaviour
    {
        static Collider2D() { MouseEvents.Hook(); }

        public Vector2 offset { get; set; }

        /// <summary>Whether a world point lies inside the collider.</summary>
        public abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 local = (Vector2)transform.InverseTransformPoint(point) - offset;
            return Math.Abs(local.x) <= size.x / 2f && Math.Abs(local.y) <= size.y / 2f;
        }
    }
}
