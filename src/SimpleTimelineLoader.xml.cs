/*
 * Performs the same sign-to-timeline loading as the JSON loader, but reads XML, where each root
 * child is a sign element whose attributes and child elements hold the same fields. Load wraps
 * bare sign lists in a Signs root, adjusts fingerspelling from each sign's Word element, then
 * routes every SignSegments element to LoadArmTimeline or LoadTimeline. Its static fields are
 * separate from the JSON loader's, so fingerspelling state does not carry between the two. Unlike
 * the JSON path, it adds subtitle neutrals at both ends and runs the subtitle parser only when
 * subtitle text is given.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class SimpleTimelineLoaderXML
{
	/// <summary>
	/// Previous Word text, letter counter and target timelines, shared across signs and across Load
	/// calls of this class only.
	/// </summary>
	private static string lastWord = string.Empty;
	private static int datilologiaCounter;
	private static SimpleJalralorTimelines _timelines;

	/// <summary>
	/// Returns all text inside the root element with nested tags removed; LoadXml throws
	/// XmlException on malformed input.
	/// </summary>
	public static string GetResponseText(string response)
	{
		var doc = new XmlDocument();
		doc.LoadXml(response);
		return doc.DocumentElement.InnerText;
	}

	/// <summary>
	/// Loads into a separate set at time zero, passes duration to Compress and offset to Offset,
	/// merges the set into timelines and recomputes lastTime from the merged result.
	/// </summary>
	public static void Load(string content, SimpleJalralorTimelines timelines, string subtitle, float duration, float offset = 0)
	{
		var timeline = new SimpleJalralorTimelines(timelines);
		Load(content, timeline, subtitle , 0);
		timeline.Compress(duration);
		timeline.Offset(-1, offset);
		timelines.Merge(timeline);
		timelines.lastTime = Mathf.Max(new float[]{timelines.torso.LastTime,timelines.neck.LastTime, timelines.morph.LastTime,
			timelines.leftHand.LastTime, timelines.rightHand.LastTime});
	}

	public static void Load(string content, SimpleJalralorTimelines timelines, string subtitle, float offset = 0)
	{
		string state = string.Empty;
		float state_intensity = 0;
		var torso = timelines.torso;
		var neck = timelines.neck;
		var morph = timelines.morph;
		var leftHand = timelines.leftHand;
		var rightHand = timelines.rightHand;
		var subtitleTimeline = timelines.subtitle;
		var stateTimeline = timelines.state;
		var orientation = timelines.orientation;

		_timelines = timelines;

		// XmlDocument needs a single root, so a response without Signs gets the opening tag in
		// place of that exact declaration text and a closing tag at the end.
		if(content.IndexOf("<Signs>") == -1)
		{
			content = content.Replace("<?xml version=\"1.0\"?>", "<Signs>") + "</Signs>";
		}

		var xml = new XmlDocument();
		xml.LoadXml(content);

		float startTime = offset;
		torso.AddNeutral(offset);
		neck.AddNeutral(offset);
		leftHand.elbow.AddNeutral(offset);
		rightHand.elbow.AddNeutral(offset);
		leftHand.hand.AddNeutral(offset);
		rightHand.hand.AddNeutral(offset);
		leftHand.handshape.AddNeutral(offset);
		rightHand.handshape.AddNeutral(offset);
		morph.AddNeutral(offset);
		stateTimeline.AddNeutral(offset);
		// The subtitle neutral is added here with the other channels.
		subtitleTimeline.AddNeutral(offset);
		orientation.AddNeutral(offset);

		// Same half-second gap as the JSON loader, read from SimpleJalralorTimelines.
		offset += SimpleJalralorTimelines.SignInterval;
		foreach(XmlNode xmlSign in xml.DocumentElement.ChildNodes)
		{
			// Every sign element needs a version attribute; reading Value of a missing one throws
			// NullReferenceException.
			var smile2 = xmlSign.Attributes["version"].Value == "SMiLE 2.0";
			float segmentStartTime = offset;
			// Both attributes are needed to set a state; without them the sign gets a neutral
			// state span.
			if(xmlSign.Attributes["state"] != null && xmlSign.Attributes["state_intensity"] != null)
			{
				state = xmlSign.Attributes["state"].Value;
				state_intensity = xmlSign.Attributes["state_intensity"].AsFloat();
			}
			else
			{
				state = string.Empty;
			}

			#region datilologia
			// Takes the first Word child wherever it sits, so segments before it do not reset the
			// counter as they do in the JSON loader.
			var segment = xmlSign.SelectSingleNode("Word");
			if(segment != null)
			{
				string word = segment.InnerText;
				string realWord = word.Replace("-", string.Empty);
				// Repeated hyphenated word is the next letter of the same spelling: it starts 0.3
				// s earlier, 0.2 s after the previous sign instead of 0.5.
				if(word == lastWord && word.Length > 1 && word.Substring(1, 1) == "-")
				{
					offset += -.3f;
				}
				else
				{
					// A new fingerspelled word after a running count pulls back the previous hands
					// with factors -0.05 and 0.1; the count then restarts.
					if(word.Length > 1 && word.Substring(1, 1) == "-" || word.Length == 1)
					{
						if(datilologiaCounter > 0)
						{
							OffsetDatilologia(-.05f, .1f);		
						}
					}
					datilologiaCounter = 0;
				}

				lastWord = word;

				// These run before this sign's segments load, so they change the previous sign's
				// last hand keyframes; a letter equal to the one before it, as the second B in
				// ABB, spreads them by 0.1.
				if(datilologiaCounter > 0)
				{
					if(datilologiaCounter >= realWord.Length)
					{
						datilologiaCounter = 0;
						OffsetDatilologia(.1f, .03f);
					}
					else if(realWord[datilologiaCounter] == realWord[datilologiaCounter - 1])
					{
						OffsetDatilologia(.1f, .03f);
					}
				}

				datilologiaCounter++;
			}
			else
			{
				lastWord = string.Empty;
				datilologiaCounter = 0;
			}
			#endregion datilologia

			// Child elements other than SignSegments, such as Word, are skipped here.
			foreach(XmlNode xmlSegment in xmlSign.ChildNodes)
			{
				if(xmlSegment.Name == "SignSegments")
				{
					var target = xmlSegment.Attributes["target"].Value;

					switch(target)
					{
						case "rightArm":
							LoadArmTimeline(rightHand, offset, xmlSegment);
							break;

						case "leftArm":							
							LoadArmTimeline(leftHand, offset, xmlSegment);
							break;
						case "left":
							if(smile2)
							{
								LoadArmTimeline(leftHand, offset, xmlSegment, smile2);
							}
							else
							{
								LoadTimeline(leftHand.handshape, offset,  xmlSegment);
							}
							break;

						case "right":
							if(smile2)
							{
								LoadArmTimeline(rightHand, offset, xmlSegment, smile2);
							}
							else
							{
								LoadTimeline(rightHand.handshape, offset, xmlSegment);
							}
							break;

						case "torso":
							LoadTimeline(torso, offset, xmlSegment);
							break;

						case "face":
							LoadTimeline(morph, offset, xmlSegment);
							break;

						case "neck":
							LoadTimeline(neck, offset, xmlSegment);
							break;
						case "subtitle":
							if(string.IsNullOrEmpty(subtitle))
							{
								LoadTimeline(subtitleTimeline, offset, xmlSegment);
							}
							break;

						case "orientation":
							LoadTimeline(orientation, offset, xmlSegment);
							break;
					}
				}
			}

			// Only torso, neck and arm timelines decide when the next sign starts.
			var endTime = Mathf.Max(new float[]{torso.LastTime,
				neck.LastTime,
				leftHand.LastTime, rightHand.LastTime});

			offset = endTime + SimpleJalralorTimelines.SignInterval;

			if(string.IsNullOrEmpty(state))
			{
				stateTimeline.AddNeutral(segmentStartTime, endTime - segmentStartTime);
			}
			else
			{
				var states = state.Split(';');

				// Each extra state lowers the shared intensity by 0.2; three states at 1 become
				// 0.6 each.
				state_intensity -= (states.Length - 1) * SimpleTimelineLoader.DATILOLOGIA_TRANSITION;

				var keyframe = new SimpleStateKeyframe()
				{
					startTime = segmentStartTime,
					endTime = endTime,
					states = new Dictionary<string, float>(),
				};

				foreach(var s in states)
				{
					keyframe.states.Add(s.ToLower(), state_intensity);
				}

				stateTimeline.Add(keyframe);
			}
		}

		torso.AddNeutral(offset);
		neck.AddNeutral(offset);
		morph.AddNeutral(offset);
		leftHand.elbow.AddNeutral(offset);
		rightHand.elbow.AddNeutral(offset);
		leftHand.hand.AddNeutral(offset);
		rightHand.hand.AddNeutral(offset);
		leftHand.handshape.AddNeutral(offset);
		rightHand.handshape.AddNeutral(offset);
		stateTimeline.AddNeutral(offset);
		// Unlike the JSON loader, the subtitle channel gets a closing neutral here as well.
		subtitleTimeline.AddNeutral(offset);
		orientation.AddNeutral(offset);

		timelines.lastTime = Mathf.Max(new float[]{torso.LastTime,
			neck.LastTime, morph.LastTime,
			leftHand.LastTime, rightHand.LastTime});

		timelines.SortAll();

		// Chunks split at a space after more than three letters or ten characters, each shown for
		// a share of lastTime - 0.25 - startTime proportional to its non-space letters.
		if(!string.IsNullOrEmpty(subtitle))
		{
			subtitleTimeline.AddNeutral(startTime);
			var words = new List<string>();
			startTime += .25f;

			var bag = 0;
			var currentString = string.Empty;
			float totalSignCount = 0;

			for(var i = 0; i < subtitle.Length; i++)
			{
				if(subtitle[i] == ' ' && (bag > 3 || currentString.Length >= 10))
				{
					words.Add(currentString);
					totalSignCount += currentString.Replace(" ", string.Empty).Length;
					currentString = string.Empty;
					bag = 0;
				}
				else
				{
					currentString += subtitle[i];
					bag++;

					if(subtitle[i] == ' ')
					{
						bag = 0;
					}
				}
			}

			if(!string.IsNullOrEmpty(currentString))
			{
				words.Add(currentString);
				totalSignCount += currentString.Replace(" ", string.Empty).Length;
			}

			var time = startTime;

			foreach(var w in words)
			{
				var sign = w.Replace(" ", string.Empty).Length;
				// Example: 9 letters over a 4.5 s span give a 7-letter chunk 3.5 s.
				var duration = sign / totalSignCount * (timelines.lastTime - .25f - startTime);

				subtitleTimeline.Add(new SimpleSubtitleKeyframe(){startTime = time, subtitle = w});
				time += duration;
			}

			if(startTime > 0)
			{
				subtitleTimeline.AddNeutral(time);
			}
		}
	}

	/// <summary>
	/// Builds the keyframe by element name, then sets start, end and tween in one place; N adds a
	/// neutral directly and skips that step, and unknown names leave keyFrame null and are dropped.
	/// </summary>
	private static void LoadTimeline(SimpleTimeline timeline, float offset, XmlNode node)
	{
		foreach(XmlNode segment in node.ChildNodes)
		{
			// Every child, N included, needs startTime and duration attributes, read before the
			// name is checked.
			float start = segment.Attributes["startTime"].AsFloat() + offset;
			float duration = segment.Attributes["duration"].AsFloat();
			float end = duration + start;
			// A missing interpolation attribute arrives as null and falls back to EaseInOut.
			var tween = GetTweenType(segment.Attributes["interpolation"]);

			var segmentName = segment.Name;

			//parser
			SimpleKeyframe keyFrame = null;

			if(segmentName == "HS")
			{
				if(segment.Attributes["secondary"] != null)
				{
					keyFrame = new SimpleHandshapeKeyframe()
					{
						handshape = HandShapeList.GetHandshape(segment.Attributes["handShape"].Value),
						secondaryHandshape = HandShapeList.GetHandshape(segment.Attributes["secondary"].Value),
						handshapeLerp = segment.Attributes["hsinterpolation"].AsFloat(),
					};
				}
				else
				{
					keyFrame = new SimpleHandshapeKeyframe()
					{
						handshape = HandShapeList.GetHandshape(segment.Attributes["handShape"].Value),
					};
				}
			}
			else if(segmentName == "N")
			{
				timeline.AddNeutral(start, end, tween);
				continue;
			}
			else if(segmentName == "R")
			{
				keyFrame = new SimpleTransformKeyframe()
				{
					mode = SimpleTransformKeyframe.TransformMode.rotation,
					rotation = segment.Attributes["rotation"].AsQuaternion().eulerAngles,
					rotationMode = SimpleTransformKeyframe.RotationMode.global,
				};
			}
			else if(segmentName == "M")
			{
				keyFrame = GetMorphKeyFrame(segment);
			}
			else if(segmentName == "W")
			{
				keyFrame = new SimpleSubtitleKeyframe()
				{
					subtitle = segment.Attributes["word"].Value,
				};
			}
			else if(segmentName == "V")
			{
				// Only x and y are used, as the torso and head y components.
				var v = segment.Attributes["vector"].AsVector3();

				keyFrame = new SimpleOrientationKeyframe()
				{
					torso = new Vector3(0, v.x, 0),
					head = new Vector3(0, v.y, 0),
				};
			}
			else if(segmentName == "O")
			{
				keyFrame = new SimpleOrientationKeyframe()
				{
					torso = segment.Attributes["torso"].AsVector3(),
					head = segment.Attributes["neck"].AsVector3(),
				};
			}

			if(keyFrame != null)
			{
				keyFrame.startTime = start;
				keyFrame.endTime = end;
				keyFrame.tween = tween;
				timeline.Add(keyFrame);
			}
		}
	}

	/// <summary>
	/// A gives elbow and hand keyframes, H adds a handshape, and N adds neutrals, the handshape one
	/// only for SMiLE 2.0 left and right targets.
	/// </summary>
	private static void LoadArmTimeline(SimpleHandTimelines timelines, float offset, XmlNode node, bool handshapeIncluded = false)
	{
		foreach(XmlNode arm in node.ChildNodes)
		{
			var startTime = arm.Attributes["startTime"].AsFloat() + offset;
			var duration = arm.Attributes["duration"].AsFloat();
			var endTime = duration + startTime;
			var tween = GetTweenType(arm.Attributes["interpolation"]);

			var segmentName = arm.Name;

			if(segmentName == "A" || segmentName == "H")
			{
				//elbow
				var elbowKeyframe = new SimpleTransformKeyframe()
				{
					startTime = startTime,
					endTime = endTime,
					tween = tween,
					position = arm.Attributes["elbowPosition"].AsVector3(),
					mode = SimpleTransformKeyframe.TransformMode.position,
				};

				timelines.elbow.Add(elbowKeyframe);

				//hand
				SimpleTransformKeyframe handKeyframe = new SimpleTransformKeyframe()
				{
					startTime = startTime,
					endTime = endTime,
					tween = tween,
					position = arm.Attributes["handPosition"].AsVector3(),
					rotation = arm.Attributes["handRotation"].AsQuaternion().eulerAngles,
					rotationMode = SimpleTransformKeyframe.RotationMode.global,
				};

				// Without the attribute the hand keyframe keeps its default control point.
				if(arm.Attributes["controlPointPosition"] != null)
				{
					handKeyframe.controlPoint = arm.Attributes["controlPointPosition"].AsVector3();
				}

				timelines.hand.Add(handKeyframe);

				if(segmentName == "H")
				{
					SimpleHandshapeKeyframe handshapeKeyframe = new SimpleHandshapeKeyframe()
					{
						startTime = startTime,
						endTime = endTime,
						tween = tween,
						handshape = HandShapeList.GetHandshape( arm.Attributes["handShape"].Value ),
					};

					timelines.handshape.Add(handshapeKeyframe);
				}
			}
			else if(segmentName == "N")
			{
				timelines.elbow.AddNeutral(startTime, endTime, tween);
				timelines.hand.AddNeutral(startTime, endTime, tween);

				if(handshapeIncluded)
				{
					timelines.handshape.AddNeutral(startTime, endTime, tween);
				}
			}
		}
	}

	/// <summary>
	/// Each child element adds one key/value morph; a repeated key makes Dictionary.Add throw.
	/// </summary>
	private static SimpleMorphKeyframe GetMorphKeyFrame(XmlNode node)
	{
		var keyframe = new SimpleMorphKeyframe()
		{
			eye = node.Attributes["eye"].AsVector2(),
			mouth = node.Attributes["mouth"].AsFloat(),
			morphs = new Dictionary<string, float>(),
		};

		foreach(XmlNode item in node.ChildNodes)
		{
			keyframe.morphs.Add(item.Attributes["key"].Value, item.Attributes["value"].AsFloat());
		}

		return keyframe;
	}

	/// <summary>
	/// Any unmatched or missing value falls back to EaseInOut.
	/// </summary>
	private static Interpolation GetTweenType(XmlAttribute attr)
	{
		if(attr != null)
		{
			string name = attr.Value;

			if(name == "easeinout")
				return Interpolation.EaseInOut;
			else if(name == "linear")
				return Interpolation.Linear;
			else if(name == "easein")
				return Interpolation.EaseIn;
			else if(name == "easeout")
				return Interpolation.EaseOut;
		}

		//default
		return Interpolation.EaseInOut;
	}

	/// <summary>
	/// Scales both hands' last keyframes along x and lowers the control point by a fraction of the
	/// height.
	/// </summary>
	private static void OffsetDatilologia(float x, float y)
	{
		var leftKeyframe = _timelines.leftHand.hand.LastKeyFrame() as SimpleTransformKeyframe;
		var rightKeyframe = _timelines.rightHand.hand.LastKeyFrame() as SimpleTransformKeyframe;

		// Only non-neutral keyframes change. Example with x 0.1: left x 0.2 becomes 0.18 and right
		// x 0.2 becomes 0.22; the control point sits y times the height below the position.
		if(!leftKeyframe.isNeutral)
		{
			leftKeyframe.position.x -= leftKeyframe.position.x * x;
			leftKeyframe.controlPoint = leftKeyframe.position + Vector3.down * leftKeyframe.position.y * y;
		}

		if(!rightKeyframe.isNeutral)
		{
			rightKeyframe.position.x += rightKeyframe.position.x * x;
			rightKeyframe.controlPoint = rightKeyframe.position + Vector3.down * rightKeyframe.position.y * y;
		}
	}
}
