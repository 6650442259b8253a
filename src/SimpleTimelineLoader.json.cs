/*
 * Parses a JSON array of signs into the avatar's body, hand, face, state, orientation and subtitle
 * timelines, placing each sign after the previous one with a half-second gap. Load walks each sign
 * in two passes: first it adjusts fingerspelling timing from the sign's Word segment, then it
 * routes every SignSegments child by target to LoadArmTimeline or LoadTimeline. Those two methods
 * turn named segments into keyframes through the text parsing helpers. Static fields carry the
 * last word, a letter counter and the timelines being filled across signs and across calls, so
 * OffsetDatilologia works only after Load has set them. After all signs, the subtitle text is
 * split into chunks whose display time is proportional to their letter counts.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class SimpleTimelineLoader
{
	/// <summary>
	/// Gap in seconds put before the first sign and after the latest arm, torso or neck keyframe of
	/// each sign.
	/// </summary>
	public const float SignInterval = .5f;
	/// <summary>
	/// Subtracted from the state intensity once for each extra state in a sign; the XML loader
	/// reads it too.
	/// </summary>
	public const float DATILOLOGIA_TRANSITION = .2f;

	/// <summary>
	/// Word text of the previous sign, compared with the current one to find the next letter of the
	/// same fingerspelled word; it persists across Load calls, so a word can continue from one call
	/// to the next.
	/// </summary>
	private static string lastWord = string.Empty;
	/// <summary>
	/// Position in the current fingerspelled word (hyphens removed) of the letter being signed; it
	/// drops back to zero when a word ends or a segment before the Word is met.
	/// </summary>
	private static int datilologiaCounter;
	/// <summary>
	/// Timelines of the running Load; OffsetDatilologia reads them, so it must only run inside
	/// Load.
	/// </summary>
	private static SimpleJalralorTimelines _timelines;

	/// <summary>
	/// Loads the signs at time zero into a separate set built from timelines, passes duration to
	/// Compress and offset to Offset, then merges that set into timelines; the inner Load points
	/// _timelines at the temporary set, so fingerspelling edits land there.
	/// </summary>
	public static void Load(string json, SimpleJalralorTimelines timelines, string subtitle, float duration, float offset = 0)
	{
		var timeline = new SimpleJalralorTimelines(timelines);
		Load(json, timeline, subtitle , 0);
		timeline.Compress(duration);
		timeline.Offset(-1, offset);
		timelines.Merge(timeline);

		// Recomputed here because the inner Load only set lastTime on the temporary set.
		timelines.lastTime = Mathf.Max(new float[]{timelines.torso.LastTime,timelines.neck.LastTime, timelines.morph.LastTime,
			timelines.leftHand.LastTime, timelines.rightHand.LastTime});
	}
	/// <summary>
	/// Appends the signs in json to timelines starting at offset; a non-empty subtitle replaces the
	/// data's own subtitle segments with proportionally timed text chunks.
	/// </summary>
	public static void Load(string json, SimpleJalralorTimelines timelines, string subtitle, float offset = 0)
	{
		// state is reset for every sign, but state_intensity keeps its previous value when a sign
		// lacks the state attributes.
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

		var children = JSON.Parse(json).AsArray;
		float startTime = offset;
		// Neutral keyframes at offset anchor every channel before the first sign; the subtitle's
		// opening neutral is added later with the text chunks.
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
		orientation.AddNeutral(offset);

		// With offset 0 the first sign starts at 0.5.
		offset += SignInterval;
		foreach(var child in children)
		{
			// Taken before any fingerspelling shift so the state keyframe covers the whole sign.
			float segmentStartTime = offset;
			var segments = child["children"].AsArray;
			// Only this exact version string makes the left and right targets carry full arm data.
			bool smile2 = child["version"].Value == "SMiLE 2.0";
			if(child["state"] != null && child["state_intensity"] != null)
			{
				state = child["state"].Value;
				state_intensity = child["state_intensity"].AsFloat;
			}
			else
			{
				state = string.Empty;
			}
			// Scans segments up to the first Word; each segment before it clears the
			// fingerspelling state, and the break ends the scan after the Word.
			foreach(var segment in segments)
			{
				if(segment["name"].Value == "Word")
				{
					string word = segment["text"].Value;
					string realWord = word.Replace("-", string.Empty);
					// Same hyphenated word as the previous sign means the next letter of that
					// spelling: it starts 0.3 s earlier, 0.2 s after the previous sign instead of
					// 0.5, and the counter keeps running.
					if(word == lastWord && word.Length > 1 && word.Substring(1, 1) == "-")
					{
						offset += -.3f;
					}
					else
					{
						// Any other word ends the previous spelling; if a count was running and
						// the new word is itself fingerspelled (hyphen as second character, or one
						// character), the previous hand keyframes are pulled back with factors
						// -0.05 and 0.1.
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

					// These calls run before this sign's segments load, so they edit the last hand
					// keyframes of the previous sign.
					if(datilologiaCounter > 0)
					{
						// Example: word A-B-B gives realWord ABB; on its third sign the counter is
						// 2 and realWord[2] equals realWord[1], so the previous sign's hands
						// spread by 0.1. A counter at or past the word length restarts at zero.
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
					break;
				}
				else
				{
					lastWord = string.Empty;
					datilologiaCounter = 0;
				}
			}
				
			// Second pass loads segment data at this sign's offset, already moved by any
			// fingerspelling shift above; unknown targets are ignored.
			foreach(var segment in segments)
			{
				if(segment["name"].Value == "SignSegments")
				{
					var target = segment["target"].Value;

					switch(target)
					{
						case "rightArm":
							LoadArmTimeline(rightHand, offset, segment["children"].AsArray);
							break;

						case "leftArm":							
							LoadArmTimeline(leftHand, offset, segment["children"].AsArray);
							break;
						// For SMiLE 2.0 data left and right carry arm segments with handshapes, so
						// their neutrals reset the handshape too; older data carries handshape
						// segments only.
						case "left":
							if(smile2)
							{
								LoadArmTimeline(leftHand, offset, segment["children"].AsArray, smile2);
							}
							else
							{
								LoadTimeline(leftHand.handshape, offset,  segment["children"].AsArray);
							}
							break;

						case "right":
							if(smile2)
							{
								LoadArmTimeline(rightHand, offset, segment["children"].AsArray, smile2);
							}
							else
							{
								LoadTimeline(rightHand.handshape, offset, segment["children"].AsArray);
							}
							break;

						case "torso":
							LoadTimeline(torso, offset, segment["children"].AsArray);
							break;

						case "face":
							LoadTimeline(morph, offset, segment["children"].AsArray);
							break;

						case "neck":
							LoadTimeline(neck, offset, segment["children"].AsArray);
							break;
						case "subtitle":
							// Subtitle segments from the data are used only when no subtitle text
							// was passed; otherwise the parser below fills this timeline.
							if(string.IsNullOrEmpty(subtitle))
							{
								LoadTimeline(subtitleTimeline, offset, segment["children"].AsArray);
							}

							break;

						case "orientation":
							LoadTimeline(orientation, offset, segment["children"].AsArray);
							break;
					}
				}
			}

			// Morph, orientation and subtitle keyframes do not affect when the next sign starts.
			var endTime = Mathf.Max(new float[]{torso.LastTime,neck.LastTime,
				leftHand.LastTime, rightHand.LastTime});

			offset = endTime + SignInterval;

			if(string.IsNullOrEmpty(state))
			{
				stateTimeline.AddNeutral(segmentStartTime, endTime - segmentStartTime);
			}
			else
			{
				var states = state.Split(';');

				// Example: state "a;b" at intensity 1 gives 0.8 to each; a name repeated after
				// ToLower makes Dictionary.Add throw ArgumentException.
				state_intensity -= (states.Length - 1) * DATILOLOGIA_TRANSITION;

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

		// Closing neutrals half a second after the final sign return every channel but subtitle to
		// rest.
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
		orientation.AddNeutral(offset);

		// lastTime bounds the span the subtitle chunks are spread over.
		timelines.lastTime = Mathf.Max(new float[]{torso.LastTime,
			neck.LastTime, morph.LastTime,
			leftHand.LastTime, rightHand.LastTime});

		// Subtitle keyframes from the parser below are added after this sort.
		timelines.SortAll();

		subtitleTimeline.AddNeutral(startTime);
		var words = new List<string>();

		#region subtitle parser

		// Chunks start a quarter second after the original offset and end a quarter second before
		// lastTime.
		startTime += .25f;

		var bag = 0;
		var currentString = string.Empty;
		float totalSignCount = 0;

		for(var i = 0; i < subtitle.Length; i++)
		{
			// A space closes the current chunk only once more than three characters follow the
			// last kept space or the chunk has ten characters; otherwise the space stays inside.
			// Example: "ab cdefg hi" gives "ab cdefg" and "hi".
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

		// Text after the last split becomes the final chunk.
		if(!string.IsNullOrEmpty(currentString))
		{
			words.Add(currentString);
			totalSignCount += currentString.Replace(" ", string.Empty).Length;
		}

		var time = startTime;

		foreach(var w in words)
		{
			var sign = w.Replace(" ", string.Empty).Length;
			// Share is the chunk's non-space letters over the total. Example: offset 0, lastTime 5
			// gives a span of 5 - 0.25 - 0.25 = 4.5, so "ab cdefg" (7 of 9) shows from 0.25 for
			// 3.5 s and "hi" from 3.75 for 1 s.
			var duration = sign / totalSignCount * (timelines.lastTime - .25f - startTime);

			subtitleTimeline.Add(new SimpleSubtitleKeyframe(){startTime = time, subtitle = w});
			time += duration;
		}

		// After the added 0.25 this holds unless offset was -0.25 or lower; the neutral clears the
		// last chunk at its computed end.
		if(startTime > 0)
		{
			subtitleTimeline.AddNeutral(time);
		}

		#endregion subtitle parser
	}

	/// <summary>
	/// Fills a State's torso, face and neck timelines from a sign node at time zero; other targets
	/// and other child names are skipped.
	/// </summary>
	public static void LoadState(JSONNode json, State state)
	{
		//state timelines		
		var children = json["children"].AsArray;

		foreach(var child in children)
		{
			if(child["name"].Value == "SignSegments")
			{
				var target = child["target"].Value;

				switch(target)
				{
					case "torso":
						LoadTimeline(state.torso, 0, child["children"].AsArray);
						break;

					case "face":
						LoadTimeline(state.morph, 0, child["children"].AsArray);
						break;

					case "neck":
						LoadTimeline(state.neck, 0, child["children"].AsArray);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Widens or narrows both hands' last keyframes along x by the fraction x, and moves the curve
	/// control point below the position by the fraction y of its height.
	/// </summary>
	private static void OffsetDatilologia(float x, float y)
	{
		var leftKeyframe = _timelines.leftHand.hand.LastKeyFrame() as SimpleTransformKeyframe;
		var rightKeyframe = _timelines.rightHand.hand.LastKeyFrame() as SimpleTransformKeyframe;

		// Only non-neutral keyframes change. Example with x 0.1: left x 0.2 becomes 0.18, right x
		// 0.2 becomes 0.22; with y 0.03 and a height of 1 the control point sits 0.03 below.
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

	/// <summary>
	/// Each segment runs from startTime + offset for duration seconds. A gives elbow and hand
	/// keyframes, H also a handshape, N sets neutrals, and other names are skipped.
	/// </summary>
	private static void LoadArmTimeline(SimpleHandTimelines timelines, float offset, JSONArray array, bool handshapeIncluded = false)
	{
		foreach(var arm in array)
		{
			var startTime = arm["startTime"].AsFloat + offset;
			var duration = arm["duration"].AsFloat;
			var endTime = duration + startTime;
			var tween = GetTweenType(arm["interpolation"].Value);

			var segmentName = arm["name"].Value;

			if(segmentName == "A" || segmentName == "H")
			{
				//elbow
				var elbowKeyframe = new SimpleTransformKeyframe()
				{
					startTime = startTime,
					endTime = endTime,
					tween = tween,
					position = TextToVector3(arm["elbowPosition"].Value),
					mode = SimpleTransformKeyframe.TransformMode.position,
				};

				timelines.elbow.Add(elbowKeyframe);

				//hand
				SimpleTransformKeyframe handKeyframe = new SimpleTransformKeyframe()
				{
					startTime = startTime,
					endTime = endTime,
					tween = tween,
					position = TextToVector3(arm["handPosition"].Value),
					rotation = TextQuaternionToVector3(arm["handRotation"].Value),
					rotationMode = SimpleTransformKeyframe.RotationMode.global,
				};

				// Without this field the hand keyframe keeps its default control point.
				if(arm["controlPointPosition"] != null)
				{
					handKeyframe.controlPoint = TextToVector3(arm["controlPointPosition"].Value);
				}

				timelines.hand.Add(handKeyframe);

				if(segmentName == "H")
				{
					SimpleHandshapeKeyframe handshapeKeyframe = new SimpleHandshapeKeyframe()
					{
						startTime = startTime,
						endTime = endTime,
						tween = tween,
						handshape = HandShapeList.GetHandshape( arm["handShape"].Value ),
					};

					timelines.handshape.Add(handshapeKeyframe);
				}

			}
			else if(segmentName == "N")
			{
				timelines.elbow.AddNeutral(startTime, endTime, tween);
				timelines.hand.AddNeutral(startTime, endTime, tween);

				// True only for SMiLE 2.0 left and right targets.
				if(handshapeIncluded)
				{
					timelines.handshape.AddNeutral(startTime, endTime, tween);
				}
			}
		}
	}

	/// <summary>
	/// The keyframe type comes from each segment's name, not from the timeline it goes into; names
	/// other than HS, N, R, M, W, V and O are skipped.
	/// </summary>
	private static void LoadTimeline(SimpleTimeline timeline, float offset, JSONArray array)
	{
		foreach(var node in array)
		{
			float start = node["startTime"].AsFloat + offset;
			float duration = node["duration"].AsFloat;
			float end = duration + start;
			var tween = GetTweenType(node["interpolation"].Value);

			var segmentName = node["name"].Value;
			if(segmentName == "HS")
			{
				Debug.Log("hs");

				if(node["secondary"] != null)
				{
					timeline.Add(new SimpleHandshapeKeyframe()
					{
						startTime = start,
						endTime = end,
						tween = tween,
						handshape = HandShapeList.GetHandshape( node["handShape"].Value ),
						secondaryHandshape = HandShapeList.GetHandshape( node["secondary"].Value ),
						handshapeLerp = node["hsinterpolation"].AsFloat,
					});
				}
				else
				{
					timeline.Add(new SimpleHandshapeKeyframe()
					{
						startTime = start,
						endTime = end,
						tween = tween,
						handshape = HandShapeList.GetHandshape( node["handShape"].Value )
					});
				}
			}

			else if(segmentName == "N")
			{
				timeline.AddNeutral(start, end, tween);
			}
			else if(segmentName == "R")
			{
				timeline.Add(new SimpleTransformKeyframe()
				{
					startTime = start,
					endTime = end,
					tween = tween,
					mode = SimpleTransformKeyframe.TransformMode.rotation,
					rotation = TextQuaternionToVector3(node["rotation"].Value),
					rotationMode = SimpleTransformKeyframe.RotationMode.global,
				});
			}
			else if(segmentName == "M")
			{
				//morph
				var morphKeyframe = GetMorphKeyFrame(node);
				morphKeyframe.startTime = start;
				morphKeyframe.endTime = end;
				morphKeyframe.tween = tween;
				timeline.Add(morphKeyframe);
			}
			else if(segmentName == "W")
			{
				timeline.Add(new SimpleSubtitleKeyframe()
				{
					startTime = start,
					endTime = end,
					tween = tween,
					subtitle = node["word"].Value,
				});
			}
			else if(segmentName == "V")
			{
				// V carries only two angles: x goes into the torso's y component and y into the
				// head's; z is parsed but unused.
				var v = TextToVector3(node["vector"].Value);

				timeline.Add(new SimpleOrientationKeyframe()
				{
					startTime = start,
					endTime = end,
					tween = tween,
					torso = new Vector3(0, v.x, 0),
					head = new Vector3(0, v.y, 0),
				});
			}
			else if(segmentName == "O")
			{
				timeline.Add(new SimpleOrientationKeyframe()
				{
					startTime = start,
					endTime = end,
					tween = tween,
					torso = TextToVector3(node["torso"].Value),
					head = TextToVector3(node["neck"].Value),
				});
			}
		}
	}

	/// <summary>
	/// Expects eye as two comma-separated numbers; each child adds one key/value morph, and a
	/// repeated key makes Dictionary.Add throw.
	/// </summary>
	private static SimpleMorphKeyframe GetMorphKeyFrame(JSONNode node)
	{
		var keyframe = new SimpleMorphKeyframe()
		{
			eye = TextToVector2(node["eye"].Value),
			mouth = node["mouth"].AsFloat,
			morphs = new Dictionary<string, float>(),
		};

		var children = node["children"].AsArray;
		foreach(var item in children)
		{
			keyframe.morphs.Add(item["key"].Value, item["value"].AsFloat);
		}

		return keyframe;
	}

	/// <summary>
	/// Fewer than two comma-separated parts throws IndexOutOfRangeException; extra parts are
	/// ignored.
	/// </summary>
	private static Vector2 TextToVector2(string text)
	{
		var split = text.Split(',');
		return new Vector2(TextToFloat(split[0]), TextToFloat(split[1]));
	}

	/// <summary>
	/// Needs at least three comma-separated parts; extra parts are ignored.
	/// </summary>
	private static Vector3 TextToVector3(string text)
	{
		var split = text.Split(',');
		return new Vector3(TextToFloat(split[0]), TextToFloat(split[1]), TextToFloat(split[2]));
	}

	/// <summary>
	/// Three parts are taken as Euler angles as written; otherwise the first four are x, y, z, w of
	/// a quaternion converted to Euler degrees.
	/// </summary>
	private static Vector3 TextQuaternionToVector3(string text)
	{
		var split = text.Split(',');

		if(split.Length == 3)
		{
			return TextToVector3(text);
		}

		var quaternion = new Quaternion(TextToFloat(split[0]), TextToFloat(split[1]), TextToFloat(split[2]), TextToFloat(split[3]));

		return quaternion.eulerAngles;
	}

	private static float TextToFloat(string text)
	{
		// The data format uses '.' as its decimal separator on any device culture.
		return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Any name not matched, including an empty one, falls back to EaseInOut.
	/// </summary>
	private static Interpolation GetTweenType(string name)
	{
		if(name == "easeinout")
			return Interpolation.EaseInOut;
		else if(name == "linear")
			return Interpolation.Linear;
		else if(name == "easein")
			return Interpolation.EaseIn;
		else if(name == "easeout")
			return Interpolation.EaseOut;
		else
			return Interpolation.EaseInOut;
	}
}
