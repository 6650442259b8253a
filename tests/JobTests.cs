/*
 * Each test runs one job of the app the way the host drives it. Most tests start a host through
 * Run.Started, send it text messages, advance frames, and then check the calls recorded on
 * host.activity, component fields or bone poses. Several tests touch shared static state
 * (MobileURLs, PlayerLoop, Input, Screen, AssetBundle.placeholder). They either clear the scene
 * with PlayerLoop.Reset or put the old values back in a finally block, so later tests still see
 * the defaults. Jobs that wait on a download are polled with Run.Until or with a capped frame
 * loop, because a WWW completes on a background task.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>One test a job, run as the host runs the app: messages in, frames, what the activity receives.</summary>
public class JobTests
{
	/// <summary>
	/// Drops every call that starts with LogEvent( so the expected lists hold only the other
	/// activity calls, in the order they were made.
	/// </summary>
	static string[] Events(Host host) { return host.activity.calls.Where(c => !c.StartsWith("LogEvent(")).ToArray(); }

	[Fact]
	public void StartSetsTheAvatarLoadsStatesAndHandShapesAndTellsTheHost()
	{
		Host host = Run.Started();
		StateController states = host.jalralor.GetComponent<StateController>();
		// The order matters here: readiness is reported before the hand definitions are sent.
		Assert.Equal(new[] { "onJalraLorReady()", "sendHandDefsToUnity()" }, Events(host));
		Assert.Equal(new[] { "c52", "c01", "c07", "c30" }, host.jalralor.GetComponent<HandShapeList>().handDefs.Select(d => d.name));
		Assert.Equal(new[] { "alegre", "triste" }, states.dictionary.Keys.OrderBy(k => k));
		Assert.True(host.avatar.activeInHierarchy);
		// Assert.Same checks that the state controller holds the avatar's own BonesSetup, not an
		// equal copy.
		Assert.Same(host.avatar.GetComponent<BonesSetup>(), states.setup);
	}

	[Fact]
	public void TextIsTranslatedAndSignedWithItsSubtitleAndUnknownTextIsAnError()
	{
		Host host = Run.Started();
		// Clearing the calls drops what startup recorded, so only the calls caused by the two
		// messages below are compared.
		host.activity.calls.Clear();
		Run.Send(host, "OpenText oi casa");
		Run.Send(host, "OpenText xyz");
		// Known text gives start, its subtitle, an empty subtitle and stop. Unknown text gives
		// only the error with the server's status, and no start.
		Assert.Equal(new[] { "onJalraLorAnimationStart()", "onJalraLorChangeSubtitle(oi casa)", "onJalraLorChangeSubtitle()",
			"onJalraLorAnimationStop()", "OnJalraLorTranslationError(404 Not Found)" }, Events(host));
	}

	[Fact]
	public void OneSignIsFetchedByNameAndAnUnknownSignIsAnError()
	{
		Host host = Run.Started();
		host.activity.calls.Clear();
		Run.Send(host, "OpenSignOnline obrigado");
		Run.Send(host, "OpenSignOnline xyz");
		// The sign's subtitle comes back in capitals (OBRIGADO), while translated text keeps its
		// case. An unknown sign fails with 404 just as unknown text does.
		Assert.Equal(new[] { "onJalraLorAnimationStart()", "onJalraLorChangeSubtitle(OBRIGADO)", "onJalraLorChangeSubtitle()",
			"onJalraLorAnimationStop()", "OnJalraLorTranslationError(404 Not Found)" }, Events(host));
	}

	[Fact]
	public void TheAppAsksTheServersItIsPointedAt()
	{
		// The MobileURLs fields are static and shared by all tests, so their values are saved here
		// and restored in finally, even when an assertion fails.
		string text = MobileURLs.URL_COGROO_POST, sign = MobileURLs.URL_SIGN_POST;
		try
		{
			Host host = Run.Started();
			// Pointing both URLs at a path the server lacks makes both jobs fail, which shows the
			// app asks the addresses it was given.
			Run.Send(host, "SetURL http://mobileapi.signlang.example/gone", "SetSignURL http://mobileapi.signlang.example/gone");
			Run.Send(host, "OpenText oi");
			Run.Send(host, "OpenSignOnline oi");
			Assert.Equal(new[] { "404 Not Found", "404 Not Found" }, host.activity.Calls("OnJalraLorTranslationError"));

			Run.Send(host, "SetURL http://mobileapi.signlang.example/asl/translate", "SetSignURL http://mobileapi.signlang.example/libras/retrieveSign");
			Run.Send(host, "OpenSignOnline oi");
			Run.Send(host, "OpenText casa");
			// SetSignURL stores the given address with "/{0}" appended.
			Assert.Equal("http://mobileapi.signlang.example/libras/retrieveSign/{0}", MobileURLs.URL_SIGN_POST);
			// Each play gives its subtitle and then an empty one: OI for the sign, casa for the
			// text.
			Assert.Equal(new[] { "OI", "", "casa", "" }, host.activity.Calls("onJalraLorChangeSubtitle"));
		}
		finally
		{
			MobileURLs.URL_COGROO_POST = text;
			MobileURLs.URL_SIGN_POST = sign;
		}
	}

	[Fact]
	public void EncryptedSignFilesPlayAloneAndSeveralAsOne()
	{
		Host host = Run.Started();
		string oi = Run.Data("stubs/data/oi.aes"), casa = Run.Data("stubs/data/casa.aes");
		Run.Send(host, "OpenCryptoFile " + oi);
		Run.Send(host, "StartOpenMultipleCryptoFile", "AddCryptoFile " + oi, "AddCryptoFile " + casa, "FinishMultipleCryptoFile");
		// The single file gives OI and a blank. The batch of two plays as one animation, giving
		// OI, CASA and one blank. So stop is reported twice in all.
		Assert.Equal(new[] { "OI", "", "OI", "CASA", "" }, host.activity.Calls("onJalraLorChangeSubtitle"));
		Assert.Equal(2, host.activity.Calls("onJalraLorAnimationStop").Length);
	}

	[Fact]
	public void SpeedShortensThePlayAndTextThatIsNoNumberIsIgnored()
	{
		Host host = Run.Started();
		// Sends directly rather than through Run.Send, waits until playback begins, then counts
		// frames until it ends. The 1000-frame cap keeps a play that never stops from hanging the
		// test.
		Func<int> play = () =>
		{
			host.Send("OpenSignOnline oi");
			Run.Until(host, () => host.activity.playing);
			int frames = 0;
			for (; host.activity.playing && frames < 1000; frames++) host.Frame();
			return frames;
		};
		int normal = play();
		// "fast" is not a number, so it must leave the speed at the 2 set just before.
		Run.Send(host, "SetSpeed 2", "SetSpeed fast");
		Assert.Equal(2f, host.jalralor.GetComponent<JalralorMobile>().speed);
		// Double speed should halve the frame count, with one frame of slack for rounding: 61
		// normal frames give normal / 2 = 30, so 29 to 31 pass.
		Assert.InRange(play(), normal / 2 - 1, normal / 2 + 1);
	}

	/// <summary>
	/// Builds one pose per curl value, with ids counted from 1. In every pose, each of the five
	/// fingers has only its b2r z angle set, to that curl, and all else is zero.
	/// </summary>
	static string Poses(params float[] curls)
	{
		StringBuilder xml = new StringBuilder("<fingerposes>");
		for (int pose = 0; pose < curls.Length; pose++)
		{
			xml.Append("<pose id=\"" + (pose + 1) + "\">");
			for (int finger = 0; finger < 5; finger++)
				xml.Append("<finger id=\"" + finger + "\" use=\"1\" b1p=\"0,0,0\" b1r=\"0,0,0\" b2p=\"0,0,0\" b2r=\"0,0," + curls[pose]
					+ "\" b3p=\"0,0,0\" b3r=\"0,0,0\"/>");
			xml.Append("</pose>");
		}
		return xml.Append("</fingerposes>").ToString();
	}

	[Fact]
	public void HandShapesComeFromTheHostAndAnUnknownOneFallsBackToC52()
	{
		Host host = Run.Started();
		// Before any host data arrives, an unknown name already falls back to c52.
		Assert.Equal("c52", HandShapeList.GetHandshape("nope").name);
		Run.Send(host, "SetFingerPoses " + Poses(0f, -20f, -10f),
			"SetHandShapes <handshapes><handshape name=\"c52\" f0=\"1\" f1=\"1\" f2=\"1\" f3=\"1\" f4=\"1\"/>"
			+ "<handshape name=\"c99\" f0=\"3\" f1=\"3\" f2=\"2\" f3=\"3\" f4=\"3\"/></handshapes>");
		// Poses(0, -20, -10) gives pose 1 flat, pose 2 at -20 and pose 3 at -10. c99 sets f1 to
		// pose 3 and f2 to pose 2, so the index gets -10 and the middle gets -20. The b2r value
		// written by Poses is what the def reports as bone1.
		Assert.Equal(new Vector3(0f, 0f, -10f), HandShapeList.GetHandshape("c99").index.bone1.rotation);
		Assert.Equal(new Vector3(0f, 0f, -20f), HandShapeList.GetHandshape("c99").middle.bone1.rotation);
	}

	[Fact]
	public void TheEditorDownloadFillsTheHandShapeList()
	{
		Host host = Run.Started();
		GameObject editor = new GameObject("editor");
		HandShapeList list = editor.AddComponent<HandShapeList>();
		// The list starts empty, so the four names checked below can only come from the download.
		list.handDefs = new HandShapeDef[0];
		HandShapeListDownloader downloader = editor.AddComponent<HandShapeListDownloader>();
		downloader.Download();
		// CheckProgress is called on every poll, and the loop ends once it reports a progress of
		// exactly 1.
		Run.Until(host, () => { downloader.CheckProgress(); return downloader.progress == 1f; });
		Assert.Equal(new[] { "c52", "c01", "c07", "c30" }, list.handDefs.Select(d => d.name));
		Assert.False(string.IsNullOrEmpty(list.lastUpdate));
	}

	[Fact]
	public void StatesLoadAndBlendOntoTheFaceWhileASignPlays()
	{
		Host host = Run.Started();
		Morpher morpher = host.avatar.GetComponent<Morpher>();
		Run.PlayFor(host, "OpenSignOnline obrigado", 0.7f);
		// The sign's face raises the brows; its state "Alegre" at full intensity blends its smile over it.
		Assert.Equal(1f, morpher.GetMorphUnit("smile").Weight);
		Assert.Equal(0f, morpher.GetMorphUnit("brows_up").Weight);
		Run.Idle(host);

		Run.Send(host, "SetStates [{\"name\":\"Surpreso\",\"duration\":1,\"children\":[]}]");
		// The states sent replace those loaded at startup rather than adding to them, and the key
		// is stored in lower case.
		Assert.Equal(new[] { "surpreso" }, host.jalralor.GetComponent<StateController>().dictionary.Keys);

		// A face with a missing morph target loads none of its targets.
		GameObject broken = PlaceholderAvatar.Build();
		broken.GetComponent<Morpher>().MorphTargets[2].Target = null;
		broken.SetActive(true);
		// SetActive wakes the new avatar's scripts. After three frames its morph progress must
		// still be 0.
		Run.Frames(host, 3);
		Assert.Equal(0f, broken.GetComponent<Morpher>().GetProgress());
	}

	[Fact]
	public void TheAvatarsPartsFollowTheSigns()
	{
		// Starts from a bare Host and waits for readiness itself, after the lower body, its
		// Animator and its watched bones are in place.
		Host host = new Host();
		GameObject lowerBody = new GameObject("Lower Body");
		Animator animator = lowerBody.AddComponent<Animator>();
		Transform pelvis = new GameObject("Pelvis").transform;
		pelvis.parent = lowerBody.transform;
		pelvis.localPosition = new Vector3(0f, 0.9f, 0.05f);
		pelvis.localRotation = Quaternion.Euler(0f, 20f, 0f);
		LowerBodyBehaviour copy = lowerBody.AddComponent<LowerBodyBehaviour>();
		copy.pelvisBone = pelvis;
		// A watched bone that the avatar lacks is skipped.
		Transform tail = new GameObject("Tail").transform;
		tail.parent = pelvis;
		copy.watchedBones = new[] { tail, pelvis };
		Run.Until(host, () => host.activity.ready && !host.Busy);

		// 0.7 s in: the first sign's arm, face and hand shape.
		Run.PlayFor(host, "OpenText oi casa", 0.7f);
		Run.Near(new Vector3(0.25f, 1.45f, 0.25f), Run.Bone(host, "R Target").position);
		Run.Near(Run.Bone(host, "R Target").position, Run.Bone(host, "R Hand").position);
		// The expected 354° is a turn of -6° written in the 0–360 range that the euler getters
		// return.
		Run.Near(354f, host.avatar.GetComponent<EyeController>().rightEye.localEulerAngles.x);
		// The jaw is expected at (0, -0.03, 0.04) shifted by 0.3 times 0.00095048 in y and 0.3
		// times -0.005390431 in z, within 1e-6.
		Run.Near(new Vector3(0f, -0.03f + 0.3f * 0.00095048f, 0.04f - 0.3f * 0.005390431f), Run.Bone(host, "Jaw").localPosition, 1e-6f);
		Run.Near(-0.042f, Run.Bone(host, "Face").GetComponent<MeshFilter>().mesh.vertices[2].y, 1e-6f);
		Run.Near(0f, Run.Bone(host, "R Finger12").localEulerAngles.z);

		// 2.5 s in: the second sign's fist, torso turn shared with the spine, breathing, orientation and the lower body.
		Run.Frames(host, 54);
		// 290° is -70° in the 0–360 range, the curl of the second sign's fist.
		Run.Near(290f, Run.Bone(host, "R Finger12").localEulerAngles.z);
		Run.Near(15f, Run.Bone(host, "Torso").eulerAngles.y);
		// A rest height of 0.15 plus up to 0.002, ping-ponged over 1.4 s. It is computed from the
		// current Time.time, so breathing is checked at the exact moment.
		Run.Near(0.15f + 0.002f * Mathf.PingPong(Time.time, 1.4f) / 1.4f, Run.Bone(host, "Torso").localPosition.y, 1e-6f);
		// 7.5° is half of the torso's 15° turn, the share the spine takes.
		Run.Near(7.5f, Run.Bone(host, "BipTguy5 Spine").localEulerAngles.y);
		OrientationManager orientation = host.avatar.GetComponent<OrientationManager>();
		Assert.Equal(new[] { 0.5f, -0.3f }, new[] { orientation.column, orientation.neck });
		Assert.Equal(0.5f, animator.GetFloat("Orientation"));
		// The pelvis keeps the pose set on it above, (0, 0.9, 0.05) and 20° about y.
		Run.Near(new Vector3(0f, 0.9f, 0.05f), Run.Bone(host, "Pelvis").localPosition);
		Run.Near(20f, Run.Bone(host, "Pelvis").localEulerAngles.y);
		// Checked by reference: the right target now hangs under the same parent as the right
		// hand's controller.
		Assert.Same(host.avatar.GetComponent<BonesSetup>().maoDireita.controller.parent, Run.Bone(host, "R Target").parent);
		Run.Idle(host);
	}

	[Fact]
	public void BreathingAndHairMoveOnTheirOwn()
	{
		Host host = Run.Started();
		Transform torso = Run.Bone(host, "Torso");
		BreathControl breath = host.avatar.AddComponent<BreathControl>();
		breath.breathOffset = new Vector3(0f, 0.01f, 0f);
		breath.breathRotation = new Vector3(0f, 4f, 0f);
		Transform hair = new GameObject("Hair").transform;
		hair.parent = Run.Bone(host, "Head");
		hair.localPosition = new Vector3(0f, 0.1f, -0.05f);
		Transform tip = new GameObject("Hair Tip").transform;
		tip.parent = hair;
		tip.localPosition = new Vector3(0f, 0f, 0.1f);
		hair.gameObject.AddComponent<HairHelper>();
		tip.gameObject.AddComponent<HairHelper>();
		host.Frame();

		// ReStart(2) breathes for 2 s. The wave below fades in over fadeTime from start and out
		// over fadeTime before start + 2, between the sine's 0..1 swings.
		breath.ReStart(2f);
		float start = Time.time;
		Run.Frames(host, 30);
		float wave = Mathf.Clamp01((Time.time - start) / breath.fadeTime) * (Mathf.Sin(Time.time * breath.breathSpeed) + 1f) / 2f
			* Mathf.Clamp01((start + 2f - Time.time) / breath.fadeTime);
		Run.Near(0.15f + 0.01f * wave, torso.localPosition.y, 1e-5f);
		Run.Frames(host, 40);
		// After 40 more frames the 2 s have run out: breathing is off and the torso is back at (0,
		// 0.15, 0) with no turn.
		Assert.False(breath.active);
		Run.Near(new Vector3(0f, 0.15f, 0f), torso.localPosition, 1e-6f);
		Run.Near(Vector3.zero, torso.eulerAngles);

		// After one frame both the hair and its tip hang along world down.
		Assert.True(Vector3.Dot(hair.forward, Vector3.down) > 0.99f);
		Assert.True(Vector3.Dot(tip.forward, Vector3.down) > 0.99f);
		// Moved aside, the hair's helper follows halfway at once.
		hair.position += new Vector3(0.5f, 0f, 0f);
		host.Frame();
		// The helper lags half of the 0.5 shift, 0.25, behind, so forward leans to (-0.25, -1, 0)
		// normalized.
		Run.Near(new Vector3(-0.25f, -1f, 0f).normalized, hair.forward);
	}

	[Fact]
	public void TheAppVersionGoesToAnalytics()
	{
		Host host = Run.Started();
		Run.Send(host, "SetBundleVersion 3.2.1");
		Assert.Equal("3.2.1", host.jalralor.GetComponent<GoogleAnalyticsV3>().bundleVersion);
	}

	[Fact]
	public void AnAvatarComesFromTheForcedPrefabTheDownloadOrItsFallback()
	{
		// This test works on a reset PlayerLoop with no host, driving frames itself.
		PlayerLoop.Reset();
		GameObject forced = PlaceholderAvatar.Build(), downloaded = PlaceholderAvatar.Build();
		AvatarManager first = new GameObject("first").AddComponent<AvatarManager>();
		first.waitForCommand = true;
		first.forcedPrefab = forced;
		first.DownloadAvatar("http://editor.signlang.example/avatars/none");
		// With forcedPrefab set, the forced avatar is live as soon as DownloadAvatar returns,
		// without waiting for the URL.
		Assert.True(forced.activeInHierarchy);

		// Each downloaded bundle's main asset is this object, so its activation shows that a
		// download finished.
		AssetBundle.placeholder = downloaded;
		AvatarManager manager = new GameObject("manager").AddComponent<AvatarManager>();
		manager.waitForCommand = true;
		PlayerLoop.Frame(0.1f);
		string fallback = "http://editor.signlang.example/editor/supportfiles/etc/handshapes.xml";
		manager.DownloadAvatar("http://editor.signlang.example/avatars/none", fallback);
		// Polls up to 5000 frames, sleeping 1 ms each, so the HTTP task on another thread can
		// complete.
		for (int i = 0; i < 5000 && !downloaded.activeInHierarchy; i++)
		{
			PlayerLoop.Frame(0.1f);
			Thread.Sleep(1);
		}
		Assert.True(downloaded.activeInHierarchy);
		// The name shows the avatar came from the fallback URL, not from the first one.
		Assert.Equal("/handshapes.xml (fallback)", AvatarManager.loadedAvatarName);
		// The fallback's download succeeded with version 10, so Caching remembers that URL under
		// that version.
		Assert.True(Caching.IsVersionCached(fallback, 10));
		Assert.Equal(1f, AvatarManager.Progress);
	}

	[Fact]
	public void VideoSubtitlesLoadEachPhraseAtItsTimeAndReportWhenDone()
	{
		Host host = Run.Started();
		SimpleJalralorTimelines timelines = new SimpleJalralorTimelines(host.avatar.GetComponent<BonesSetup>(),
			host.avatar.GetComponent<Morpher>(), host.jalralor.GetComponent<StateController>(), s => { });
		int done = 0;
		JalralorMobile mobile = host.jalralor.GetComponent<JalralorMobile>();
		// Two chunks, the second one empty; done is reported once, when the last offset is reached.
		Run.InBrazil(() =>
		{
			VideoSubtitleManager.Prepare(() => done++, "YOUR_AES_PASSPHRASE");
			VideoSubtitleManager.SetLastOffset(2);
			mobile.StartCoroutine(VideoSubtitleManager.Process(Run.Data("tests/data/subtitles.json"), timelines, 0, 1));
			mobile.StartCoroutine(VideoSubtitleManager.Process("[]", timelines, 1, 1));
			Run.Idle(host);
		});
		Assert.Equal(1, done);

		// The keyframes end at 5 s. At 2 s the last subtitle is bom dia, and at 4.5 s it is oi.
		Run.Near(5f, timelines.lastTime);
		Assert.Equal("bom dia", ((SimpleSubtitleKeyframe)timelines.subtitle.GetLastKeyFrame(2f)).subtitle);
		Assert.Equal("oi", ((SimpleSubtitleKeyframe)timelines.subtitle.GetLastKeyFrame(4.5f)).subtitle);
		Run.Near(new Vector3(0.25f, 1.45f, 0.25f), ((SimpleTransformKeyframe)timelines.rightHand.hand.GetLastKeyFrame(2f)).position);
		VideoSubtitleManager.SetLastOffset(2);
		// Calling SetLastOffset(2) again, with that offset already reached, reports done a second
		// time, so the count goes to 2.
		Assert.Equal(2, done);
	}

	[Fact]
	public void ErrorReportsArePostedOnceAndAgainAtTheFiveHundredth()
	{
		Host host = Run.Started();
		// The Guid makes the message new to ErrorReporter, so the 500 calls below count from the
		// first.
		string message = "bad sign " + Guid.NewGuid();
		ErrorReporter.AddExtraField("device", "placeholder");
		for (int i = 0; i < 500; i++) ErrorReporter.Create("Loader", "Load", message, "http://mobileapi.signlang.example");
		ErrorReporter[] reports = UnityEngine.Object.FindObjectsOfType<ErrorReporter>();
		// 500 identical errors give only two reports: one for the first and one for the 500th.
		Assert.Equal(2, reports.Length);
		// Waits until both reports have an answer from the server before reading their responses.
		Run.Until(host, () => reports.All(r => r.response != null));
		Assert.All(reports, r => Assert.Equal("OK", r.response));
		Assert.Contains("method: Load" + Environment.NewLine, reports[0].msg);
		// The 500th report marks its method with (500+) and still carries the extra field added
		// before the loop.
		Assert.Contains("method: (500+) Load", reports[1].msg);
		Assert.Contains("device: placeholder", reports[1].msg);
	}

	[Fact]
	public void TheHostIsToldWhatTheAppDoes()
	{
		Host host = Run.Started();
		host.activity.calls.Clear();
		// These calls go straight to the static InternalCaller rather than through messages. The
		// list below is compared with no filtering, so LogEvent entries count too.
		InternalCaller.OnApplicationResumed();
		InternalCaller.ReportFrameLoction("10,20");
		InternalCaller.RateApp();
		InternalCaller.ShareOnFacebook();
		InternalCaller.NotifyDynamicAdViewed();
		InternalCaller.NotifyDynamicAdNotReadyYet();
		// The check is recorded as checkVRIntent() and gives false here.
		Assert.False(InternalCaller.CheckVRIntent());
		Assert.Equal(new[] { "LogEvent(JalraLor Debug, App Resumed)", "onJalraLorResumed()", "UpdateVideoFrameLocation(10,20)",
			"ReviewApplication()", "ShareOnFacebook()", "NotifyDynamicAdViewed()", "NotifyDynamicAdNotReadyYet()", "checkVRIntent()" },
			host.activity.calls);
	}

	[Fact]
	public void SettingsAreKeptAndAnUnsetOneGivesItsDefault()
	{
		StoragePlugin.SetSpeed(3);
		StoragePlugin.SetSubtitle(0);
		// Values that were set come back whatever default is passed. Background is not set in this
		// test and is expected to give its default, 7.
		Assert.Equal(new[] { 3, 0, 7 }, new[] { StoragePlugin.GetSpeed(1), StoragePlugin.GetSubtitle(1), StoragePlugin.GetBackground(7) });
	}

	static Touch Finger(float x, float y, TouchPhase phase)
	{
		// Every finger reports a move of 2 px to the right since the last frame.
		return new Touch() { position = new Vector2(x, y), deltaPosition = new Vector2(2f, 0f), phase = phase };
	}

	[Fact]
	public void TouchesBecomeAGestureOrACursor()
	{
		PlayerLoop.Reset();
		new GameObject("cursor").AddComponent<CursorManager>();
		try
		{
			PlayerLoop.Frame(0.1f);
			Input.touches = new[] { Finger(100f, 100f, TouchPhase.Moved), Finger(300f, 100f, TouchPhase.Moved) };
			PlayerLoop.Frame(0.1f);
			Input.touches = new[] { Finger(50f, 120f, TouchPhase.Moved), Finger(350f, 120f, TouchPhase.Stationary) };
			PlayerLoop.Frame(0.1f);
			// The fingers start 200 px apart and end 300 px apart, so the zoom is 300 / 200 = 1.5.
			// Their midpoint rises from y 100 to 120, giving a drag of (0, 20).
			Assert.Equal(new object[] { 1.5f, new Vector2(0f, 20f), CursorGestureState.Still, false },
				new object[] { CursorManager.ZoomOffset, CursorManager.DragOffset, CursorManager.CurrentGesture, CursorManager.HaveCursor });

			Screen.dpi = 144f;
			Input.touches = new[] { Finger(10f, 100f, TouchPhase.Began) };
			PlayerLoop.Frame(0.1f);
			// One finger at (10, 100) begins a cursor. y is flipped against the 1920 screen height
			// to 1820. The 2 px move becomes an offset of 4 at 144 dpi, and the zoom goes back to
			// 1.
			Assert.Equal(new object[] { true, true, new Vector3(10f, 1820f, 0f), new Vector2(4f, 0f), 1f, CursorGestureState.None },
				new object[] { CursorManager.HaveCursor, CursorManager.MouseDown, CursorManager.MousePositionFixed, CursorManager.CursorOffset,
					CursorManager.ZoomOffset, CursorManager.CurrentGesture });
		}
		finally
		{
			// Input.touches and Screen.dpi are static, so they are reset here for the other tests.
			Input.touches = new Touch[0];
			Screen.dpi = 0f;
		}
	}

	[Fact]
	public void TheWebCameraTakesThePlaceOfTheMainCamera()
	{
		PlayerLoop.Reset();
		new GameObject("Main Camera").AddComponent<Camera>();
		new GameObject("web").AddComponent<WebPlayerCustomCamera>();
		Assert.NotNull(Camera.main);
		PlayerLoop.Frame(0.1f);
		// After the web camera's first frame, Camera.main finds no Camera on any active object.
		Assert.Null(Camera.main);
	}

	[Fact]
	public void FingerBonesAreFilledFromTheFirstOrMadeEmpty()
	{
		Transform bone1 = new GameObject("1").transform, bone2 = new GameObject("2").transform, bone3 = new GameObject("3").transform;
		bone2.parent = bone1;
		bone3.parent = bone2;
		DedoComum finger = new DedoComum() { Osso1 = bone1 };
		finger.FillFields();
		finger.CreateEmptyTransforms();
		// FillFields follows the first bone's children to bones 2 and 3, and GetBone(-1) gives the
		// last bone.
		Assert.Equal(new[] { bone1, bone2, bone3, bone3 }, new[] { finger.GetBone(0), finger.GetBone(1), finger.GetBone(2), finger.GetBone(-1) });

		DedoComum empty = new DedoComum() { Osso1 = bone1 };
		empty.CreateEmptyTransforms();
		Assert.True(empty.Filled);
		Assert.Equal(new[] { empty.Osso1, empty.Osso2 }, new[] { empty.Osso2.parent, empty.Osso3.parent });
		// Without FillFields, CreateEmptyTransforms builds a new chain that replaces Osso1, and
		// each new bone is parented to the one before it.
		Assert.NotSame(bone1, empty.Osso1);
	}
}
