/*
 * Base keyframe with a time span and an easing; subclasses override Interpolate and Copy, which
 * here do nothing and return null.
 */
using UnityEngine;

public class SimpleKeyframe  {

	public float startTime;
	public float endTime;
	public Interpolation tween;
    public bool isNeutral;

	public virtual  void Interpolate(object target, SimpleKeyframe to, float lerp)
	{

	}

	public virtual SimpleKeyframe Copy(float startTime, float endTime)
	{
		return null;
	}

	protected float GetLerp(float lerp)
	{
		if(tween == Interpolation.Linear)
							return lerp;
		float p0;
		float p1;
		if(tween == Interpolation.EaseInOut) { p0 = 0f; p1 = 1f;}
		else if(tween == Interpolation.EaseIn) { p0 = 0f; p1 = 0.4f;}
		else if(tween == Interpolation.EaseOut) { p0 = 0.6f; p1 = 1f;}
		else {
			return 0f ;}
		
		// This is a cubic Bezier from 0 to 1 with control values p0 and p1; at lerp 0.5, EaseInOut
		// gives 0.5 and EaseIn gives 0.275.
		return (3f * lerp * Mathf.Pow(1f-lerp,2f) * p0) + (3f * Mathf.Pow(lerp,2f) * (1f - lerp) * p1) + Mathf.Pow(lerp, 3f);
	}
}
