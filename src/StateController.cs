/*
 * Keeps a dictionary of States loaded from a JSON resource and applies the requested ones to an
 * avatar. Start creates the torso and neck targets and a helper head set of dummy morpher, eye and
 * jaw components for the timelines to drive. AvatarSet must follow Start: it binds the avatar's
 * parts, gives the helper zero-weight copies of the avatar's morph names, and loads the states
 * file. Process then zeroes every state that is not independent and updates each named state with
 * its given intensity.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;

public class StateController : MonoBehaviour {
/// <summary>
/// Reports 0 when there is no download and 1 if reading the progress throws.
/// </summary>
public static float DownloadProgress {
get {
try {
if (www == null) return 0;
return www.progress;
}
catch {
return 1;
}
}
}
public static WWW www;
public Dictionary<string, State> dictionary;
public static StateController current;

public Transform torsoTarget;
public Transform neckTarget;
public HeadSetDef headSetHelper;
public HeadSetDef headSetAvatar;
public BonesSetup setup;

private float internalTime;

private static bool firstRun = true;

private void Start() {

torsoTarget = new GameObject("Torso Target").transform;
torsoTarget.parent = this.transform;

neckTarget = new GameObject("Neck Target").transform;
neckTarget.parent = this.transform;

headSetHelper = new HeadSetDef();
headSetAvatar = new HeadSetDef();

headSetHelper.morpher = this.gameObject.AddComponent<Morpher>();
headSetHelper.morpher.isDummy = true;

headSetHelper.eye = this.gameObject.AddComponent<EyeController>();
headSetHelper.eye.isDummy = true;

headSetHelper.jaw = this.gameObject.AddComponent<JawManager>();
headSetHelper.jaw.isDummy = true;
}

public void AvatarSet(BonesSetup _setup, Morpher _morpher) {
setup = _setup;

headSetAvatar.morpher = _morpher;
headSetAvatar.eye = _setup.eyeController;
headSetAvatar.jaw = _setup.jawManager;
// copy morphs
var morphList = new List<Morpher.MorphUnit>();
// One zero-weight helper unit per avatar morph name, so that the timelines write the same names
// the avatar blends.
foreach (var target in headSetAvatar.morpher.MorphTargets) {
morphList.Add(new Morpher.MorphUnit() { Name = target.Name, Weight = 0 });
}
headSetHelper.morpher.MorphTargets = morphList.ToArray();

var json = (Resources.Load("states") as TextAsset).text;
ProcessFile(json);
}

public void ProcessFile(string stateFileContent) {
dictionary = new Dictionary<string, State>();
var array = SimpleJSON.JSON.Parse(stateFileContent).AsArray;
foreach (JSONNode node in array) {
var name = node["name"].Value;
var duration = node["duration"].AsFloat;
var state = new State(node, name, duration, this);
// Keys are lowercased names, so the keys passed to Process must be lowercase, and a repeated name
// makes Add throw.
dictionary.Add(name.ToLower(), state);
}
}

public void Clear() {
if (dictionary != null)
foreach (var pair in dictionary) {
// Independent states keep their intensity through Clear.
if (pair.Value.independent) continue;
pair.Value.intensity = 0;
}
}

public void Process(Dictionary<string, float> keys, float time) {
Clear();
internalTime = time;
foreach (var pair in keys) {
if (dictionary.ContainsKey(pair.Key)) {
var state = dictionary[pair.Key];
state.intensity = pair.Value;
// Independent states run on game time, and the others on the time passed in.
state.Update((state.independent) ? Time.time : internalTime, setup, headSetHelper, headSetAvatar);
}
else {
Debug.LogError("Missing key: " + pair.Key);
}
}
}


private void DoProcess() {
if (dictionary != null)
foreach (var pair in dictionary) {
if (!pair.Value.independent) {
pair.Value.Update(internalTime, setup, headSetHelper, headSetAvatar);
} else {
pair.Value.Update(Time.time, setup, headSetHelper, headSetAvatar);
}
var intensity = pair.Value.intensity;
if (intensity == 0) continue;
var weights = new Dictionary<string, float>();
foreach (var unit in headSetHelper.morpher.MorphTargets) {
if (unit.Weight > 0) weights.Add(unit.Name, unit.Weight);
}
if (weights.Count > 0) headSetAvatar.morpher.Blend(weights, intensity);

headSetAvatar.jaw.interpolation = Mathf.Lerp(headSetAvatar.jaw.interpolation, headSetHelper.jaw.interpolation, intensity);
}
}


public void ClearUnit(string key) {
// Zeroes one state's intensity; an unknown key is ignored.
if (dictionary.ContainsKey(key))
dictionary[key].intensity = 0;
}
}
