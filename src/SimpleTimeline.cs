/*
 * Stores keyframes for one target in six-second buckets keyed by start time. On Update it finds
 * the keyframe before a given time and the one after it, and uses them to drive the target. Add
 * keeps LastTime at the latest end seen. Compress, Offset and Merge change the keyframes and then
 * rebuild the buckets through Clear and Add.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SimpleTimeline {

	Dictionary<int, List<SimpleKeyframe>> map = null;
	public object target;
	public SimpleKeyframe neutral;
	public float LastTime = 0;

	SimpleKeyframe lastKeyframe;

	public SimpleTimeline(object timelineTarget, SimpleKeyframe neutralKeyframe)
	{
		this.target = timelineTarget;
		this.neutral = neutralKeyframe;
		map = new Dictionary<int, List<SimpleKeyframe>>();
	}

	public float Duration()
	{
		return LastTime;
	}

	public void Clear()
	{
		map.Clear();
		LastTime = 0; 
		map = new Dictionary<int, List<SimpleKeyframe>>();
	}

	
	
	/// <summary>
	/// A time of 13.5 falls in bucket 2, which holds keyframes starting from 12 up to 18.
	/// </summary>
	public int GetMapKey(float time)
	{
		return Mathf.FloorToInt(time / 6f);
	}
	
	public void Add(SimpleKeyframe kf)
	{
		// The >= lets a keyframe added later with the same end replace lastKeyframe.
		if(kf.endTime >= LastTime)
		{
			LastTime = kf.endTime;
			lastKeyframe = kf;
		}
		
		int key = GetMapKey(kf.startTime);
		if(!map.ContainsKey(key))
		{
			map.Add(key, new List<SimpleKeyframe>());
		}
		
		map[key].Add(kf);
	}

	public void AddNeutral(float time, float duration = 0)
	{
		Add(neutral.Copy(time, time+duration));
	}


	public void AddNeutral(float startTime, float endTime, Interpolation tween)
	{
		SimpleKeyframe keyFrame = neutral.Copy(startTime, endTime);
        keyFrame.isNeutral = true;
        keyFrame.tween = tween;
        Add(keyFrame);
	}
    public SimpleKeyframe LastKeyFrame() {
        return lastKeyframe;
    }
	/// <summary>
	/// Walks the buckets back from the one holding time down to bucket 0 and takes the last
	/// keyframe starting at or before time. This relies on each bucket being in start order, which
	/// Sort restores.
	/// </summary>
	public SimpleKeyframe GetLastKeyFrame(float time)
	{
		int key = GetMapKey(time);

		do
		{
			if(map.ContainsKey(key))
			{
				var lastKey = map[key].Where(o => o.startTime <= time).LastOrDefault();
				if(lastKey != null)
					return lastKey;
			}
			key--;
		}while(key >= 0);
		
		
		return null;
	}
	public SimpleKeyframe GetNextKeyFrame(float time)
	{
		int key = GetMapKey(time);
		// The search goes forward no further than the bucket of LastTime.
		int last = GetMapKey(LastTime);

		do
		{
			if(map.ContainsKey(key))
			{
				var nextKey = map[key].Where(o => o.startTime > time).FirstOrDefault();
				if(nextKey != null)
					return nextKey;
			}
			key++;
		}while(key <= last);
		return null;
	}

	public void Update(float time)
	{
		SimpleKeyframe lastKeyFrame = GetLastKeyFrame(time);
		if(lastKeyFrame == null)
			return;

		// While the last keyframe still spans time, it is held as is; once it ends, the target
		// moves toward the next keyframe. With an end of 2, a next start of 3 and a time of 2.5,
		// lerp is 0.5.
		if(lastKeyFrame.endTime >= time)
		{
			lastKeyFrame.Interpolate(target, null, 0f);
		}else {
			SimpleKeyframe nextKeyFrame = GetNextKeyFrame(time);
			float lerp = 0f;
			if(nextKeyFrame != null)
			{
				lerp = Mathf.InverseLerp(lastKeyFrame.endTime, nextKeyFrame.startTime, time);
			}
			lastKeyFrame.Interpolate(target, nextKeyFrame, lerp);
		}
	}
	
	public void Compress(float duration)
	{
		// Times are scaled toward zero: with LastTime 4 and duration 2, a keyframe from 2 to 4
		// becomes one from 1 to 2.
		float scale = duration / LastTime;
		//Timelines will be quite small
		List<SimpleKeyframe> children = new List<SimpleKeyframe>();
		foreach(KeyValuePair<int, List<SimpleKeyframe>> pair in this.map)
		{
			foreach(SimpleKeyframe sm in pair.Value)
			{
				sm.startTime *= scale;
				sm.endTime *= scale;
				children.Add(sm);
			}
		}
		
		Clear();
		
		foreach(SimpleKeyframe o in children)
		{
			Add(o);
		}
	}
	
	public void Offset(float from, float ammount)
	{
		List<SimpleKeyframe> children = new List<SimpleKeyframe>();
		foreach(KeyValuePair<int, List<SimpleKeyframe>> pair in this.map)
		{
			foreach(SimpleKeyframe sm in pair.Value)
			{
				if(sm.startTime >= from)
				{
					sm.startTime += ammount;
					sm.endTime += ammount;
				}
				children.Add(sm);
			}
		}
		
		Clear();
		
		foreach(SimpleKeyframe o in children)
		{
			Add(o);
		}
	}
	
	/// <summary>
	/// The same keyframe objects end up shared with the other timeline, which is left unchanged.
	/// </summary>
	public void Merge(SimpleTimeline other)
	{
		List<SimpleKeyframe> children = new List<SimpleKeyframe>();
		foreach(KeyValuePair<int, List<SimpleKeyframe>> pair in this.map)
		{
			foreach(SimpleKeyframe sm in pair.Value)
			{
				children.Add(sm);
			}
		}
		
		foreach(KeyValuePair<int, List<SimpleKeyframe>> pair in other.map)
		{
			foreach(SimpleKeyframe sm in pair.Value)
			{
				children.Add(sm);
			}
		}
		
		Clear();
		
		foreach(SimpleKeyframe o in children)
		{
			Add(o);
		}
	}
	
	public void Sort()
	{
		foreach(KeyValuePair<int, List<SimpleKeyframe>> pair in this.map)
		{
			List<SimpleKeyframe> kfs = pair.Value.OrderBy(o => o.startTime).ToList();
			pair.Value.Clear();
			pair.Value.AddRange(kfs);
		}
	}
}
