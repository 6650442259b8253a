/*
 * Logs one Unity console message with a section title for each of the left and right hand, elbow
 * and handshape, and the morph, neck, torso and subtitle timelines.
 */
using System.Text;
using UnityEngine;

public class TimelineDebugger {
	public static void Debug(SimpleJalralorTimelines timelines)
	{
		var builder = new StringBuilder ();

		DebugTimeline (builder, timelines.leftHand.hand, "Left Hand");
		DebugTimeline (builder, timelines.leftHand.elbow, "Left Elbow");
		DebugTimeline (builder, timelines.leftHand.handshape, "Left Handshape");

		DebugTimeline (builder, timelines.rightHand.hand, "Right Hand");
		DebugTimeline (builder, timelines.rightHand.elbow, "Right Elbow");
		DebugTimeline (builder, timelines.rightHand.handshape, "Right Handshape");

		DebugTimeline (builder, timelines.morph, "Morph");
		DebugTimeline (builder, timelines.neck, "Neck");
		DebugTimeline (builder, timelines.torso, "Torso");
		DebugTimeline (builder, timelines.subtitle, "Subtitle");

		UnityEngine.Debug.Log (builder.ToString());
	}

	/// <summary>
	/// Appends a blank line and then the title; nothing from the timeline is written.
	/// </summary>
	static void DebugTimeline(StringBuilder builder, SimpleTimeline timeline, string title)
	{
		builder.AppendLine ();
		builder.AppendLine (title);
	}
}
