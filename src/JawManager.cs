/*
 * Opens the jaw by moving it from its start position toward that position plus a fixed offset. The
 * amount is interpolation, clamped to 0..1 each frame. Dummies skip all of this.
 */
using UnityEngine;

public class JawManager : MonoBehaviour {
	public Transform Jaw;
	public float interpolation = 0;

	Vector3 Difference = new Vector3(0.000000001f, 0.00095048f, -0.005390431f);

	Vector3 JawClosed;
	Vector3 JawOpen;
	[HideInInspector]
	public bool isDummy = false;

	// Use this for initialization
	void Start () {
		if(isDummy) return;

		JawClosed = Jaw.localPosition;
		JawOpen = JawClosed + Difference;
	}
	
	// Update is called once per frame
	void Update () {
		if(isDummy) return;
		interpolation = Mathf.Clamp01(interpolation);
		Jaw.localPosition = Vector3.Lerp(JawClosed, JawOpen, interpolation);
	}
}
