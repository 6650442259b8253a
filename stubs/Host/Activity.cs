// Stand-in for the Android activity around the app: the methods InternalCaller calls, each printed
// and kept; what it sends the app waits in a queue, as UnitySendMessage does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class Activity
{
	public readonly List<string> calls = new List<string>();
	public readonly Queue<string[]> messages = new Queue<string[]>();
	public bool ready;
	public bool playing;

	/// <summary>The calls of that method, with their arguments joined by ", ".</summary>
	public string[] Calls(string method)
	{
		return calls.Where(c => c.StartsWith(method + "(")).Select(c => c.Substring(method.Length + 1, c.Length - method.Length - 2)).ToArray();
	}

	public void UnitySendMessage(string objectName, string methodName, string message)
	{
		messages.Enqueue(new[] { objectName, methodName, message });
	}

	void Record(string method, params object[] args)
	{
		string call = method + "(" + string.Join(", ", args) + ")";
		calls.Add(call);
		Console.WriteLine("activity: " + call);
	}

	public void LogEvent(string eventName, string eventParam) { Record("LogEvent", eventName, eventParam); }
	public void onJalraLorReady() { ready = true; Record("onJalraLorReady"); }
	public void onJalraLorAnimationStart() { playing = true; Record("onJalraLorAnimationStart"); }
	public void onJalraLorAnimationStop() { playing = false; Record("onJalraLorAnimationStop"); }
	public void OnJalraLorTranslationError(string text) { Record("OnJalraLorTranslationError", text); }
	public void onJalraLorChangeSubtitle(string subtitle) { Record("onJalraLorChangeSubtitle", subtitle); }
	public void onJalraLorResumed() { Record("onJalraLorResumed"); }
	public void UpdateVideoFrameLocation(string location) { Record("UpdateVideoFrameLocation", location); }
	public void ShareOnFacebook() { Record("ShareOnFacebook"); }
	public void ReviewApplication() { Record("ReviewApplication"); }
	public void NotifyDynamicAdViewed() { Record("NotifyDynamicAdViewed"); }
	public void NotifyDynamicAdNotReadyYet() { Record("NotifyDynamicAdNotReadyYet"); }

	/// <summary>This activity was not started by a VR intent.</summary>
	public bool checkVRIntent()
	{
		Record("checkVRIntent");
		return false;
	}

	/// <summary>Answers with the finger poses and hand shapes the activity ships.</summary>
	public void sendHandDefsToUnity()
	{
		Record("sendHandDefsToUnity");
		string data = Path.Combine(AppContext.BaseDirectory, "data");
		UnitySendMessage("Jalralor", "SetFingerPoses", File.ReadAllText(Path.Combine(data, "fingerposes.xml")));
		UnitySendMessage("Jalralor", "SetHandShapes", File.ReadAllText(Path.Combine(data, "handshapes.xml")));
	}
}
