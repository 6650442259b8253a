/*
 * Bridges the host and the avatar. Awake subscribes to the avatar event. Its handler hands the
 * bones and morpher to the state controller and to the LowerBodyBehaviour objects found in the
 * scene, then tells the host the app is ready. Text and sign names are fetched as coroutines.
 * Their scripts, like those given to LoadSign, all pass through Play, which resets a clock that
 * Update advances until it passes the timelines' last time.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Starts the app once the avatar is set, downloads sign scripts for text or a sign name, and plays
/// them onto the avatar, telling the host through InternalCaller.
/// </summary>
public class JalralorMobile : MonoBehaviour {

    /// <summary>
    /// Scales the frame time added to the clock: at 30 frames a second, a speed of 2 adds about
    /// 0.067 each frame.
    /// </summary>
    public float speed = 1.0f;

    private BonesSetup setup;
    private Morpher morpher;
    private StateController stateController;
    private SimpleJalralorTimelines timelines;
    private float time;
    private bool playing;

    void Awake() {
        this.GetComponent<AvatarManager>().onAvatarSet += this.OnAvatarSet;
    }

    void Start() {
        InternalCaller.RequestHandshapeDefinitions();
    }

    private void OnAvatarSet(BonesSetup bonesSetup, Morpher avatarMorpher, OrientationManager orientation) {
        this.setup = bonesSetup;
        this.morpher = avatarMorpher;
        this.stateController = this.GetComponent<StateController>();
        this.stateController.AvatarSet(bonesSetup, avatarMorpher);
        foreach (LowerBodyBehaviour lowerBody in UnityEngine.Object.FindObjectsOfType<LowerBodyBehaviour>()) {
            lowerBody.Setup(bonesSetup);
        }
        InternalCaller.OnUnityReady();
    }

    public void _OpenText(string s) {
        WWWForm form = new WWWForm();
        form.AddField("text", s);
        this.StartCoroutine(this.Download(new WWW(MobileURLs.URL_COGROO_POST, form), s));
    }

    public void _OpenSignOnline(string s) {
        this.StartCoroutine(this.Download(new WWW(string.Format(MobileURLs.URL_SIGN_POST, s)), string.Empty));
    }

    private IEnumerator Download(WWW www, string subtitle) {
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            this.Play(SimpleTimelineLoaderXML.GetResponseText(www.text), subtitle);
        }
        else {
            InternalCaller.OnDownloadError(www.error);
        }
    }

    public void LoadSign(string contents) {
        this.Play(contents, string.Empty);
    }

    private void Play(string script, string subtitle) {
        // Built on the first sign, when the hand shapes have arrived.
        if (this.timelines == null) {
            this.timelines = new SimpleJalralorTimelines(this.setup, this.morpher, this.stateController, InternalCaller.OnChangeSubtitle);
        }
        this.timelines.Load(script, subtitle);
        // A new script restarts the clock from zero even if another one is still playing.
        this.time = 0f;
        this.playing = true;
        InternalCaller.OnAnimationStart();
    }

    void Update() {
        // Until the first Play, timelines is null, so this guard keeps Update from reaching it.
        if (!this.playing) return;
        this.time += Time.deltaTime * this.speed;
        this.setup.Prepare();
        this.timelines.Update(this.time);
        this.setup.Complete();
        // The test is strictly greater: with a last time of 2, the frame that reaches exactly 2
        // still plays, and the next one stops and tells the host.
        if (this.time > this.timelines.lastTime) {
            this.playing = false;
            InternalCaller.OnAnimationStop();
        }
    }
}
