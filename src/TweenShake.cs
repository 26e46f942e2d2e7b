/*
 * Shakes the transform's position for duration using the inspector's strength, vibrato, randomness
 * and fadeOut values.
 */
using DG.Tweening;
using UnityEngine;

[AddComponentMenu("Tween/Tween Shake")]
public class TweenShake : TweenBase
{
	protected override Tweener OnTween()
	{
		// The false argument turns off snapping to whole values. The shake happens around the
		// position the transform has when it plays.
		return transform.DOShakePosition(duration, strength, vibrato, randomness, false, fadeOut);
	}
	[Tooltip("The duration of the tween")]
	public float strength = 1f;
	[Tooltip("Indicates how much will the shake vibrate")]
	public int vibrato = 10;
	[Tooltip("Indicates how much the shake will be random (0 to 180 - values higher than 90 kind of suck, so beware). Setting it to 0 will shake along a single direction.")]
	public float randomness = 90f;
	[Tooltip("If TRUE the shake will automatically fadeOut smoothly within the tween's duration, otherwise it will not")]
	public bool fadeOut = true;
}//class end
