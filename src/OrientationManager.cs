/*
 * Turns the neck by a yaw of neck times 30 degrees, on top of the animation, with neck kept in
 * [-1,1]. Start wraps Neck in a new parent bone and waits for the torso rotation helper. Update
 * then restores the torso rotation captured in the previous LateUpdate and resets the neck parent.
 * LateUpdate reads any override values, clamps them and applies the yaw.
 */
using UnityEngine;

public class OrientationManager : MonoBehaviour {
	public delegate void KidnapedValueMethod(out float col_val, out float neck_val);
	public KidnapedValueMethod kidnapedValues;

	protected TorsoRotationPropagation torso;
	protected Transform neck_bone;
	protected static float Angles = 30;
	
	[Range(-1,1)]
	public float column = 0;
	[Range(-1,1)]
	public float columnOffsetX = 0;
	[Range(-1,1)]
	public float columnOffsetZ = 0;
	[Range(-1,1)]
	public float neck = 0;
	[Range(-1,1)]
	public float neckOffsetX = 0;
	[Range(-1,1)]
	public float neckOffsetZ = 0;
	
	public bool Ommit = false;

	protected BonesSetup setup;
	void Start () {
		// Ommit stays true while GetItens retries every 0.01 seconds, until the torso has a
		// TorsoRotationPropagation.
		Ommit = true;
		setup = gameObject.GetComponent<BonesSetup>();
		neck_bone = CreateParentBone(setup.Neck);
		torsoRotation = setup.Torso.rotation;
		GetItens();
	}
	protected void GetItens () {
		torso = setup.Torso.GetComponent<TorsoRotationPropagation>();
		if(torso == null) {
			Invoke ("GetItens",0.01f);
			return;
		}
		Ommit = false;
	}
	Quaternion torsoRotation;
	void Update () {
		if(torso == null || Ommit) return;
		torso.transform.rotation = torsoRotation;
		neck_bone.rotation = Quaternion.identity;
	}
	public void Apply (Vector3 torsoVector, Vector3 neckVector) {
		columnOffsetX = torsoVector.x;
		column = torsoVector.y;
		columnOffsetZ = torsoVector.z;
		
		neckOffsetX = neckVector.x;
		neck = neckVector.y;
		neckOffsetZ = neckVector.z;
	}
	void LateUpdate () {
		if(Ommit) return;
		// When set, the delegate replaces column and neck every frame, overriding Apply and the
		// inspector values.
		if(kidnapedValues != null) kidnapedValues(out column, out neck);

		torsoRotation = torso.transform.rotation;
		column = Mathf.Clamp(column, -1, 1);
		neck = Mathf.Clamp(neck, -1, 1);
		
		Rotate (neck_bone, neck, 1);
	}
	
	protected void Rotate(Transform t, float val, float ratio) {
		t.eulerAngles = t.eulerAngles + new Vector3(0, GetAngle(val, ratio), 0);
	}
	protected float GetAngle(float val, float ratio) {
		// For example, neck 0.5 with ratio 1 gives 0.5 * 30 = 15 degrees.
		return val*Angles*ratio;
	}
	protected Transform CreateParentBone(Transform target) {
		Transform parent = new GameObject(target.name + "_parentBone").transform;
		parent.position = target.position;
		parent.parent = target.parent;
		target.parent = parent;
		return parent;
	}
}
