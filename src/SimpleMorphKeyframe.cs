/*
 * Keyframe for a HeadSetDef's face: eye orientation, jaw opening and named morph weights.
 * Interpolate blends these toward the next keyframe, or uses its own values when there is none.
 * ApplyValues then either overwrites the face or pulls it part way toward those values, depending
 * on isBlend.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleMorphKeyframe : SimpleKeyframe {

	public Dictionary<string, float> morphs;

	public Vector2 eye;
	public float mouth;

	//If this key should mix inside the mouth/eyes or override them
	public bool isBlend;

	public override void Interpolate (object target, SimpleKeyframe to, float lerp)
	{
		SimpleMorphKeyframe toKeyframe = (SimpleMorphKeyframe)to;
		Vector2 e = Vector2.zero;
		float m = 0f;
		Dictionary<string, float> morphs = new Dictionary<string, float>();

		if(toKeyframe != null)
		{
			e = Vector2.Lerp(this.eye, toKeyframe.eye, lerp);

			m = Mathf.Lerp(this.mouth, toKeyframe.mouth, lerp);
			var toMorphs = toKeyframe.morphs;
			// A morph on only one side is blended against 0, so it fades: a weight of 1 at lerp
			// 0.25 becomes 0.75 when the next keyframe lacks it.
			foreach(KeyValuePair<string, float> pair in this.morphs)
			{
				if(toMorphs.ContainsKey(pair.Key))
					morphs[pair.Key] = Mathf.Lerp(pair.Value, toMorphs[pair.Key], lerp);
				else morphs[pair.Key] = Mathf.Lerp(pair.Value, 0f, lerp);
			}

			foreach(KeyValuePair<string, float> pair in toMorphs)
			{
				if(!this.morphs.ContainsKey(pair.Key))
					morphs[pair.Key] = Mathf.Lerp(0f, pair.Value, lerp);
			}
		}else {
			e = this.eye;
			m = this.mouth;
			morphs = new Dictionary<string, float>(this.morphs);
		}

		ApplyValues(target, e, m, morphs);
	}

	public void ApplyValues(object target, Vector2 eyesVal, float mouthVal, Dictionary<string, float> morphVals)
	{

		if(target == null)
			Debug.LogError("Target is null");
		if(morphVals == null)
		{
			Debug.LogError("Morphvals is null");
			return;
		}

		HeadSetDef head = (HeadSetDef)target;
		if(!isBlend)
		{
			head.eye.orientation = eyesVal;
			head.jaw.interpolation = mouthVal;
			// Overwrite mode clears every morph first, so only the listed morphs keep any weight.
			head.morpher.ResetAll();
			foreach(KeyValuePair<string, float> morphWeight in morphVals)
			{
				head.morpher.GetMorphUnit(morphWeight.Key).Weight = morphWeight.Value;
			}
		}else {
			// Blend mode leaves the eyes alone and moves the jaw and each listed morph three
			// quarters of the way to its target: a weight of 0.2 heading toward 1 ends at 0.8.
			head.jaw.interpolation = Mathf.Lerp(head.jaw.interpolation, this.mouth, 0.75f);
			foreach(KeyValuePair<string, float> morphWeight in morphVals)
			{
				Morpher.MorphUnit unit = head.morpher.GetMorphUnit(morphWeight.Key);
				unit.Weight = Mathf.Lerp(unit.Weight, morphWeight.Value, 0.75f);
			}
		}
	}


	public override SimpleKeyframe Copy (float from, float to)
	{
		return new SimpleMorphKeyframe() { startTime = from, endTime = to, tween = this.tween, mouth = this.mouth,
											eye = this.eye, isBlend = this.isBlend, morphs = new Dictionary<string, float>(this.morphs)};
	}

}
