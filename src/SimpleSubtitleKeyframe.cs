/*
 * Keyframe that shows a subtitle through a SetStringDelegate target.
 */
using UnityEngine;

public class SimpleSubtitleKeyframe : SimpleKeyframe {
	public string subtitle;

	public static bool ForceDisableSubtitles = false;

	/// <summary>
	/// This is shared by every instance, so the delegate fires only when the shown text changes,
	/// and disabling clears the text once rather than on every frame.
	/// </summary>
	static string lastText = string.Empty;

	public override void Interpolate (object target, SimpleKeyframe to, float lerp)
	{

		if(ForceDisableSubtitles)
		{
			if(!string.IsNullOrEmpty(lastText))
			{
				((SimpleJalralorTimelines.SetStringDelegate)target).Invoke(string.Empty);
				lastText = string.Empty;
			}
		}
		else if(subtitle != lastText)
		{
			((SimpleJalralorTimelines.SetStringDelegate)target).Invoke(subtitle);
			lastText = subtitle;
		}
	}

	public override SimpleKeyframe Copy (float startTime, float endTime)
	{
		return new SimpleSubtitleKeyframe() { subtitle = this.subtitle, startTime = startTime, endTime = endTime, tween = this.tween };

	}
}
