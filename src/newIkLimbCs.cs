using UnityEngine;

/// <summary>
/// Two-bone IK for an arm: the hand goes to target, clamped to the arm's reach, and the elbow bends
/// toward elbowTarget.
/// </summary>
public class newIkLimbCs : MonoBehaviour {

	/// <summary>
	/// The local axis each bone points along toward its child: forward +x, backward -x (the mirrored
	/// left arm).
	/// </summary>
	public enum Mode { forward, backward }

	public Transform upperArm;
	public Transform forearm;
	public Transform hand;
	public Transform target;
	public Transform elbowTarget;
	public Mode mode = Mode.forward;

	void LateUpdate () {
		Vector3 root = upperArm.position;
		float upperLength = Vector3.Distance(root, forearm.position);
		float foreLength = Vector3.Distance(forearm.position, hand.position);

		Vector3 toTarget = target.position - root;
		float reach = Mathf.Clamp(toTarget.magnitude, Mathf.Abs(upperLength - foreLength), upperLength + foreLength);
		Vector3 direction = toTarget.normalized;

		// The elbow lies in the plane of the target and the elbow target, by the law of cosines.
		Vector3 pole = elbowTarget.position - root;
		Vector3 bend = (pole - direction * Vector3.Dot(pole, direction)).normalized;
		float along = (upperLength * upperLength - foreLength * foreLength + reach * reach) / (2f * reach);
		float height = Mathf.Max(0f, upperLength * upperLength - along * along);
		Vector3 elbow = root + direction * along + bend * Mathf.Sqrt(height);
		Vector3 wrist = root + direction * reach;

		Vector3 axis = (mode == Mode.forward) ? Vector3.right : Vector3.left;
		upperArm.rotation = Quaternion.FromToRotation(upperArm.rotation * axis, elbow - root) * upperArm.rotation;
		forearm.rotation = Quaternion.FromToRotation(forearm.rotation * axis, wrist - forearm.position) * forearm.rotation;
		hand.rotation = target.rotation;
	}
}
