// Stand-in for DOTween's shortcut extensions, its UI module and DOTween Pro's DOTweenAnimation component.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<T> Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            TweenerCore<T> t = new TweenerCore<T>(get, set, default(T), false, end, duration, lerp);
            t.target = target;
            return t;
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        { return Make(target, () => target.color, v => target.color = v, endValue, duration, DOTween.Lerp); }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        { return Make(target, () => target.position, v => target.position = v, endValue, duration, DOTween.Lerp); }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        { return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, DOTween.Lerp); }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        { return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp); }

        /// <summary>Moves along the path's points in straight segments, each taking time in proportion to its length.</summary>
        static Vector3 AlongPath(Vector3 start, Vector3[] path, float t)
        {
            float total = 0f;
            Vector3 prev = start;
            foreach (Vector3 p in path) { total += Vector3.Distance(prev, p); prev = p; }
            if (path.Length == 0) return start;
            float want = total * t;
            prev = start;
            foreach (Vector3 p in path)
            {
                float len = Vector3.Distance(prev, p);
                if (want <= len && len > 0f) return Vector3.LerpUnclamped(prev, p, want / len);
                want -= len;
                prev = p;
            }
            return path[path.Length - 1];
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration)
        { return Make(target, () => target.position, v => target.position = v, Vector3.zero, duration, (a, b, t) => AlongPath(a, path, t)); }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration)
        { return Make(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, (a, b, t) => AlongPath(a, path, t)); }

        static Func<Vector3, Vector3, float, Vector3> EulerLerp(RotateMode mode)
        {
            if (mode != RotateMode.Fast) return Vector3.LerpUnclamped;
            return (a, b, t) => Quaternion.Slerp(Quaternion.Euler(a), Quaternion.Euler(b), t).eulerAngles;
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                Vector3 by = endValue;
                return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, Vector3.zero, duration, (a, b, t) => a + by * t);
            }
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, EulerLerp(mode));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                Vector3 by = endValue;
                return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, Vector3.zero, duration, (a, b, t) => a + by * t);
            }
            return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, EulerLerp(mode));
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        { return Make(target, () => target.rotation, v => target.rotation = v, endValue, duration, Quaternion.Slerp); }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        { return Make(target, () => target.localRotation, v => target.localRotation = v, endValue, duration, Quaternion.Slerp); }

        /// <summary>Shakes the position around its start, a new random offset each of <paramref name="vibrato"/> steps a second,
        /// fading out when asked; the tween ends back at the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            System.Random rnd = new System.Random();
            return Make(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, (a, b, t) =>
            {
                if (t >= 1f) return a;
                float s = strength * (fadeOut ? 1f - t : 1f);
                Vector3 off = new Vector3((float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1, 0f) * s;
                if (snapping) off = new Vector3(Mathf.Round(off.x), Mathf.Round(off.y), 0f);
                return a + off;
            });
        }
    }

    public static class DOTweenModuleUI
    {
        static TweenerCore<T> Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            TweenerCore<T> t = new TweenerCore<T>(get, set, default(T), false, end, duration, lerp);
            t.target = target;
            return t;
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        { return Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.Lerp); }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        { return Make(target, () => target.color, v => target.color = v, endValue, duration, DOTween.Lerp); }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        { return Make(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, DOTween.Lerp); }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, t) => { Vector2 v = Vector2.LerpUnclamped(a, b, t); return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v; });
        }

        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        { return Make(target, () => target.text, v => target.text = v, endValue, duration, DOTween.Type); }
    }

    /// <summary>DOTween Pro's animation component: on Start it makes a tween of its duration (a move of its
    /// transform by endValueV3 unless told otherwise), raising its onComplete and onRewind events.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public float duration = 1f;
        public bool autoPlay = true;
        public bool autoKill = false;
        public Vector3 endValueV3;
        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onRewind = new UnityEvent();
        public Tween tween;

        void Awake() { CreateTween(); }

        void Start() { if (!autoPlay && tween != null) tween.Pause(); }

        void CreateTween()
        {
            Transform t = transform;
            tween = DOTween.To(() => t.localPosition, v => t.localPosition = v, t.localPosition + endValueV3, duration)
                .SetAutoKill(autoKill).SetTarget(gameObject).OnComplete(() => onComplete.Invoke()).OnRewind(() => onRewind.Invoke());
        }

        public void DORestart() { if (tween == null || !tween.active) CreateTween(); else tween.Restart(); }

        public void DORestartById(string id)
        {
            foreach (DOTweenAnimation a in FindObjectsOfType<DOTweenAnimation>())
                if (a.id == id) a.DORestart();
        }

        public void DOPlayBackwards() { if (tween != null) tween.PlayBackwards(); }
        public void DOPlayForward() { if (tween != null) tween.PlayForward(); }
        public void DOKill() { if (tween != null) tween.Kill(); tween = null; }
    }
}
