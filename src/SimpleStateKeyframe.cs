/*
 * Keyframe of named state values for a StateController; each update passes the blended values,
 * together with SimpleJalralorTimelines.CurrentTime, to Process.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleStateKeyframe : SimpleKeyframe
{
	public Dictionary<string, float> states;

	public override void Interpolate (object target, SimpleKeyframe to, float lerp)
	{
		SimpleStateKeyframe toKeyframe = (SimpleStateKeyframe)to;
		Dictionary<string, float> states = null;
		if(toKeyframe != null)
		{
			states = new Dictionary<string, float>();
			var toStates = toKeyframe.states;
			// A key on only one side blends against 0, so a state the next keyframe lacks fades
			// out: 0.8 at lerp 0.5 gives 0.4.
			foreach(KeyValuePair<string, float> pair in this.states)
			{
				if(toStates.ContainsKey(pair.Key))
					states[pair.Key] = Mathf.Lerp(pair.Value, toStates[pair.Key], lerp);
				else states[pair.Key] = Mathf.Lerp(pair.Value, 0f, lerp);
			}
			
			foreach(KeyValuePair<string, float> pair in toStates)
			{
				if(!this.states.ContainsKey(pair.Key))
					states[pair.Key] = Mathf.Lerp(0f, pair.Value, lerp);
			}
		}else {
			// Without a next keyframe, a copy of the dictionary is sent, so Process never gets
			// this keyframe's own instance.
			states = new Dictionary<string, float>(this.states);
		}

        ((StateController)target).Process(states, SimpleJalralorTimelines.CurrentTime);

	}
	
	public override SimpleKeyframe Copy (float startTime, float endTime)
	{
		return new SimpleStateKeyframe() { startTime = startTime, endTime = endTime, tween = this.tween, states = new Dictionary<string, float>(this.states)};
	}
}
