/*
 * Makes a hair bone trail a helper point that hangs helperDistance below it. All helpers sit under
 * one shared root object. Each frame the helper is pulled back within 1.6 times helperDistance,
 * eases toward its hang point and is stopped by colliders on layer 12, and the bone then looks at
 * it. On nested bones, only the topmost helper runs from LateUpdate and each one calls its child,
 * so parents settle before children.
 */
using UnityEngine;

public class HairHelper : MonoBehaviour {
	public float helperDistance = 1f;
	public float helperSpeed = 0.5f;
	public float helperDesacelerationFactor = 1.5f;
	
	float maxDistance;
	float lastDistance;
	Vector3 helperVectorSpeed;
	Transform helper;
	public Vector3 adjustAngle;
	
	HairHelper parentHelper;
	HairHelper childHelper;
	
	static Transform _baseRootTransform;
	
	static Transform baseRootTransform {
		get { 
			if(_baseRootTransform == null) {
				_baseRootTransform = new GameObject("hairHelpersRoot").transform;
			}
			return _baseRootTransform; 
		}
	}
	Vector3 helperTargetPosition {
		get{
			return transform.position + Vector3.down*helperDistance;
		}
	}
	// Use this for initialization
	void Start () {
		helper = new GameObject(name+" helper").transform;
		helper.position = helperTargetPosition + Vector3.back * 0.0001f;
		helper.parent = baseRootTransform;
		// With helperDistance 1, the helper can lag at most 1.6 from the bone.
		maxDistance = helperDistance*1.6f;
		
		helperDesacelerationFactor = Mathf.Clamp(helperDesacelerationFactor, 1.1f, 10);
		
		
		if(transform.parent != null) {
			parentHelper = transform.parent.GetComponent<HairHelper>();
			if(parentHelper != null) {
				// A parent keeps a single child reference, so a later sibling replaces an earlier
				// one.
				parentHelper.RegisterChildHelper(this);
			}
		}
	}
	void LateUpdate () {
		if(parentHelper == null) {
			UpdateHelper();
		}
	}
	
	public void UpdateHelper () {
		float currentDistance = Vector3.Distance(helper.position, transform.position);
		if(currentDistance > maxDistance) {
			// Pulls the helper back toward the bone, to the maximum distance.
			helper.position = Vector3.MoveTowards(helper.position,
				transform.position, currentDistance-maxDistance);
		}

		// helperSpeed is the share of the remaining gap covered each frame; 0.5 halves the gap
		// every frame.
		Vector3 target = Vector3.Lerp(helper.position,
			helperTargetPosition,
			helperSpeed);
		RaycastHit hit;
		// Only layer 12 blocks the hair. On a hit, the helper stops just short of the contact and
		// drifts upward.
		if(Physics.Linecast(helper.position, target, out hit, 1 << 12))
			helper.position = Vector3.MoveTowards(hit.point, helper.position, 0.01f)
				+ Vector3.up * 3 * Time.deltaTime;
		else
			helper.position = target;
		
		// The parent's forward is the up hint here, so the bone needs a parent transform.
		transform.LookAt(helper.position, transform.parent.forward);
		transform.Rotate(adjustAngle);
		
		if(childHelper != null)
			childHelper.UpdateHelper();
	}
	public void RegisterChildHelper(HairHelper child) {
		childHelper = child;
	}
	
	void OnDrawGizmos() {
		// Draws only in play mode, because the helper object exists only after Start.
		if(Application.isPlaying) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position, helper.position);
			Gizmos.DrawSphere(helper.position, 0.05f);
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(helperTargetPosition, 0.04f);
			Gizmos.DrawLine(helper.position, helperTargetPosition);
		}
	}
}
