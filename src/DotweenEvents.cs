/*
 * Restarts the DOTween animations under a GameObject each time it is enabled and reports when all
 * of them complete or rewind. Awake collects the child DOTweenAnimation components when restarting
 * is on. Start counts those not listed in _refuseDOTween and hooks their complete and rewind
 * events into shared counters. OnEnable resets the counters and restarts the tweens, subject to an
 * optional play budget that OnDisable refills, and PlayBack runs the tweens backwards. onCompleted
 * and onRewinded fire once their counter reaches the hooked total.
 */
using System;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using XLua;

[LuaCallCSharp(XLua.GenFlag.No)]
[RequireComponent(typeof(DG.Tweening.DOTweenAnimation))]
public class DotweenEvents : MonoBehaviour
{
    [SerializeField]
    [SetAttribute("useDOTween")]
    bool _useDOTween = false;

    [SerializeField]
    [SetAttribute("useDOTweenRestart")]
    bool _useDOTweenRestart = true;

    DOTweenAnimation[] tweens;

    /// <summary>
    /// _enablePlayCount is the remaining budget: -1 is unlimited, 0 makes OnEnable return at once,
    /// and a positive value drops by one for each enable that runs. OnDisable refills it from this
    /// field, so a value set through EnablePlayCount lasts only until the next disable.
    /// </summary>
    public int _enableInitPlayCount = -1;
   
    private int _enablePlayCount = -1;
    public int EnablePlayCount
    {
        set { _enablePlayCount = value; }
        get { return _enablePlayCount; }
    }


    /// <summary>
    /// completed and rewinded count events since the last enable or PlayBack, and total is the
    /// number of hooked tweens.
    /// </summary>
    int completed;
    int rewinded;
    int total;
    public Action onStarted;
    public Action onCompleted;
    public Action onRewinded;


    [SerializeField]
    [SetAttribute("refuseDOTween")]
    private List<DOTweenAnimation>  _refuseDOTween = new List<DOTweenAnimation>();

    public bool useDOTweenRestat
    {
        set { _useDOTweenRestart = value; }
        get { return _useDOTweenRestart; }
    }

    public bool useDOTween
    {
        set { _useDOTween = value; }
        get { return _useDOTween; }
    }

    void Awake()
    {
        if (_useDOTweenRestart)
        {
            tweens = GetComponentsInChildren<DOTweenAnimation>();
       }
       _enablePlayCount = _enableInitPlayCount;
    }

    void Start()
    {
        if (tweens != null)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                var tween = tweens[i];
                if (!_refuseDOTween.Contains(tween))
                {
                    total += 1;
                    // A tween with no onComplete event gets a new UnityEvent, which is also
                    // registered on its underlying tween so that the listener is reached. An
                    // existing event only gets the listener added. Rewind is handled the same way.
                    if (tween.onComplete == null)
                    {
                        tween.onComplete = new UnityEngine.Events.UnityEvent();
                        tween.onComplete.AddListener(OnComplete);
                        tween.tween.OnComplete(tween.onComplete.Invoke);
                    }
                    else
                    {
                        tween.onComplete.AddListener(OnComplete);
                    }

                    if (tween.onRewind == null)
                    {
                        tween.onRewind = new UnityEngine.Events.UnityEvent();
                        tween.onRewind.AddListener(OnRewind);
                        tween.tween.OnRewind(tween.onRewind.Invoke);
                    }
                    else
                    {
                        tween.onRewind.AddListener(OnRewind);
                    }
                }
            }
        }
    }

    void OnEnable()
    {
        if(_enablePlayCount == 0)
        {
            return;
        }
        if (_enablePlayCount != -1)
        {
            --_enablePlayCount;
        }
        // onStarted fires only when useDOTween is set, and only for enables that pass the budget
        // check.
        if (useDOTween)
        {
            if (onStarted != null)
            {
                onStarted();
            }
        }

        completed = 0;
        rewinded = 0;

        if (_useDOTweenRestart && tweens != null)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                var tween = tweens[i];

                if (tween != null && tween.enabled)
                {
                    // Tweens with an empty id are restarted directly; all others are restarted
                    // through their id.
                    if (tween.id == string.Empty)
                    {
                        tween.DORestart();
                    }
                    else
                    {
                        tween.DORestartById(tween.id);
                    }
                }
            }
        }
    }

    public void OnDisable()
    {
        _enablePlayCount = _enableInitPlayCount;
    }

    public void PlayBack()
    {
        completed = rewinded = 0;

        if (_useDOTweenRestart && tweens != null)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                var tween = tweens[i];

                if (tween != null && tween.enabled)
                {
                    tween.DOPlayBackwards();
                }
            }
        }
        else
        {
            // Without restarting, or with no tweens collected, total is 0, so this direct call
            // raises onRewinded at once.
            OnRewind();
        }
    }

    public void SetEnable(bool bEnable)
    {
        this.gameObject.SetActive(bEnable);
    }

    void OnDestroy()
    {
        onRewinded = null;
        onStarted = null;
        onCompleted = null;
    }

    void OnComplete()
    {
        // The pre-increment counts this event before the comparison. With total 3, the third
        // completion raises onCompleted, and any later completion raises it again until the
        // counters are reset.
        if (++completed >= total)
        {
            if (onCompleted != null)
            {
                onCompleted();
            }
        }
    }

    void OnRewind()
    {
        if (++rewinded >= total)
        {
            if (onRewinded != null)
            {
                onRewinded();
            }
        }
    }
}
