/*
 * Public parameterless Ntf methods, callable by name (for example from Animator animation events),
 * each invoke their matching Action if one is set.
 */
using System;
using UnityEngine;
using XLua;

public class AnimationEvents : MonoBehaviour
{
    public Action onAniamtionReachEnd;
    public Action onShowCard;
    public Action onShowParticle;
    public Action onNtfPlaySound;
    public Action onNtfShowCards;

    private Animator animator;

    private void Start()
    {
        animator = transform.GetComponent<Animator>();
    }

    /// <summary>
    /// [BlackList] keeps these methods out of the generated Lua bindings, so scripts hook in
    /// through the Action fields instead.
    /// </summary>
    [BlackList]
    public void NtfReachEnd()
    {
        var state = animator.GetCurrentAnimatorStateInfo(0);

        if (onAniamtionReachEnd != null)
        {
            onAniamtionReachEnd();
        }
    }

    [BlackList]
    public void NtfShowCard()
    {
        if (onShowCard != null)
        {
            onShowCard();
        }
    }

    [BlackList]
    public void NtfShowParticle()
    {
        if (onShowParticle != null)
        {
            onShowParticle();
        }
    }

    [BlackList]
    public void NtfPlaySound()
    {
        if (onNtfPlaySound != null)
        {
            onNtfPlaySound();
        }
    }

    [BlackList]
    public void NtfShowCards()
    {
        if (onNtfShowCards != null)
        {
            onNtfShowCards();
        }
    }

    private void OnDestroy()
    {
        // Dropping the delegates lets whatever their closures capture be collected once this
        // object is destroyed.
        onAniamtionReachEnd = null;
        onShowCard = null;
        onShowParticle = null;
        onNtfPlaySound = null;
        onNtfShowCards = null;
    }
}
