/*
 * Adds a breathing motion to each animated frame of a BonesSetup. Before animation it restores the
 * torso and neck-parent local positions saved at Start. After animation it nudges the torso up and
 * to the left while keeping the neck parent at its world position.
 */
using UnityEngine;

public class BreathingBehaviour : MonoBehaviour {

	Transform breathBone;
	
	float BreathTime = 1.4f;
	float BreathOffset = 0.002f;

	BonesSetup setup;

	Vector3 torsoOriginalPosition;
	Vector3 neckOriginalPosition;



	void Start () 
	{
		setup = GetComponent<BonesSetup>();
		torsoOriginalPosition = setup.Torso.localPosition;
		neckOriginalPosition = setup.Neck.parent.localPosition;

		setup.OnPrepareAnimation += Setup_OnPrepareAnimation;
		setup.OnAnimationComplete += Setup_OnAnimationComplete;
	}
	
	void Setup_OnAnimationComplete ()
	{
		// t runs from 0 to 1 and back every 2.8 seconds; at Time.time 0.7 it is 0.5, which shifts
		// the torso 0.001 up and 0.001 left.
		float t = Mathf.PingPong(Time.time, BreathTime) / BreathTime;

		Vector3 oldPos = setup.Neck.parent.position;

		setup.Torso.position += setup.Torso.up * BreathOffset * t + setup.Torso.right * -1f * BreathOffset * t;
				


		setup.Neck.parent.position = oldPos;
	}

	void Setup_OnPrepareAnimation ()
	{
		setup.Torso.localPosition = torsoOriginalPosition;
		setup.Neck.parent.localPosition = neckOriginalPosition;
	}
}
