// Stand-in for DOTween's shortcut extensions, its UI module and DOTween Pro's DOTweenAnimation component.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Material target, Color endValue, float duration)
        { return DOTween.Make(target, () => target.color, v => target.color = v, endValue, duration, Color.LerpUnclamped); }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        { return DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped); }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        { return DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped); }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        { return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped); }

        /// <summary>From the start through the path's points in straight segments, each taking time in proportion to its length.</summary>
        static Vector3 AlongPath(Vector3 start, Vector3[] path, float t)
        {
            float want = 0f;
            Vector3 prev = start;
            foreach (Vector3 p in path) { want += Vector3.Distance(prev, p); prev = p; }
            want *= t;
            prev = start;
            foreach (Vector3 p in path)
            {
                float len = Vector3.Distance(prev, p);
                if (want < len) return Vector3.LerpUnclamped(prev, p, want / len);
                want -= len;
                prev = p;
            }
            return prev;
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration)
        { return DOTween.Make(target, () => target.position, v => target.position = v, Vector3.zero, duration, (a, b, t) => AlongPath(a, path, t)); }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration)
        { return DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, (a, b, t) => AlongPath(a, path, t)); }

        /// <summary>Euler angles from the start: Fast turns each axis the short way to the end, FastBeyond360 by the
        /// whole difference, the AxisAdd modes by the end value added to the start.</summary>
        static Func<Vector3, Vector3, float, Vector3> EulerLerp(RotateMode mode)
        {
            return (a, b, t) =>
            {
                Vector3 d = mode == RotateMode.FastBeyond360 ? b - a : mode != RotateMode.Fast ? b
                    : new Vector3(Shortest(b.x - a.x), Shortest(b.y - a.y), Shortest(b.z - a.z));
                return a + d * t;
            };
        }

        static float Shortest(float d) { d = ((d % 360f) + 360f) % 360f; return d > 180f ? d - 360f : d; }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        { return DOTween.Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, EulerLerp(mode)); }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        { return DOTween.Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, EulerLerp(mode)); }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        { return DOTween.Make(target, () => target.rotation, v => target.rotation = v, endValue, duration, Quaternion.Slerp); }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        { return DOTween.Make(target, () => target.localRotation, v => target.localRotation = v, endValue, duration, Quaternion.Slerp); }

        /// <summary>Shakes the local position around its start by up to <paramref name="strength"/> (fading out when asked,
        /// snapped to whole units when asked); the tween ends back at the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            System.Random rnd = new System.Random();
            return DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, (a, b, t) =>
            {
                if (t >= 1f) return a;
                Vector3 off = new Vector3((float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1, 0f) * (strength * (fadeOut ? 1f - t : 1f));
                return a + (snapping ? new Vector3(Mathf.Round(off.x), Mathf.Round(off.y), 0f) : off);
            });
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        { return DOTween.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Mathf.LerpUnclamped); }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        { return DOTween.Make(target, () => target.color, v => target.color = v, endValue, duration, Color.LerpUnclamped); }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        { return DOTween.Make(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, Mathf.LerpUnclamped); }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping)
        {
            return DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, t) => { Vector2 v = Vector2.LerpUnclamped(a, b, t); return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v; });
        }

        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled, ScrambleMode scrambleMode, string scrambleChars)
        { return DOTween.Typing(target, () => target.text, v => target.text = v, endValue, duration, richTextEnabled); }
    }

    /// <summary>DOTween Pro's animation component: on Start it makes and plays a tween of its duration that moves its
    /// transform's local position to endValueV3, raising onComplete at the end and onRewind when played back to the start;
    /// the tween is kept for restarts.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public float duration = 1f;
        public Vector3 endValueV3;
        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onRewind = new UnityEvent();
        public Tween tween;

        void Start()
        {
            tween = transform.DOLocalMove(endValueV3, duration).OnComplete(() => onComplete.Invoke()).OnRewind(() => onRewind.Invoke());
            tween.autoKill = false;
            tween.id = id;
        }

        public void DORestart() { if (tween != null) tween.Restart(); }

        /// <summary>Restarts every tween with that id.</summary>
        public void DORestartById(string id)
        {
            foreach (Tween t in DOTween.All())
                if (Equals(t.id, id)) t.Restart();
        }

        public void DOPlayBackwards() { if (tween != null) tween.PlayBackwards(); }
    }
}
