/*
 * Tests for the keyframe curves, the timeline's hold and gap timing, the morph fades, the XML and
 * JSON sign loaders, the arm IK and the torso propagation. Each case builds its objects directly
 * or gets a started host from Run.Started, then drives them by calling Interpolate or Update,
 * loading a sign, or running PlayerLoop frames. It then checks positions, weights or keyframe
 * times with tolerant comparisons. The worked values in the data rows and arrays are traced
 * through the timing and curve rules they pin.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The keyframe curves and the timeline's hold and gap rules.</summary>
public class TimelineRuleTests
{
	/// <summary>
	/// Builds a position-only keyframe at x on the x axis over start..end with a linear tween, so
	/// the moved x reads directly as the curve's fraction.
	/// </summary>
	static SimpleTransformKeyframe At(float x, float start, float end)
	{
		return new SimpleTransformKeyframe() { mode = SimpleTransformKeyframe.TransformMode.position, position = new Vector3(x, 0f, 0f),
			startTime = start, endTime = end, tween = Interpolation.Linear };
	}

	/// <summary>
	/// The transform moves from x=0 toward x=1, so each expected value is that curve's output at
	/// fraction 0.25; for example, Linear gives 0.25.
	/// </summary>
	[Theory]
	[InlineData(Interpolation.Linear, 0.25f)]
	[InlineData(Interpolation.EaseIn, 0.071875f)]
	[InlineData(Interpolation.EaseOut, 0.409375f)]
	[InlineData(Interpolation.EaseInOut, 0.15625f)]
	public void EachInterpolationShapesTheMoveToTheNextKeyframe(Interpolation tween, float expected)
	{
		Transform t = new GameObject("t").transform;
		SimpleTransformKeyframe from = At(0f, 0f, 0f);
		from.tween = tween;
		from.Interpolate(t, At(1f, 1f, 1f), 0.25f);
		Run.Near(expected, t.localPosition.x, 1e-5f);
	}

	/// <summary>
	/// With control point (0,1,0) at 0.5 the quadratic Bezier gives 0.25·(0,0,0) + 0.5·(0,1,0) +
	/// 0.25·(1,0,0) = (0.25,0.5,0).
	/// </summary>
	[Fact]
	public void AControlPointBendsThePathAndACopyDropsIt()
	{
		Transform t = new GameObject("t").transform;
		SimpleTransformKeyframe from = At(0f, 0f, 0f);
		from.controlPoint = new Vector3(0f, 1f, 0f);
		from.Interpolate(t, At(1f, 1f, 1f), 0.5f);
		Run.Near(new Vector3(0.25f, 0.5f, 0f), t.localPosition);
		// The copy lands on the straight midpoint (0.5,0,0), so it carries no control point.
		from.Copy(0f, 1f).Interpolate(t, At(1f, 1f, 1f), 0.5f);
		Run.Near(new Vector3(0.5f, 0f, 0f), t.localPosition);
	}

	[Fact]
	public void ATimelineHoldsInsideKeyframesAndMovesAcrossGaps()
	{
		Transform t = new GameObject("t").transform;
		// Keyframes are added out of order, so Sort must run before Update. Times then trace as
		// follows: 0.5 holds x=1 inside [0,1]. 1.5 is halfway across the gap from 1 to 2, giving
		// 2. At 4 the gap runs 3..7 from x=3 to x=7, so (4-3)/4 = 0.25 gives 4. At 7.5 it holds 7
		// inside [7,8], and at 13 it holds past the end.
		SimpleTimeline timeline = new SimpleTimeline(t, At(0f, 0f, 0f));
		timeline.Add(At(1f, 0f, 1f));
		timeline.Add(At(7f, 7f, 8f));
		timeline.Add(At(3f, 2f, 3f));
		timeline.Sort();

		float[] times = { 0.5f, 1.5f, 4f, 7.5f, 13f };
		float[] expected = { 1f, 2f, 4f, 7f, 7f };
		for (int i = 0; i < times.Length; i++)
		{
			timeline.Update(times[i]);
			Run.Near(expected[i], t.localPosition.x);
		}
		// LastTime is the end of the latest keyframe, not the start.
		Assert.Equal(8f, timeline.LastTime);
	}

	[Fact]
	public void MorphsOnOneSideOnlyFadeToAndFromZero()
	{
		Host host = Run.Started();
		HeadSetDef head = new HeadSetDef() { morpher = host.avatar.GetComponent<Morpher>(), eye = host.avatar.GetComponent<EyeController>(),
			jaw = host.avatar.GetComponent<JawManager>() };
		SimpleMorphKeyframe from = new SimpleMorphKeyframe() { morphs = new Dictionary<string, float>() { { "smile", 1f } }, mouth = 0f };
		SimpleMorphKeyframe to = new SimpleMorphKeyframe() { morphs = new Dictionary<string, float>() { { "frown", 1f } }, mouth = 1f };
		// Smile exists only in from and frown only in to, so at 0.25 smile fades 1→0.75 and frown
		// 0→0.25. The jaw follows mouth 0→1.
		from.Interpolate(head, to, 0.25f);
		Assert.Equal(0.75f, head.morpher.GetMorphUnit("smile").Weight);
		Assert.Equal(0.25f, head.morpher.GetMorphUnit("frown").Weight);
		Assert.Equal(0.25f, head.jaw.interpolation);

		// A copy of a blending keyframe still mixes into the face rather than resetting it.
		SimpleMorphKeyframe blend = new SimpleMorphKeyframe() { morphs = new Dictionary<string, float>() { { "smile", 1f } }, isBlend = true };
		blend.Copy(0f, 1f).Interpolate(head, null, 0f);
		// A null next keyframe at fraction 0 applies only the copy's smile, so frown keeps the
		// 0.25 left by the earlier call.
		Assert.Equal(0.25f, head.morpher.GetMorphUnit("frown").Weight);
	}
}

/// <summary>The XML sign loader: segment kinds, neutral poses, fingerspelling offsets and the subtitle split.</summary>
public class SignLoaderTests
{
	/// <summary>
	/// Wires the loader to the avatar's bones and morpher and to the StateController; the string
	/// callback is ignored.
	/// </summary>
	static SimpleJalralorTimelines Timelines(Host host)
	{
		return new SimpleJalralorTimelines(host.avatar.GetComponent<BonesSetup>(), host.avatar.GetComponent<Morpher>(),
			host.jalralor.GetComponent<StateController>(), s => { });
	}

	/// <summary>
	/// One sign with an optional Word and a single A segment on the right arm, with duration and
	/// hand x chosen by the caller.
	/// </summary>
	static string RightArm(string word, float duration, float x)
	{
		return "<Sign version=\"SMiLE 1.0\">" + (word == null ? "" : "<Word>" + word + "</Word>")
			+ "<SignSegments target=\"rightArm\"><A startTime=\"0\" duration=\"" + duration + "\" elbowPosition=\"0.4,1.1,0\" handPosition=\""
			+ x + ",1.4,0.3\" handRotation=\"0,0,0,1\"/></SignSegments></Sign>";
	}

	[Fact]
	public void EachSegmentKindLandsOnItsTimelineBetweenNeutralPoses()
	{
		Host host = Run.Started();
		SimpleJalralorTimelines timelines = Timelines(host);
		// Under pt-BR the attribute numbers, written with '.', must still parse as written.
		Run.InBrazil(() => timelines.Load("<?xml version=\"1.0\"?>"
			+ "<Sign version=\"SMiLE 1.0\" state=\"Alegre;Triste\" state_intensity=\"1.0\">"
			+ "<SignSegments target=\"rightArm\"><A startTime=\"0\" duration=\"1\" elbowPosition=\"1,2,3\" handPosition=\"4,5,6\" "
			+ "handRotation=\"0,0,0,1\" controlPointPosition=\"7,8,9\"/></SignSegments>"
			+ "<SignSegments target=\"right\"><HS startTime=\"0\" duration=\"1\" handShape=\"c01\"/></SignSegments>"
			+ "<SignSegments target=\"neck\"><R startTime=\"0.5\" duration=\"0.5\" rotation=\"0,0.7071068,0,0.7071068\"/></SignSegments>"
			+ "<SignSegments target=\"orientation\"><V startTime=\"0\" duration=\"1\" vector=\"0.5,0.25,0\"/></SignSegments>"
			+ "<SignSegments target=\"face\"><M startTime=\"0\" duration=\"1\" eye=\"0.1,0.2\" mouth=\"0.5\"><Morph key=\"smile\" value=\"1\"/></M></SignSegments>"
			+ "</Sign><Sign version=\"SMiLE 2.0\"><SignSegments target=\"left\">"
			+ "<H startTime=\"0\" duration=\"1\" elbowPosition=\"0,0,0\" handPosition=\"0,0,0\" handRotation=\"0,0,0,1\" handShape=\"c07\"/>"
			+ "<N startTime=\"1.5\" duration=\"0.5\"/></SignSegments></Sign>", string.Empty));

		// The first sign starts at 0.5, so the hand segment at 0 for 1 s spans 0.5..1.5. The neck
		// segment spans 1.0..1.5 and is read at 1.2.
		SimpleTransformKeyframe hand = (SimpleTransformKeyframe)timelines.rightHand.hand.GetLastKeyFrame(1f);
		Assert.Equal(new[] { 0.5f, 1.5f }, new[] { hand.startTime, hand.endTime });
		Run.Near(new Vector3(4f, 5f, 6f), hand.position);
		Run.Near(new Vector3(7f, 8f, 9f), hand.controlPoint);
		Run.Near(new Vector3(1f, 2f, 3f), ((SimpleTransformKeyframe)timelines.rightHand.elbow.GetLastKeyFrame(1f)).position);
		Assert.Equal("c01", ((SimpleHandshapeKeyframe)timelines.rightHand.handshape.GetLastKeyFrame(1f)).handshape.name);
		// The quaternion (0,0.7071068,0,0.7071068) is a 90° turn about y, and it is stored as
		// Euler angles.
		Run.Near(90f, ((SimpleTransformKeyframe)timelines.neck.GetLastKeyFrame(1.2f)).rotation.y);
		// The orientation vector (0.5,0.25,0) is expected as a torso of (0,0.5,0).
		Run.Near(new Vector3(0f, 0.5f, 0f), ((SimpleOrientationKeyframe)timelines.orientation.GetLastKeyFrame(1f)).torso);
		SimpleMorphKeyframe face = (SimpleMorphKeyframe)timelines.morph.GetLastKeyFrame(1f);
		Assert.Equal(new[] { 0.1f, 0.2f, 0.5f, 1f }, new[] { face.eye.x, face.eye.y, face.mouth, face.morphs["smile"] });
		SimpleStateKeyframe state = (SimpleStateKeyframe)timelines.state.GetLastKeyFrame(1f);
		// The state names come out lower-cased, each at 0.8 for an intensity of 1.0.
		Assert.Equal(new Dictionary<string, float>() { { "alegre", 0.8f }, { "triste", 0.8f } }, state.states);

		// The second sign starts half a second after the first; its N returns arm and hand shape to neutral.
		Assert.Equal("c07", ((SimpleHandshapeKeyframe)timelines.leftHand.handshape.GetLastKeyFrame(2.5f)).handshape.name);
		// The first sign ends at 1.5, and a half-second gap puts the second at 2. Its N at 1.5
		// then spans 3.5..4.0, so 3.7 reads the neutral pose.
		Assert.Equal(2f, timelines.leftHand.hand.GetLastKeyFrame(2.5f).startTime);
		Assert.True(timelines.leftHand.hand.GetLastKeyFrame(3.7f).isNeutral);
		Assert.Equal("c52", ((SimpleHandshapeKeyframe)timelines.leftHand.handshape.GetLastKeyFrame(3.7f)).handshape.name);
		Assert.Equal(0f, timelines.torso.GetLastKeyFrame(0.1f).startTime);
		// The second sign ends at 4.0, and the closing torso keyframe sits half a second later at
		// 4.5, which is also lastTime.
		Assert.Equal(4.5f, timelines.torso.GetLastKeyFrame(5f).startTime);
		Assert.Equal(4.5f, timelines.lastTime);
	}

	[Fact]
	public void SpelledLettersFollowCloserAndARepeatedLetterIsMovedApart()
	{
		Host host = Run.Started();
		SimpleJalralorTimelines timelines = Timelines(host);
		// The first sign has no Word and the other three spell the same hyphenated word. The 0.2 s
		// signs then start at 0.5 and at 0.7+0.5 = 1.2, and after that each follows the previous
		// end by only 0.2 s.
		timelines.Load("<?xml version=\"1.0\"?>" + RightArm(null, 0.2f, 0.2f) + RightArm("C-A-A", 0.2f, 0.2f)
			+ RightArm("C-A-A", 0.2f, 0.2f) + RightArm("C-A-A", 0.2f, 0.2f), string.Empty);

		// Signs start at 0.5, 1.2, then 0.3 s sooner than the usual half-second gap each.
		float[] starts = { 0.5f, 1.2f, 1.6f, 2.0f };
		foreach (float start in starts) Run.Near(start, timelines.rightHand.hand.GetLastKeyFrame(start + 0.1f).startTime);
		SimpleTransformKeyframe before = (SimpleTransformKeyframe)timelines.rightHand.hand.GetLastKeyFrame(1.7f);
		// The third sign repeats the second, so its hand moves by 0.02 in x and its control point
		// sits 0.042 lower in y. The second sign keeps x=0.2.
		Run.Near(new Vector3(0.22f, 1.4f, 0.3f), before.position);
		Run.Near(new Vector3(0.22f, 1.358f, 0.3f), before.controlPoint);
		Run.Near(new Vector3(0.2f, 1.4f, 0.3f), ((SimpleTransformKeyframe)timelines.rightHand.hand.GetLastKeyFrame(1.3f)).position);
	}

	[Fact]
	public void TheSubtitleIsSplitIntoChunksTimedByTheirLength()
	{
		Host host = Run.Started();
		SimpleJalralorTimelines timelines = Timelines(host);
		// The sign runs 0.5..1.5 and the closing half-second gives lastTime 2.
		timelines.Load("<?xml version=\"1.0\"?>" + RightArm(null, 1f, 0.2f), "bom dia para todos");
		Assert.Equal(2f, timelines.lastTime);
		// The JSON loader appends the same sign and text after it, at offset 2.
		SimpleTimelineLoader.Load("[{\"version\":\"SMiLE 1.0\",\"children\":[{\"name\":\"SignSegments\",\"target\":\"rightArm\",\"children\":"
			+ "[{\"name\":\"A\",\"startTime\":0,\"duration\":1,\"elbowPosition\":\"0.4,1.1,0\",\"handPosition\":\"0.2,1.4,0.3\",\"handRotation\":\"0,0,0\"}]}]}]",
			timelines, "bom dia para todos", 2f);

		// The JSON copy at offset 2 ends the same way, two seconds later.
		Assert.Equal(4f, timelines.lastTime);
		string[] expected = { "", "bom dia para", "todos", "" };
		float[] starts = { 0f, 0.25f, 1.25f, 1.75f };
		// i/4 picks the XML or JSON copy and adds 0 or 2 seconds, while i%4 picks the chunk. For
		// example, i=5 checks "bom dia para" starting at 2.25.
		for (int i = 0; i < 2 * starts.Length; i++)
		{
			float start = starts[i % starts.Length] + 2f * (i / starts.Length);
			// Querying 0.01 s after the start selects the keyframe that begins there.
			SimpleSubtitleKeyframe key = (SimpleSubtitleKeyframe)timelines.subtitle.GetLastKeyFrame(start + 0.01f);
			Assert.Equal(expected[i % starts.Length], key.subtitle);
			Run.Near(start, key.startTime);
		}
	}
}

/// <summary>The arm IK and the torso propagation, each on a bare chain of bones.</summary>
public class BodyRuleTests
{
	/// <summary>
	/// Creates a bone under parent at a local offset; a null parent makes it a root.
	/// </summary>
	static Transform Chain(string name, Transform parent, Vector3 local)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = local;
		return t;
	}

	/// <summary>
	/// Upper arm at the origin, with forearm and hand one unit each along x times direction, so -1
	/// mirrors the arm. The first frame lets the IK run.
	/// </summary>
	static newIkLimbCs Arm(float direction, newIkLimbCs.Mode mode, Vector3 target, Vector3 elbowTarget)
	{
		// Scene state lives in statics, so each arm starts from a reset loop.
		PlayerLoop.Reset();
		Transform upperArm = Chain("upper", null, Vector3.zero);
		Transform forearm = Chain("fore", upperArm, new Vector3(direction, 0f, 0f));
		newIkLimbCs ik = new GameObject("ik").AddComponent<newIkLimbCs>();
		ik.upperArm = upperArm;
		ik.forearm = forearm;
		ik.hand = Chain("hand", forearm, new Vector3(direction, 0f, 0f));
		ik.target = Chain("target", null, target);
		// The hand is expected to take this 30° yaw.
		ik.target.rotation = Quaternion.Euler(0f, 30f, 0f);
		ik.elbowTarget = Chain("elbow", null, elbowTarget);
		ik.mode = mode;
		PlayerLoop.Frame(0.1f);
		return ik;
	}

	[Fact]
	public void TheHandReachesATargetInReachWithTheElbowBentTowardItsTarget()
	{
		// The target at distance √2 is within the reach of 2. The elbow lies on a circle around
		// (0.5,0.5,0) of radius about 0.707, and the elbow target picks the point near
		// (0.5,0.5,-0.707).
		newIkLimbCs ik = Arm(1f, newIkLimbCs.Mode.forward, new Vector3(1f, 1f, 0f), new Vector3(1f, 0f, -1f));
		Run.Near(new Vector3(1f, 1f, 0f), ik.hand.position);
		Run.Near(1f, ik.forearm.position.magnitude);
		Assert.True(ik.forearm.position.z < -0.5f);
		Run.Near(30f, ik.hand.eulerAngles.y);
	}

	[Fact]
	public void AFarTargetStretchesTheMirroredArmTowardIt()
	{
		// The target at distance 5 is beyond the reach of 2, so the arm lies straight along -y.
		newIkLimbCs ik = Arm(-1f, newIkLimbCs.Mode.backward, new Vector3(0f, -5f, 0f), new Vector3(0f, 0f, -1f));
		Run.Near(new Vector3(0f, -1f, 0f), ik.forearm.position);
		Run.Near(new Vector3(0f, -2f, 0f), ik.hand.position);
	}

	[Theory]
	[InlineData(false, 20f)]
	[InlineData(true, -20f)]
	public void TheTorsoTurnIsSharedWithItsParentKeepingItsWorldRotation(bool invert, float parentTurn)
	{
		// The spine is the root with the torso one unit above it, and the propagation is set up
		// before its first frame.
		PlayerLoop.Reset();
		Transform spine = Chain("spine", null, Vector3.zero);
		Transform torso = Chain("torso", spine, Vector3.up);
		TorsoRotationPropagation propagation = torso.gameObject.AddComponent<TorsoRotationPropagation>();
		propagation.levels = 2;
		propagation.invertAngle = invert;
		PlayerLoop.Frame(0.1f);

		torso.rotation = Quaternion.Euler(0f, 40f, 0f);
		PlayerLoop.Frame(0.1f);
		PlayerLoop.Frame(0.1f);
		// Comparing Euler angles through Quaternion.Euler lets -20° match the 340° that the spine
		// reports.
		Run.Near(Quaternion.Euler(0f, parentTurn, 0f).eulerAngles, spine.localEulerAngles);
		Run.Near(new Vector3(0f, 40f, 0f), torso.eulerAngles);
	}
}
