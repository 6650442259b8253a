/*
 * Defines per-letter mouth poses as lists of morph weights. LetterInfo.GetKeyframe turns a pose
 * into a blend keyframe, and ProcessSubtitle marks neutral points on a target timeline.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MouthSincronizeScript : MonoBehaviour {
	
	
	[Serializable]
	public class MorphUnitInfo {
		public string name;
		[Range(0,1)]
		public float weight;
	} 

	[Serializable]
	public class LetterInfo {
		public string name;
		[Range(0,1)]
		public float weight;
		[Range (0, 1)]
		public float mouth;
		public MorphUnitInfo[] morphs;
		public Interpolation tweenType;

		public SimpleMorphKeyframe GetKeyframe(float time, float endTime) {
			SimpleMorphKeyframe r = new SimpleMorphKeyframe();
			r.startTime = time;
			r.endTime = endTime;
			r.eye = Vector2.zero;
			r.mouth = mouth;
			r.isBlend = true;
			r.morphs = new Dictionary<string, float>();
			// Dictionary.Add throws on a repeated morph name, so each name may appear only once
			// per letter.
			foreach(MorphUnitInfo m in morphs) {
				r.morphs.Add(m.name, m.weight);
			}
			r.tween = tweenType;
			return r;
		}
	}
	
	public LetterInfo[] letters;
	
	public static string regex;
	public static Dictionary<string, LetterInfo> letterDictionary;

	public static void ProcessSubtitle(SimpleTimeline subtitleTimeline, SimpleTimeline targetTimeline) {
		// Calls AddNeutral with 0 and with the subtitle timeline's LastTime.
		targetTimeline.AddNeutral(0,0);
		targetTimeline.AddNeutral(subtitleTimeline.LastTime, 0);
	}

	// Use this for initialization
	void Start () {
	
	}
}
