/*
 * Static bridge from Unity C# to the current Android activity. Almost every method fetches
 * UnityPlayer.currentActivity through JNI and calls a named Java method on it, sometimes with
 * string arguments, disposing both Java handles through using blocks. These calls work only on
 * Android, and only where the activity defines those methods. DebugLog sends its text through
 * LogEvent instead of Unity's log, while OpenUrl skips JNI entirely. CheckVRIntent is the only
 * call that returns a Java value.
 */
using UnityEngine;

public class InternalCaller {

	const string unityPlayerClass		= "com.unity3d.player.UnityPlayer";
	const string unityCurrentActivity	= "currentActivity";
	const string jalralorActivity		= "JalralorActivity";

	public static void DebugLog(string log)
	{
		// Debug messages are not only logged locally: they cross JNI as a LogEvent named "JalraLor
		// Debug".
		LogEvent("JalraLor Debug", log);
	}


	public static void LogEvent(string eventName, string eventParam)
	{
		// Fresh class and activity handles are created and disposed on every call; nothing is
		// cached between calls.
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("LogEvent", eventName, eventParam);
			}
		}
	}

	/// <summary>
	/// This makes three JNI round trips; the "done" event is sent only if the ready call returns
	/// without throwing.
	/// </summary>
	public static void OnUnityReady()
	{
		DebugLog("Unity Ready begin");		
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("onJalraLorReady");
			}
		}
		DebugLog("Unity Ready done");
	}

	public static void OnAnimationStart()
	{
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("onJalraLorAnimationStart");
			}
		}
	}

	public static void OnAnimationStop()
	{
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("onJalraLorAnimationStop");
			}
		}
	}

	/// <summary>
	/// The Unity console messages bracket the Java call, so the closing error line appears only if
	/// the call returns; the text is passed to the Java side unchanged.
	/// </summary>
	public static void OnDownloadError(string text)
	{
		DebugLog ("Animation Stop");

		Debug.LogError ("PRE ONDOWNLOADERROR");

		Debug.Log( text );


		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("OnJalraLorTranslationError", text);
			}
		}


		Debug.LogError ("POS ONDOWNLOADERROR");
	}

	public static void OnChangeSubtitle(string newSubtitle)
	{
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("onJalraLorChangeSubtitle", newSubtitle);
			}
		}
	}

	public static void OnApplicationResumed()
	{
		DebugLog("App Resumed");
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("onJalraLorResumed");
			}
		}
	}
	
	/// <summary>
	/// The location string is passed as is; its format is left to the Java receiver.
	/// </summary>
	public static void ReportFrameLoction(string location)
	{

		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("UpdateVideoFrameLocation", location );
			}
		}

	}
	
	public static void ShareOnFacebook()
	{
		Debug.LogWarning("ShareOnFacebook is depreacated");
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("ShareOnFacebook");
			}
		}
	}

	/// <summary>
	/// Returns nothing; this only triggers the Java method.
	/// </summary>
	internal static void RequestHandshapeDefinitions()
	{
		DebugLog("Requesting handshapes");
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("sendHandDefsToUnity");
			}
		}
	}



	public static void StartFlurry()
	{
	}

	public static void RateApp()
	{
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				jo.Call ("ReviewApplication");
			}
		}

	}
	
	/// <summary>
	/// Unlike the other methods, this uses no JNI and relies on Unity's Application.OpenURL.
	/// </summary>
	public static void OpenUrl(string url)
	{
		Application.OpenURL( url );
	}

	public static bool CheckVRIntent()
	{
		using(AndroidJavaClass  jc = new AndroidJavaClass (unityPlayerClass))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity))
			{
				// Call<bool> converts the Java boolean, and the using blocks still dispose both
				// handles after the return.
				return jo.Call<bool>("checkVRIntent");
			}
		}
	}

	/// <summary>
	/// A notification with no arguments; it and the next method differ only in the Java method
	/// name.
	/// </summary>
	public static void NotifyDynamicAdViewed()
	{
		using( AndroidJavaClass jc = new AndroidJavaClass(unityPlayerClass) )
		{
			using( AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity) )
			{
				jo.Call( "NotifyDynamicAdViewed" );
			}
		}
	}

	public static void NotifyDynamicAdNotReadyYet()
	{
		using( AndroidJavaClass jc = new AndroidJavaClass(unityPlayerClass) )
		{
			using( AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(unityCurrentActivity) )
			{
				jo.Call( "NotifyDynamicAdNotReadyYet" );
			}
		}
	}

}
