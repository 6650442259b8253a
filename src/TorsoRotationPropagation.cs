using UnityEngine;

/// <summary>
/// Spreads the torso's turn about targetAxis evenly over the torso and its levels - 1 parents,
/// keeping the torso's world rotation.
/// </summary>
public class TorsoRotationPropagation : MonoBehaviour {

	public enum AxisList { x, y, z }

	public int levels = 1;
	public bool invertAngle = false;
	public AxisList targetAxis = AxisList.y;

	Transform[] bones;
	Quaternion[] restRotations;

	void Start () {
		bones = new Transform[levels];
		restRotations = new Quaternion[levels];
		Transform bone = transform;
		for (int i = 0; i < levels; i++) {
			bones[i] = bone;
			restRotations[i] = bone.localRotation;
			bone = bone.parent;
		}
	}

	void LateUpdate () {
		Quaternion world = transform.rotation;
		for (int i = 1; i < levels; i++) bones[i].localRotation = restRotations[i];
		transform.rotation = world;

		// The twist of the torso away from its rest rotation about the axis.
		Vector3 axis = (targetAxis == AxisList.x) ? Vector3.right : (targetAxis == AxisList.y) ? Vector3.up : Vector3.forward;
		Quaternion turn = Quaternion.Inverse(restRotations[0]) * transform.localRotation;
		float angle = 2f * Mathf.Rad2Deg * Mathf.Atan2(Vector3.Dot(new Vector3(turn.x, turn.y, turn.z), axis), turn.w);
		if (angle > 180f) angle -= 360f;
		if (angle < -180f) angle += 360f;

		float share = angle / levels * ((invertAngle) ? -1f : 1f);
		for (int i = 1; i < levels; i++) {
			bones[i].localRotation = restRotations[i] * Quaternion.AngleAxis(share, axis);
		}
		transform.rotation = world;
	}
}
