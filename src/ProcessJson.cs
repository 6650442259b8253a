using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public class ProcessJson
{
#if (UNITY_EDITOR || UNITY_ANDROID) && !UNITY_WEBPLAYER && !UNITY_WEBGL && !UNITY_IOS
// Others platforms ============ //
	[DllImport("__Internal", EntryPoint = "StartJSON")]
	public static extern bool StartJSON(string jsonText);

	[DllImport("__Internal", EntryPoint = "SetParents")]
	public static extern void SetParents(System.Object element, System.Object parent,  int index);

	[DllImport("__Internal", EntryPoint = "NavigateIn")]
	public static extern bool NavigateIn();

	[DllImport("__Internal", EntryPoint = "NavigateOut")]
	public static extern void NavigateOut();

	[DllImport("__Internal", EntryPoint = "Next")]
	public static extern bool Next();

	[DllImport("__Internal", EntryPoint = "GetString")]
	public static extern string GetString(string key);

	[DllImport("__Internal", EntryPoint = "GetFloat")]
	public static extern float GetFloat(string key);
		
	[DllImport("__Internal", EntryPoint = "GetVal")]
	public static extern float GetVal(string key);

	[DllImport("__Internal", EntryPoint = "ClearJSON")]
	public static extern float ClearJSON();

	[DllImport("__Internal", EntryPoint = "Log")]
	public static extern void Log(string key);
#else
    // Web version ============ //
    [DllImport("__Internal", EntryPoint = "StartJSON")]
    public static extern bool StartJSON(string jsonText);

    [DllImport("__Internal", EntryPoint = "SetParents")]
    public static extern void SetParents(System.Object element, System.Object parent, int index);

    [DllImport("__Internal", EntryPoint = "NavigateIn")]
    public static extern bool NavigateIn();

    [DllImport("__Internal", EntryPoint = "NavigateOut")]
    public static extern void NavigateOut();

    [DllImport("__Internal", EntryPoint = "Next")]
    public static extern bool Next();

    [DllImport("__Internal", EntryPoint = "GetString")]
    public static extern string GetString(string key);

    [DllImport("__Internal", EntryPoint = "GetFloat")]
    public static extern float GetFloat(string key);

    [DllImport("__Internal", EntryPoint = "GetVal")]
    public static extern float GetVal(string key);

    [DllImport("__Internal", EntryPoint = "ClearJSON")]
    public static extern float ClearJSON();

    [DllImport("__Internal", EntryPoint = "Log")]
    public static extern void Log(string key);

#endif
}
