/*
 * Keyframe that poses a Transform, either applying its own position and rotation or blending
 * toward the next keyframe by an eased factor. The mode picks position, rotation or both, and
 * rotationMode picks local or world rotation.
 */
using UnityEngine;

public class SimpleTransformKeyframe : SimpleKeyframe {
public Vector3 position;
public Vector3 rotation;
public RotationMode rotationMode;
public TransformMode mode = TransformMode.complete;
public Vector3 controlPoint = Vector3.zero;

public override void Interpolate(object target, SimpleKeyframe to, float lerp) {
var transform = (Transform)target;
// With no next keyframe the stored values are applied as they are, with no blending.
if (to == null) {
if (mode == TransformMode.position || mode == TransformMode.complete) {
transform.localPosition = position;
}
if (mode == TransformMode.rotation || mode == TransformMode.complete) {
if (rotationMode == RotationMode.local) transform.localEulerAngles = rotation;
else transform.eulerAngles = rotation;
}
}
else {
var t = GetLerp(lerp);
var next = (SimpleTransformKeyframe)to;
if (mode == TransformMode.position || mode == TransformMode.complete) {
// A zero control point gives a straight lerp; otherwise t = 0.5 gives 0.25 of position, 0.5 of the
// control point and 0.25 of the next position.
if (controlPoint != Vector3.zero) {
// quadratic bezier through the control point
transform.localPosition = (1f - t) * (1f - t) * position + 2f * t * (1f - t) * controlPoint + t * t * next.position;
}
else {
transform.localPosition = Vector3.Lerp(position, next.position, t);
}
}
if (mode == TransformMode.rotation || mode == TransformMode.complete) {
// Quaternions built from the Euler angles are blended, rather than each angle separately.
var result = Quaternion.Lerp(Quaternion.Euler(rotation), Quaternion.Euler(next.rotation), t);
if (rotationMode == RotationMode.local) transform.localRotation = result;
else transform.rotation = result;
}
}
}

/// <summary>
/// Builds a keyframe with the given start and end times and this keyframe's tween, pose and modes.
/// </summary>
public override SimpleKeyframe Copy(float from, float to) {
return new SimpleTransformKeyframe() {
startTime = from,
endTime = to,
tween = tween,
position = position,
rotation = rotation,
mode = mode,
rotationMode = rotationMode
};
}

public enum RotationMode {
local,
@global
}

public enum TransformMode {
position,
complete,
rotation
}
}
