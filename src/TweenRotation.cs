/*
 * Rotates the transform from from (or its current angles) to to, in world or local space.
 */
using DG.Tweening;
using UnityEngine;

[AddComponentMenu("Tween/Tween Rotation")]
public class TweenRotation : TweenBase
{
	[Space(5f)]
	[Header("Rotation")]
	public Vector3 from;
	public Vector3 to;
	public bool useWorldSpace = true;

	public bool useEulerRotate = false;
	public RotateMode rotateMode;

	protected override Tweener OnTween()
	{
		Vector3 s = Vector3.zero;

		if(useWorldSpace) {
			s = currentAsFrom ? transform.eulerAngles : from;
			transform.eulerAngles = s;
		}
		else {
			s = currentAsFrom ? transform.localEulerAngles : from;
			transform.localEulerAngles = s;
		}

		// By default to is turned into a quaternion, so the turn takes the shortest way. With
		// useEulerRotate the Euler angles are tweened under rotateMode, so with FastBeyond360 a
		// to.y of 720 spins twice.
		if(useEulerRotate == false) {
			Quaternion q = Quaternion.Euler(to.x, to.y, to.z);
			if(useWorldSpace) {
				return transform.DORotateQuaternion(q, duration);
			}
			else {
				return transform.DOLocalRotateQuaternion(q, duration);
			}
		}
		else {
			if(useWorldSpace) {
				return transform.DORotate(to, duration, rotateMode);
			}
			else {
				return transform.DOLocalRotate(to, duration, rotateMode);
			}
		}

	}
}
