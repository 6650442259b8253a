/*
 * Groups the elbow, hand and handshape timelines of one Mao and passes each operation to all three
 * in turn. The copy constructor makes empty timelines that reuse the source's targets and neutral
 * keyframes. The Mao constructor builds the neutral keyframes from the current pose and the "c52"
 * handshape, so HandShapeList must have started first.
 */
using System.Linq;
using UnityEngine;

public class SimpleHandTimelines
{
	public SimpleTimeline elbow;
	public SimpleTimeline hand;
	public SimpleTimeline handshape;

	public SimpleHandTimelines(SimpleHandTimelines from)
	{
		elbow = new SimpleTimeline(from.elbow.target, from.elbow.neutral);
		hand = new SimpleTimeline(from.hand.target, from.hand.neutral);
		handshape = new SimpleTimeline(from.handshape.target, from.handshape.neutral);
	}

	public SimpleHandTimelines(Mao m)
	{
		elbow = new SimpleTimeline(m.cotovelo, new SimpleTransformKeyframe() { mode = SimpleTransformKeyframe.TransformMode.position, position = m.cotovelo.localPosition });
		// The hand neutral stores the world position but local Euler angles.
		hand = new SimpleTimeline(m.target, new SimpleTransformKeyframe() { position = m.target.position, rotation = m.target.localEulerAngles });
		handshape = new SimpleTimeline(m, new SimpleHandshapeKeyframe() { handshape = HandShapeList.GetHandshape("c52") });
	}



	public float AcceptableLastTime{
		get{
			// This is the earliest of the three end times, while LastTime is the latest; for ends
			// of 2, 3 and 5 they give 2 and 5.
			return Mathf.Min(elbow.LastTime, hand.LastTime, handshape.LastTime);
		}
	}


	public float LastTime
	{
		get{
				return Mathf.Max(elbow.LastTime, hand.LastTime, handshape.LastTime);
		}
	}


	public void Clear()
	{
		elbow.Clear();
		hand.Clear();
		handshape.Clear();
	}



	public void NeutralAll(float time)
	{
		elbow.AddNeutral(time);
		hand.AddNeutral(time);
		handshape.AddNeutral(time);
	}

	public void Update(float time)
	{
		elbow.Update(time);
		hand.Update(time);
		handshape.Update(time);
	}


	public void Merge(SimpleHandTimelines other)
	{

		elbow.Merge(other.elbow);

		hand.Merge(other.hand);

		handshape.Merge(other.handshape);

	}

	public void Compress(float duration)
	{
		elbow.Compress(duration);
		hand.Compress(duration);
		handshape.Compress(duration);
	}

	public void Offset(float from, float ammount)
	{
		elbow.Offset(from, ammount);
		hand.Offset(from, ammount);
		handshape.Offset(from, ammount);
	}

	public void Sort()
	{
		elbow.Sort();
		hand.Sort();
		handshape.Sort();
	}
}
