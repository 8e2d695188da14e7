/*
 * Sets each animation state's speed to animationScale on Start, then plays the default clip.
 */
using UnityEngine;

[RequireComponent (typeof(Animation))]
public class SetAnimationSpeed : MonoBehaviour
{
	public float animationScale = 1;
	
	void Start ()
	{
		foreach(AnimationState state in animation)
		{
			state.speed = animationScale;
		}
		animation.Play();
	}
}
