/*
 * Makes the torso bone from BonesSetup breathe. ReStart opens a time window, and each LateUpdate
 * offsets and turns the bone by a weight that fades in, oscillates and fades out.
 */
using UnityEngine;

public class BreathControl : MonoBehaviour {
	
	bool boneSet = false;

	public bool active = false;
	public float fadeTime = 1f;
	public float breathSpeed = 2f;
	
	Transform breathBone;
	float startTime, endTime;
	public Vector3 breathOffset;
	public Vector3 breathRotation;
	
	Vector3 startPosition;
	
	// Use this for initialization
	void Start () {
		BonesSetup b = gameObject.GetComponent(typeof(BonesSetup)) as BonesSetup;
		BreathBone = b.Torso;
	}
	public Transform BreathBone{
		set{
			// The rest position is captured only once; a second assignment is refused with an
			// error.
			if(!boneSet) {
				breathBone = value;
				startPosition = breathBone.localPosition;
				boneSet = true;
			} else {
				Debug.LogError("Bones set more than one time");
			}
		}
	}
	public void ReStart(float duration) {
		startTime = Time.time;
		endTime = startTime+duration;
		active = true;
	}
	// Update is called once per frame
	void LateUpdate () {
		if(active) {
			// The weight is fade-in times a sine mapped to 0..1 times fade-out. With fadeTime 1,
			// half a second after ReStart the weight is at most 0.5.
			float internalTime = Mathf.Clamp01((Time.time-startTime)/fadeTime)
				*  (Mathf.Sin(Time.time*breathSpeed)+1)/2
				* Mathf.Clamp01((endTime-Time.time)/fadeTime);

			breathBone.localPosition = startPosition + breathOffset*internalTime;
			breathBone.Rotate(breathRotation*internalTime);

			if(Time.time>endTime) active = false;
		}
	}
}
