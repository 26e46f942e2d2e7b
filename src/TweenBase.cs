using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of the Tween* components: PlayForward plays the tween that OnTween makes over the duration
/// and raises onComplete when it completes.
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

    protected RectTransform m_rc;

    protected Tweener m_t;

    public float duration
    {
        get { return m_duration; }
        set { m_duration = value; }
    }

    public bool isKilled
    {
        get { return m_t == null || !m_t.IsActive(); }
    }

    protected virtual void Awake()
    {
        m_rc = transform as RectTransform;
    }

    public void PlayForward()
    {
        if (isKilled)
        {
            m_t = OnTween();
            if (m_t == null)
                return;
            m_t.SetAutoKill(false).OnComplete(() => onComplete?.Invoke());
        }
        m_t.PlayForward();
    }

    protected abstract Tweener OnTween();
}
