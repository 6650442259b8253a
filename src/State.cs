/*
 * A named body state that plays torso, neck and morph timelines on helper targets, then blends the
 * avatar toward them by its intensity. The constructor seeds each timeline with a keyframe holding
 * the avatar's current world neck or torso angles, and the loader then fills the timelines from
 * JSON. Update runs the timelines while intensity is positive and resets the start time once
 * intensity is zero.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class State {
public string name;
public float intensity;
private float duration;
public SimpleTimeline torso;
public SimpleTimeline neck;
public SimpleTimeline morph;
public bool independent;
/// <summary>
/// Below zero means not started; set by the first update with positive intensity.
/// </summary>
private float startTime = -1f;

public State(JSONNode json, string _name, float _duration, StateController controller) {
Initialize(_name, _duration, controller);
SimpleTimelineLoader.LoadState(json, this);
}

private void Initialize(string _name, float _duration, StateController controller) {
name = _name;
duration = _duration;
var neckKeyframe = new SimpleTransformKeyframe() { rotation = controller.setup.Neck.eulerAngles, rotationMode = SimpleTransformKeyframe.RotationMode.@global };
var torsoKeyframe = new SimpleTransformKeyframe() { rotation = controller.setup.Torso.eulerAngles, rotationMode = SimpleTransformKeyframe.RotationMode.@global };
torso = new SimpleTimeline(controller.torsoTarget, torsoKeyframe);
neck = new SimpleTimeline(controller.neckTarget, neckKeyframe);
morph = new SimpleTimeline(controller.headSetHelper, new SimpleMorphKeyframe());
}

public void Update(float time, BonesSetup setup, HeadSetDef headSetHelper, HeadSetDef headSetAvatar) {
if (intensity > 0) {
if (startTime < 0) startTime = time;
// Time ping-pongs over the duration: a duration of 2 with 3 seconds elapsed gives 1. A zero
// duration holds at 0.
var localTime = (duration > 0) ? Mathf.PingPong(time - startTime, duration) : 0f;
torso.Update(localTime);
neck.Update(localTime);
morph.Update(localTime);

// Moves each bone toward its target's world rotation: intensity 1 copies it, and 0.5 goes halfway.
Lerp(setup.Torso, torso, intensity);
Lerp(setup.Neck, neck, intensity);

headSetAvatar.eye.orientation = Vector2.Lerp(headSetAvatar.eye.orientation, headSetHelper.eye.orientation, intensity);
headSetAvatar.jaw.interpolation = Mathf.Lerp(headSetAvatar.jaw.interpolation, headSetHelper.jaw.interpolation, intensity);

var weights = new Dictionary<string, float>();
foreach (var unit in headSetHelper.morpher.MorphTargets) {
// Only positive helper weights are blended onto the avatar.
if (unit.Weight > 0) weights.Add(unit.Name, unit.Weight);
}
if (weights.Count > 0) headSetAvatar.morpher.Blend(weights, intensity);
}
else {
startTime = -1f;
}
}

private void Lerp(Transform from, SimpleTimeline transformTimeline, float lerp) {
from.rotation = Quaternion.Lerp(from.rotation, ((Transform)transformTimeline.target).rotation, lerp);
}
}
