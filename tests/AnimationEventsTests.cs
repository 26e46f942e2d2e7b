/*
 * Checks that animation events on an Animator's clip call the AnimationEvents callback tied to
 * each event's function name, in clip order, as frames pass.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AnimationEventsTests : Scene
{
    [Fact]
    public void AnimatorEventsReachTheirCallbacksByMethodName()
    {
        string[] names = { "NtfShowCard", "NtfShowParticle", "NtfPlaySound", "NtfShowCards", "NtfReachEnd" };
        GameObject go = new GameObject("cards");
        AnimationEvent[] events = new AnimationEvent[names.Length];
        // Events sit at 0.05, 0.25, 0.45, 0.65 and 0.85 s.
        for (int i = 0; i < names.Length; i++) events[i] = new AnimationEvent { functionName = names[i], time = 0.05f + i * 0.2f };
        go.AddComponent<Animator>().clip = new AnimationClip { events = events };
        AnimationEvents receiver = go.AddComponent<AnimationEvents>();
        List<string> seen = new List<string>();
        receiver.onShowCard = () => seen.Add("card");
        receiver.onShowParticle = () => seen.Add("particle");
        receiver.onNtfPlaySound = () => seen.Add("sound");
        receiver.onNtfShowCards = () => seen.Add("cards");
        receiver.onAniamtionReachEnd = () => seen.Add("end");

        // Four 0.1 s frames reach 0.4 s, past only the first two events; seven more reach 1.1 s,
        // past all five.
        Frames(4, 0.1f);
        Assert.Equal(new[] { "card", "particle" }, seen);
        Frames(7, 0.1f);
        Assert.Equal(new[] { "card", "particle", "sound", "cards", "end" }, seen);
    }
}
