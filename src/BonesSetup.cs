/*
 * Describes a character rig as finger chains and arm bones for both hands, and wires it up at
 * startup. It adds a torso rotation helper and attaches an IK limb component to each hand's
 * controller, filled with that hand's bones and mode. It then shifts both shoulders by mirrored
 * offsets. Other components read Torso and Neck from it, and Prepare and Complete raise the
 * animation events for any subscribers.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DedoComum {
	public Transform Osso1;
	public Transform Osso2;
	public Transform Osso3;
	public bool Filled {
		get { return Osso1 != null && Osso2 != null && Osso3 != null; }
	}
	/// <summary>
	/// Runs only when Osso1 is set and Osso2 is empty. It takes the first child of Osso1 and then
	/// that bone's first child, so each of them needs at least one child.
	/// </summary>
	public void FillFields () {
		if (Osso1 != null && Osso2 == null) {
			Osso2 = Osso1.GetChild (0);
			Osso3 = Osso2.GetChild (0);
		}
	}

	public void CreateEmptyTransforms() {
		// If any of the three bones is missing, all three are replaced by a fresh osso1 > osso2 >
		// osso3 chain, and bones already assigned are dropped.
		if(!Filled) {
			Osso1 = new GameObject("osso1").transform;
			Osso2 = new GameObject("osso2").transform;
			Osso3 = new GameObject("osso3").transform;
			
			Osso3.parent = Osso2;
			Osso2.parent = Osso1;
		}
	}
	/// <summary>
	/// Indices 0 and 1 give the first two bones; any other value, such as 2, -1 or 7, gives Osso3.
	/// </summary>
	public Transform GetBone(int b) {
		if (b == 0) return Osso1;
		if (b == 1) return Osso2;
		return Osso3;
	}
}

[System.Serializable]
public class Mao {

	public DedoComum dedao;
	public DedoComum indicador;
	public DedoComum medio;
	public DedoComum anelar;
	public DedoComum mindinho;

	public Transform controller;
	public Transform cotovelo;
	public Transform target;

	public Transform upperArm;
	public Transform foreArm;
	public Transform hand;
	public Transform twist;

	public bool isRightHand = false;
	public bool Filled {
		// Needs every finger chain plus the three arm bones; controller, cotovelo, target and
		// twist are not checked.
		get {
			return dedao.Filled && indicador.Filled && medio.Filled && anelar.Filled && mindinho.Filled
				&& foreArm != null && upperArm != null && hand != null;
		}
	}

	public void FillFields() {
		dedao.FillFields();
		indicador.FillFields();
		medio.FillFields();
		anelar.FillFields();
		mindinho.FillFields();
	}
}

public class BonesSetup : MonoBehaviour
{
	public delegate void VoidDelegate();
	public event VoidDelegate OnPrepareAnimation;
	public event VoidDelegate OnAnimationComplete;

	public Mao maoEsquerda;
	public Mao maoDireita;
	
	public Transform Torso;
	public Transform Neck;
	public bool autoAddTorsoPropagationHelpers = true;

	public newIkLimbCs.Mode leftMode = newIkLimbCs.Mode.backward;
	public newIkLimbCs.Mode rightMode = newIkLimbCs.Mode.forward;

	public Vector3 shoulderAdjust;
	public Vector3 ikArmAdjust;
	public Vector3 ikForeArmAdjust;

	public EyeController eyeController{
		get{
			return GetComponent<EyeController>();
		}
	}
	public JawManager jawManager{
		get{
			return GetComponent<JawManager>();
		}
	}

	// Use this for initialization
	void Start() {

		if(autoAddTorsoPropagationHelpers) {
			TorsoRotationPropagation torsoRP = Torso.gameObject.AddComponent<TorsoRotationPropagation>();
			Transform spine = transform.FindChild("BipTguy5 Spine");
			// Uses two propagation levels when a child named "BipTguy5 Spine" exists, and one
			// otherwise.
			torsoRP.levels = (spine==null)?1:2;
			torsoRP.invertAngle = false;
			torsoRP.targetAxis = TorsoRotationPropagation.AxisList.y;
		}

		AddIk(maoEsquerda, leftMode);
		AddIk(maoDireita, rightMode);

		// Translate works in the parent's own axes, so the left shoulder moves by the negated
		// offset to mirror the right.
		maoDireita.upperArm.parent.Translate(shoulderAdjust);
		maoEsquerda.upperArm.parent.Translate(-shoulderAdjust);

	}

	void AddIk(Mao mao, newIkLimbCs.Mode mode) {
		newIkLimbCs ik = mao.controller.gameObject.AddComponent<newIkLimbCs>();
		ik.upperArm = mao.upperArm;
		ik.forearm = mao.foreArm;
		ik.hand = mao.hand;
		ik.target = mao.target;
		ik.elbowTarget = mao.cotovelo;
		ik.mode = mode;
	}

	void LateUpdate () {
	}
	public void Prepare() {
		if(OnPrepareAnimation != null) OnPrepareAnimation();
	}
	public void Complete() {
		if(OnAnimationComplete != null) OnAnimationComplete();
	}
}
