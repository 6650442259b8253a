/*
 * Aims the eyes from orientation and the shared static offsets. Start inserts a base transform
 * above each eye and repoints leftEye and rightEye at those bases. Update then turns the bases,
 * and the eye meshes follow.
 */
using UnityEngine;

public class EyeController : MonoBehaviour {
	public Transform leftEye;
	public Transform rightEye;

	public Vector3 adjust;

	Quaternion leftStartRotation;
	Quaternion rightStartRotation;

	public bool invertLeft = false;
	public bool invertRight = false;

	public Vector2 orientation;

	public static float eyeXOffset = 0;
	public static float eyeYOffset = 0;
	[HideInInspector]
	public bool isDummy = false;

	// Use this for initialization
	void Start () {
		if(isDummy) return;
		Transform parentEyeObj = new GameObject("Eye base").transform, leftEyeBase, rightEyeBase;
		leftEyeBase = new GameObject("Left Eye Base").transform;
		rightEyeBase = new GameObject("Right Eye Base").transform;
		
		parentEyeObj.position = leftEye.parent.position;
		parentEyeObj.parent = leftEye.parent;

		leftEyeBase.position = leftEye.position;
		rightEyeBase.position = rightEye.position;
		
		leftEyeBase.parent = parentEyeObj;
		rightEyeBase.parent = parentEyeObj;

		// The start rotations of the bases are rebuilt every frame before turning, so the turns
		// never accumulate.
		leftEye.parent = leftEyeBase;
		rightEye.parent = rightEyeBase;
		
		leftStartRotation = leftEyeBase.localRotation;
		rightStartRotation = rightEyeBase.localRotation;

		leftEye = leftEyeBase;
		rightEye = rightEyeBase;

		invertLeft = invertRight = false;
		adjust = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
		if(isDummy) return;

		float maxHeadAngle = 30f;
		
		float updownAngle = maxHeadAngle*(orientation.y - eyeYOffset);
		
		float face3DAngleSpeed = 50f;
		
		float left, right;
		// Each unit is worth 30 degrees vertically and 50 horizontally. A negative horizontal
		// angle halves the right eye's turn and a positive one halves the left eye's. For example,
		// orientation.x 0.2 gives -10, so right becomes -5 and left stays -10.
		left = right = face3DAngleSpeed*(-orientation.x - eyeXOffset);
		if(right<0) right *= 0.5f;
		else left *= 0.5f;
		
		rightEye.localRotation = rightStartRotation;
		rightEye.Rotate((-updownAngle), right*((invertRight)? -1 : 1), 0);
		
		leftEye.localRotation = leftStartRotation;
		leftEye.Rotate((-updownAngle), left*((invertLeft)? -1 : 1), 0);
	}
}
