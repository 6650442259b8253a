/*
 * Bundles one timeline per avatar channel: torso, neck, face morphs, each hand, subtitle, state
 * intensities and orientation. Each whole-set operation (neutral, update, merge, compress, offset,
 * sort, clear) is applied to every channel in turn. The building constructor captures the avatar's
 * current pose as each channel's neutral keyframe and seeds a neutral key at time 0. The copy
 * constructor makes fresh timelines over the same targets and neutrals without calling NeutralAll.
 * Load clears everything, then fills it through SimpleTimelineLoaderXML. Update drives all
 * channels to one time and records that time in the static CurrentTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleJalralorTimelines {

    public const float SignInterval = 0.5f;

    /// <summary>
    /// Only NeutralAll raises this and Clear resets it to 0; Merge, Offset and Compress leave it
    /// alone.
    /// </summary>
    public float lastTime = 0.0f;

    public SimpleTimeline torso;
    public SimpleTimeline neck;
    public SimpleTimeline morph;
    public SimpleHandTimelines leftHand;
    public SimpleHandTimelines rightHand;
    public SimpleTimeline subtitle;
    public SimpleTimeline state;
    public SimpleTimeline orientation;


    /// <summary>
    /// Only each channel's target and neutral keyframe are carried over from the source, not its
    /// other keyframes.
    /// </summary>
    public SimpleJalralorTimelines(SimpleJalralorTimelines from) {
        torso = new SimpleTimeline(from.torso.target, from.torso.neutral);
        neck = new SimpleTimeline(from.neck.target, from.neck.neutral);
        morph = new SimpleTimeline(from.morph.target, from.morph.neutral);
        subtitle = new SimpleTimeline(from.subtitle.target, from.subtitle.neutral);
        state = new SimpleTimeline(from.state.target, from.state.neutral);
        leftHand = new SimpleHandTimelines(from.leftHand);
        rightHand = new SimpleHandTimelines(from.rightHand);
        orientation = new SimpleTimeline(from.orientation.target, from.orientation.neutral);
    }

    public SimpleJalralorTimelines(BonesSetup bodyDef, Morpher morpher, StateController stateController, SetStringDelegate onSubtitleChange) {
        // The torso's global rotation at construction becomes its neutral, so the rig's pose at
        // this moment is the rest pose.
        torso = new SimpleTimeline(bodyDef.Torso, new SimpleTransformKeyframe() {
            mode = SimpleTransformKeyframe.TransformMode.rotation,
            rotation = bodyDef.Torso.eulerAngles,
            rotationMode = SimpleTransformKeyframe.RotationMode.global
        });
        neck = new SimpleTimeline(bodyDef.Neck, new SimpleTransformKeyframe() {
            mode = SimpleTransformKeyframe.TransformMode.rotation,
            rotation = bodyDef.Neck.eulerAngles,
            rotationMode = SimpleTransformKeyframe.RotationMode.global
        });
        leftHand = new SimpleHandTimelines(bodyDef.maoEsquerda);
        rightHand = new SimpleHandTimelines(bodyDef.maoDireita);
        EyeController eyeController = morpher.GetComponent<EyeController>();
        JawManager jawManager = morpher.GetComponent<JawManager>();
        Dictionary<string, float> weights = new Dictionary<string, float>();
        // Morph targets with zero weight are left out of the neutral weight map.
        foreach (Morpher.MorphUnit unit in morpher.MorphTargets) {
            if (unit.Weight > 0) {
                weights.Add(unit.Name, unit.Weight);
            }
        }
        SimpleMorphKeyframe startKey = new SimpleMorphKeyframe() {
            eye = eyeController.orientation,
            mouth = jawManager.interpolation,
            morphs = new Dictionary<string, float>(weights)
        };
        HeadSetDef headDef = new HeadSetDef() {
            eye = eyeController,
            jaw = jawManager,
            morpher = morpher
        };

        morph = new SimpleTimeline(headDef, startKey);

        Dictionary<string, float> intensities = new Dictionary<string, float>();
        // Every state the controller knows starts at intensity 0 in the neutral key.
        foreach (KeyValuePair<string, State> pair in stateController.dictionary) {
            intensities.Add(pair.Key, 0);
        }

        SimpleStateKeyframe key = new SimpleStateKeyframe() {
            states = intensities
        };

        state = new SimpleTimeline(stateController, key);

        // The subtitle channel's target is the callback, and its neutral shows an empty subtitle.
        subtitle = new SimpleTimeline(onSubtitleChange, new SimpleSubtitleKeyframe() {
            subtitle = string.Empty
        });

        orientation = new SimpleTimeline(bodyDef.GetComponent<OrientationManager>(), 
            new SimpleOrientationKeyframe() {
                head = Vector3.zero,
                torso = Vector3.zero
            });

        // Seeds every channel with a neutral key at time 0.
        this.NeutralAll(0f);
    }

    /// <summary>
    /// Only the morph channel and the two hands count here. With morph at 4.0, left at 3.2 and
    /// right at 5.0, the result is 3.2.
    /// </summary>
    public float AcceptableLastTime {
        get {
            return Mathf.Min(new float[]{
                this.morph.LastTime,
                this.leftHand.AcceptableLastTime,
                this.rightHand.AcceptableLastTime
            });
        }
    }

    public void Clear() {
        this.torso.Clear();
        this.neck.Clear();
        this.morph.Clear();
        this.leftHand.Clear();
        this.rightHand.Clear();
        this.subtitle.Clear();
        this.lastTime = 0f;
        this.state.Clear();
        this.orientation.Clear();
    }

    public void NeutralAll(float time) {
        // lastTime only grows: NeutralAll(2) then NeutralAll(1) leaves it at 2, yet a neutral key
        // at 1 is still added to every channel.
        if (time > this.lastTime) {
            this.lastTime = time;
        }
        this.torso.AddNeutral(time);
        this.neck.AddNeutral(time);
        this.morph.AddNeutral(time);
        this.leftHand.NeutralAll(time);
        this.rightHand.NeutralAll(time);
        this.subtitle.AddNeutral(time);
        this.state.AddNeutral(time);
        this.orientation.AddNeutral(time);
    }

    public void Load(string s, string text) {
        // Clearing first makes a newly loaded sign replace the current timelines instead of adding
        // to them.
        this.Clear();
        SimpleTimelineLoaderXML.Load(s, this, text);
    }

    /// <summary>
    /// Static, so it is shared by all instances and holds the time from the most recent Update of
    /// any of them.
    /// </summary>
    public static float CurrentTime;

    public void Update(float time) {
        CurrentTime = time;
        this.torso.Update(time);
        this.neck.Update(time);
        this.morph.Update(time);
        this.leftHand.Update(time);
        this.rightHand.Update(time);
        this.subtitle.Update(time);
        this.state.Update(time);
        this.orientation.Update(time);
    }

    /// <summary>
    /// Each channel merges only with the same channel of other.
    /// </summary>
    public void Merge(SimpleJalralorTimelines other) {
        this.torso.Merge(other.torso);
        this.neck.Merge(other.neck);
        this.morph.Merge(other.morph);
        this.subtitle.Merge(other.subtitle);
        this.leftHand.Merge(other.leftHand);
        this.rightHand.Merge(other.rightHand);
        this.state.Merge(other.state);
        this.orientation.Merge(other.orientation);
    }

    public void Compress(float duration) {
        this.torso.Compress(duration);
        this.neck.Compress(duration);
        this.morph.Compress(duration);
        this.subtitle.Compress(duration);
        this.leftHand.Compress(duration);
        this.rightHand.Compress(duration);
        this.state.Compress(duration);
        this.orientation.Compress(duration);
    }

    public void Offset(float from, float ammount) {
        this.torso.Offset(from, ammount);
        this.neck.Offset(from, ammount);
        this.morph.Offset(from, ammount);
        this.subtitle.Offset(from, ammount);
        this.leftHand.Offset(from, ammount);
        this.rightHand.Offset(from, ammount);
        this.state.Offset(from, ammount);
        this.orientation.Offset(from, ammount);
    }

    public void SortAll() {
        this.torso.Sort();
        this.neck.Sort();
        this.morph.Sort();
        this.subtitle.Sort();
        this.leftHand.Sort();
        this.rightHand.Sort();
        this.state.Sort();
        this.orientation.Sort();
    }

    /// <summary>
    /// Signature of the subtitle callback passed to the building constructor.
    /// </summary>
    public delegate void SetStringDelegate(string s);
}
