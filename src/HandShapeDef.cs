/*
 * Serializable hand-shape data in three levels: each bone is a local position and Euler rotation,
 * a finger is three bones, and a shape is five fingers. Apply writes a shape onto a Mao's finger
 * transforms and mirrors it for the left hand. Lerp blends two shapes bone by bone.
 */
using UnityEngine;

[System.Serializable]
public class FingerBoneDef {
    public Vector3 position;
    public Vector3 rotation;

    public void Apply(Transform target, bool rightHand) {
        if (rightHand) {
            target.localPosition = position;
            target.localEulerAngles = rotation;
        }
        else {
            // The left hand is mirrored by negating z position and the x and y rotations. Position
            // (1,2,3) becomes (1,2,-3), and rotation (10,20,30) becomes (-10,-20,30).
            target.localPosition = new Vector3(position.x, position.y, -position.z);
            target.localEulerAngles = new Vector3(-rotation.x, -rotation.y, rotation.z);
        }
    }

    public static FingerBoneDef Lerp(FingerBoneDef from, FingerBoneDef to, float lerp) {
        return new FingerBoneDef() {
            position = Vector3.Lerp(from.position, to.position, lerp),
            rotation = Quaternion.Lerp(Quaternion.Euler(from.rotation), Quaternion.Euler(to.rotation), lerp).eulerAngles
        };
    }
}

[System.Serializable]
public class FingerDef {
    public FingerBoneDef bone0;
    public FingerBoneDef bone1;
    public FingerBoneDef bone2;

    /// <summary>
    /// bone0 maps to Osso1, bone1 to Osso2 and bone2 to Osso3, so all three must be assigned on
    /// dedo.
    /// </summary>
    public void Apply(DedoComum dedo, bool rightHand) {
        bone0.Apply(dedo.Osso1, rightHand);
        bone1.Apply(dedo.Osso2, rightHand);
        bone2.Apply(dedo.Osso3, rightHand);
    }

    public static FingerDef Lerp(FingerDef from, FingerDef to, float lerp) {
        return new FingerDef() {
            bone0 = FingerBoneDef.Lerp(from.bone0, to.bone0, lerp),
            bone1 = FingerBoneDef.Lerp(from.bone1, to.bone1, lerp),
            bone2 = FingerBoneDef.Lerp(from.bone2, to.bone2, lerp)
        };
    }
}

[System.Serializable]
public class HandShapeDef {
    public string name;
    public FingerDef thumb;
    public FingerDef index;
    public FingerDef middle;
    public FingerDef ring;
    public FingerDef pinky;

    public void Apply(Mao hand) {
        thumb.Apply(hand.dedao, hand.isRightHand);
        index.Apply(hand.indicador, hand.isRightHand);
        middle.Apply(hand.medio, hand.isRightHand);
        ring.Apply(hand.anelar, hand.isRightHand);
        pinky.Apply(hand.mindinho, hand.isRightHand);
    }

    /// <summary>
    /// The blended shape leaves name unset.
    /// </summary>
    public static HandShapeDef Lerp(HandShapeDef from, HandShapeDef to, float lerp) {
        return new HandShapeDef() {
            thumb = FingerDef.Lerp(from.thumb, to.thumb, lerp),
            index = FingerDef.Lerp(from.index, to.index, lerp),
            middle = FingerDef.Lerp(from.middle, to.middle, lerp),
            ring = FingerDef.Lerp(from.ring, to.ring, lerp),
            pinky = FingerDef.Lerp(from.pinky, to.pinky, lerp)
        };
    }
}
