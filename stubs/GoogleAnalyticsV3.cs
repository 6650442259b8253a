// Stand-in for the GoogleAnalyticsV3 analytics service, which is not rebuilt: it logs the session
// that it would start.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
	public string bundleVersion;

	public void StartSession() {
		Debug.Log("Analytics session started for version " + bundleVersion);
	}
}
