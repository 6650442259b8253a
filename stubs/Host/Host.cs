// Stand-in for the host program: the engine's part (the scene and its frames) and the activity's
// part (messages to the app). It lays out what the scene would hold, with the placeholder avatar.
using UnityEngine;

public class Host
{
	public const float FrameTime = 1f / 30f;

	public readonly Activity activity = new Activity();
	public readonly GameObject avatar;
	public readonly GameObject jalralor;

	public Host()
	{
		PlayerLoop.Reset();
		AndroidJavaClass.currentActivity = activity;
		avatar = PlaceholderAvatar.Build();
		AssetBundle.placeholder = avatar;

		jalralor = new GameObject("Jalralor");
		jalralor.AddComponent<HandShapeList>().handDefs = new HandShapeDef[0];
		jalralor.AddComponent<StateController>();
		jalralor.AddComponent<AvatarManager>().prefab = avatar;
		jalralor.AddComponent<MobileInterface>();
		jalralor.AddComponent<JalralorMobile>();
		jalralor.AddComponent<GoogleAnalyticsV3>();
	}

	/// <summary>True while a message waits, a sign plays or a download is on its way.</summary>
	public bool Busy { get { return activity.messages.Count > 0 || activity.playing || PlayerLoop.Busy; } }

	/// <summary>Sends "Method argument" to the app, as the activity's UnitySendMessage does.</summary>
	public void Send(string line)
	{
		int space = line.IndexOf(' ');
		activity.UnitySendMessage("Jalralor", space < 0 ? line : line.Substring(0, space), space < 0 ? string.Empty : line.Substring(space + 1));
	}

	/// <summary>Hands the waiting messages over, then runs one frame.</summary>
	public void Frame()
	{
		while (activity.messages.Count > 0)
		{
			string[] message = activity.messages.Dequeue();
			GameObject.Find(message[0]).SendMessage(message[1], message[2]);
		}
		PlayerLoop.Frame(FrameTime);
	}
}
