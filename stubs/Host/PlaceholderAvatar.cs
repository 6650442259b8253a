// The blank placeholder avatar (the art is not here): a bare rig with the avatar's scripts, built
// switched off, as a prefab waits until it is instantiated.
using UnityEngine;

public static class PlaceholderAvatar
{
	public static readonly string[] MorphNames = { "smile", "brows_up", "frown" };

	public static GameObject Build()
	{
		GameObject avatar = new GameObject("Placeholder Avatar");
		avatar.SetActive(false);
		Transform root = avatar.transform;

		Bone("Pelvis", root, 0f, 0.95f, 0f);
		Transform spine = Bone("BipTguy5 Spine", root, 0f, 1f, 0f);
		Transform torso = Bone("Torso", spine, 0f, 0.15f, 0f);
		Transform neckBase = Bone("Neck Base", torso, 0f, 0.3f, 0f);
		Transform neck = Bone("Neck", neckBase, 0f, 0.05f, 0f);
		Transform head = Bone("Head", neck, 0f, 0.1f, 0f);

		BonesSetup setup = avatar.AddComponent<BonesSetup>();
		setup.Torso = torso;
		setup.Neck = neck;
		setup.maoDireita = Arm("R", root, torso, 1f);
		setup.maoEsquerda = Arm("L", root, torso, -1f);

		Morpher morpher = avatar.AddComponent<Morpher>();
		morpher.SourceMesh = Face(0f);
		morpher.morphTarget = Bone("Face", head, 0f, 0f, 0.1f);
		morpher.morphTarget.gameObject.AddComponent<MeshFilter>();
		morpher.MorphTargets = new Morpher.MorphUnit[MorphNames.Length];
		for (int i = 0; i < MorphNames.Length; i++)
			morpher.MorphTargets[i] = new Morpher.MorphUnit() { Name = MorphNames[i], Target = Face(0.01f * (i + 1)) };

		avatar.AddComponent<OrientationManager>();
		EyeController eyes = avatar.AddComponent<EyeController>();
		eyes.leftEye = Bone("Left Eye", head, -0.03f, 0.05f, 0.08f);
		eyes.rightEye = Bone("Right Eye", head, 0.03f, 0.05f, 0.08f);
		avatar.AddComponent<JawManager>().Jaw = Bone("Jaw", head, 0f, -0.03f, 0.04f);
		avatar.AddComponent<BreathingBehaviour>();
		return avatar;
	}

	/// <summary>An arm on the side of the given sign: bones along x, five three-bone fingers, IK objects.</summary>
	static Mao Arm(string side, Transform root, Transform torso, float sign)
	{
		Mao mao = new Mao() { isRightHand = sign > 0f };
		Transform clavicle = Bone(side + " Clavicle", torso, 0.05f * sign, 0.25f, 0f);
		mao.upperArm = Bone(side + " UpperArm", clavicle, 0.15f * sign, 0f, 0f);
		mao.foreArm = Bone(side + " Forearm", mao.upperArm, 0.28f * sign, 0f, 0f);
		mao.hand = Bone(side + " Hand", mao.foreArm, 0.25f * sign, 0f, 0f);
		DedoComum[] fingers = new DedoComum[5];
		for (int i = 0; i < 5; i++)
		{
			Transform bone1 = Bone(side + " Finger" + i, mao.hand, 0.03f * sign, 0f, (0.02f * i - 0.04f) * sign);
			fingers[i] = new DedoComum() { Osso1 = bone1 };
			Bone(side + " Finger" + i + "3", Bone(side + " Finger" + i + "2", bone1, 0.03f * sign, 0f, 0f), 0.02f * sign, 0f, 0f);
			fingers[i].FillFields();
		}
		mao.dedao = fingers[0];
		mao.indicador = fingers[1];
		mao.medio = fingers[2];
		mao.anelar = fingers[3];
		mao.mindinho = fingers[4];
		mao.controller = Bone(side + " IK", root, 0f, 0f, 0f);
		mao.target = Bone(side + " Target", root, 0.3f * sign, 1f, 0.1f);
		mao.cotovelo = Bone(side + " Elbow", root, 0.35f * sign, 1.2f, -0.2f);
		return mao;
	}

	static Transform Bone(string name, Transform parent, float x, float y, float z)
	{
		Transform bone = new GameObject(name).transform;
		bone.parent = parent;
		bone.localPosition = new Vector3(x, y, z);
		return bone;
	}

	/// <summary>A four-vertex face; a morph target moves its lower vertices up by lift.</summary>
	static Mesh Face(float lift)
	{
		return new Mesh()
		{
			vertices = new[] { new Vector3(-0.05f, 0f, 0f), new Vector3(0.05f, 0f, 0f), new Vector3(-0.05f, -0.05f + lift, 0f), new Vector3(0.05f, -0.05f + lift, 0f) },
			normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back }
		};
	}
}
