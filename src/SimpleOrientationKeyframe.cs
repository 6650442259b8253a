/*
 * Keyframe holding torso and head orientation vectors for an OrientationManager. Interpolate lerps
 * both toward the next keyframe and passes them to Apply, or applies its own values when there is
 * no next keyframe.
 */
using UnityEngine;

public class SimpleOrientationKeyframe : SimpleKeyframe {
    public Vector3 torso;
    public Vector3 head;
	public override SimpleKeyframe Copy(float startTime, float endTime)
	{
		return new SimpleOrientationKeyframe() { startTime = startTime, endTime = endTime,
											     torso = torso, head = head, tween = tween};
	}
	
	public override void Interpolate (object target, SimpleKeyframe to, float lerp)
	{
		SimpleOrientationKeyframe toKeyframe = (SimpleOrientationKeyframe)to;
		OrientationManager orientation = (OrientationManager)target;
		if(toKeyframe != null)
		{
			orientation.Apply(Vector3.Lerp(torso, toKeyframe.torso, lerp), Vector3.Lerp(head,toKeyframe.head, lerp));

		}else {
			orientation.Apply(torso, head);
		}
	}
}
