using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of the Tween* components: PlayForward plays the tween that OnTween makes over the duration
/// and raises onComplete when it completes. The tween is killed once complete and m_t is then null,
/// so the next PlayForward makes a new one; while it lives (ForceUpdate re-targets it), PlayForward
/// plays it on.
/// </summary>
public abstract class TweenBase : MonoBehaviour
{
    [SerializeField]
    protected float m_duration = 1f;

    /// <summary>
    /// Start from the target's current value instead of the component's own start value.
    /// </summary>
    public bool currentAsFrom = false;

    public Action onComplete;

    protected Tweener m_t;

    /// <summary>
    /// This object's RectTransform; null when it has none.
    /// </summary>
    protected RectTransform m_rc
    {
        get { return transform as RectTransform; }
    }

    public float duration
    {
        get { return m_duration; }
        set { m_duration = value; }
    }

    public bool isKilled
    {
        get { return m_t == null; }
    }

    public void PlayForward()
    {
        if (isKilled)
        {
            m_t = OnTween();
            if (m_t == null)
                return;
            m_t.OnComplete(() => onComplete?.Invoke()).OnKill(() => m_t = null);
        }
        m_t.PlayForward();
    }

    protected abstract Tweener OnTween();
}
