/*
 * Mirrors this object's animated lower body onto the skeleton passed to Setup, matching bones by
 * name. After each animation it copies the watched bones' rotations and the pelvis position, with
 * the scene's IK targets following the pelvis. Before each animation it resets the driven pelvis.
 * Setup must run before these events fire.
 */
using UnityEngine;

public class LowerBodyBehaviour : MonoBehaviour {

	public Transform pelvisBone;

	public Transform[] watchedBones;

	Transform targetPelvisBone;

	Transform[] targetBones;

	Animator animator;

	BonesSetup bsetup;

	Vector3 pelvisBoneLocalPosition;
	Quaternion pelvisBoneLocalRotation;

	OrientationManager orientation;

	newIkLimbCs[] iks;

	// Use this for initialization
	void Start () 
	{
		animator = GetComponent<Animator>();

		// The source pelvis's local pose is saved here, and Setup_OnPrepareAnimation writes it
		// onto the driven pelvis before each animation.
		pelvisBoneLocalPosition = pelvisBone.localPosition;
		pelvisBoneLocalRotation = pelvisBone.localRotation;

		iks = FindObjectsOfType<newIkLimbCs>();
	}

	public void Setup(BonesSetup setup)
	{
		bsetup = setup;

		setup.OnPrepareAnimation += Setup_OnPrepareAnimation;
		setup.OnAnimationComplete += Setup_OnAnimationComplete;


		Debug.Log("Looking for bones in "+setup.name);

		targetBones = new Transform[watchedBones.Length];
		for(int ix = 0; ix < watchedBones.Length; ix++)
		{
			targetBones[ix] = setup.transform.FindDeepChild(watchedBones[ix].name);
			if(watchedBones[ix] == pelvisBone)
				targetPelvisBone = targetBones[ix];

			if(targetBones[ix] == null) 
				Debug.LogError("Error not finding "+watchedBones[ix].name);

		}
	
		orientation = setup.GetComponent<OrientationManager>();


	}

	void Setup_OnAnimationComplete ()
	{
		Quaternion neckRotation = bsetup.Neck.rotation;
		// IK targets are parented to the driven pelvis while it is changed, so they move with it.
		// Afterwards they are handed back to their IK object's parent.
		if(iks.Length > 0)
		{
			foreach(newIkLimbCs ik in iks)
			{
				ik.elbowTarget.parent = targetPelvisBone;
				ik.target.parent = targetPelvisBone;
			}
		}


		animator.SetFloat("Orientation", orientation.column);
		animator.SetFloat("Offset_X", orientation.columnOffsetX);

		for(int ix = 0; ix < watchedBones.Length; ix++)
		{
			// Copies the local rotations of the animated bones onto the driven skeleton, index for
			// index; a bone not found at setup is skipped.
			if(targetBones[ix] != null)
				targetBones[ix].localRotation = watchedBones[ix].localRotation;
		}
		targetPelvisBone.localPosition = pelvisBone.localPosition;
	
		foreach(newIkLimbCs ik in iks)
		{
			ik.elbowTarget.parent = ik.transform.parent;
			ik.target.parent = ik.transform.parent;
		}


		// Restores the neck's world rotation saved before the copy, so changes to its ancestors
		// don't turn it.
		bsetup.Neck.rotation = neckRotation;
	}
	
	void Setup_OnPrepareAnimation ()
	{
		targetPelvisBone.localPosition = pelvisBoneLocalPosition;
		targetPelvisBone.localRotation = pelvisBoneLocalRotation;
	}
}
public static class TransformDeepChildExtension
{
	/// <summary>
	/// Checks direct children first, then searches each child's subtree depth first and returns the
	/// first match, or null if no transform has the name.
	/// </summary>
	public static Transform FindDeepChild(this Transform aParent, string aName)
	{
		var result = aParent.Find(aName);
		if (result != null)
			return result;
		
		foreach(Transform child in aParent)
		{
			result = child.FindDeepChild(aName);
			if (result != null)
				return result;
		}
		
		return null;
	}
}
