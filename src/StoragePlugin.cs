using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;


public class StoragePlugin : MonoBehaviour {
    public static void SetSubtitle(int val) {
        SetInt("subtitle", val);
    }
    public static void SetSpeed(int val) {
        SetInt("speed", val);
    }
    public static void SetBackground(int val) {
        SetInt("background", val);
    }
    public static int GetSubtitle(int defaultVal) {
        return GetInt("subtitle",  defaultVal);
    }
    public static int GetSpeed(int defaultVal) {
        return GetInt("speed", defaultVal);
    }
    public static int GetBackground(int defaultVal) {
        return GetInt("background", defaultVal);
    }
    #if (UNITY_EDITOR || UNITY_ANDROID) && !UNITY_WEBPLAYER && !UNITY_WEBGL && !UNITY_IOS
// Others platforms ============ //
    public static void SetInt(string key, int val) {
        PlayerPrefs.SetInt(key, val);
    }
    public static int GetInt(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
    }
	#else
    // Web version ============ //
    [DllImport("__Internal", EntryPoint = "SetInt")]
    private static extern void Web_SetInt(string key, int val);

    [DllImport("__Internal", EntryPoint = "GetInt")]
    private static extern int Web_GetInt(string key, int defaultValue);

    public static void SetInt(string key, int val) {
        Web_SetInt(key, val);
        Debug.Log("To javascript set key [" + key + "] of value [" + val + "]");
    }

    public static int GetInt(string key, int defaultValue) {
        var val = Web_GetInt(key, defaultValue);
        Debug.Log("Value of javascript [" + val + "] in key [" + key + "]");
        return val;
    }

#endif
}
