/*
 * Loads an avatar prefab, either from a cached or downloaded asset bundle or from a prefab set in
 * the inspector. It instantiates the prefab, reads its bone, morph and orientation components, and
 * passes them to subscribers of onAvatarSet. Start registers the component as the static instance
 * read by Progress. Start calls DoStart itself unless waitForCommand is set, in which case the
 * caller must call DownloadAvatar or DoStart. Progress reports download progress until the avatar
 * is ready.
 */
using System;
using System.Collections;
using UnityEngine;

public class AvatarManager : MonoBehaviour
{
    public delegate void AvatarSetDelegate(BonesSetup bonesSetup,Morpher morpher, OrientationManager orientationManager);

    public AvatarSetDelegate onAvatarSet;

    private Morpher morpher;

    private OrientationManager orientation;

    private BonesSetup setup;

    public GameObject prefab;

    public GameObject forcedPrefab;
	
	public static bool isFirstTimeDownloadingAvatar;

    public bool waitForCommand = false;

    private WWW avatarWWW;

    /// <summary>
    /// Static, so once any instance completes DoStart, Progress reports 1 from then on.
    /// </summary>
    private static bool avatarReady;

    public static string loadedAvatarName = string.Empty;

    private static AvatarManager instance;

    /// <summary>
    /// Returns 0 with no instance, 1 once DoStart has finished, and otherwise the running WWW's
    /// progress (0 before any download starts).
    /// </summary>
    public static float Progress
    {
        get
        {
            if (instance == null)
            {
                return 0f;
            }
            if (AvatarManager.avatarReady)
            {
                return 1f;
            }
            if (instance.avatarWWW != null)
            {
                return instance.avatarWWW.progress;
            }
            return 0f;
        }
    }

    private void Start()
    {
        AvatarManager.instance = this;
        if (!this.waitForCommand)
        {
            this.DoStart();
        }
    }

    public void DoStart()
    {
        try
        {
            // Subscribers must be attached to onAvatarSet before this runs, because DoStart
            // invokes it once and does not replay it later.
            GameObject avatar = UnityEngine.Object.Instantiate(this.prefab) as GameObject;
            this.setup = avatar.GetComponent<BonesSetup>();
            this.morpher = avatar.GetComponent<Morpher>();
            this.orientation = avatar.GetComponent<OrientationManager>();
            // A missing OrientationManager is not logged, and the delegate still receives null for
            // any component that is missing.
            if (this.setup == null || this.morpher == null)
            {
                UnityEngine.Debug.LogError((this.setup == null) ? "Setup is null" : "Morpher is null");
            }
            if (this.onAvatarSet != null)
            {
                this.onAvatarSet(this.setup, this.morpher, this.orientation);
            }
            AvatarManager.avatarReady = true;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("Failed starting avatar");
            UnityEngine.Debug.LogError("setup: " + this.setup + " morpher: " + this.morpher + " orientation: " + this.orientation);
            UnityEngine.Debug.LogError(ex.Message);
            UnityEngine.Debug.LogError(ex.StackTrace);
        }
    }

    public void DownloadAvatar(string url, string fallBack = "")
    {
		// forcedPrefab is used only while prefab is unset, and in that case url and fallBack are
		// ignored.
		if(forcedPrefab != null && prefab == null){
			prefab = forcedPrefab;
			DoStart();
			return;
		}
        base.StartCoroutine(this.DoDownloadAvatar(url, fallBack));
    }

    private IEnumerator DoDownloadAvatar(string url, string fallBack = "")
    {
		int version = 10;
		// The url and version pair is the cache key, so the flag is true only when this pair has
		// not been cached yet.
		isFirstTimeDownloadingAvatar = !Caching.IsVersionCached(url, version);
		this.avatarWWW = WWW.LoadFromCacheOrDownload(url, version);
        // Suspends the coroutine until the download or cache load finishes.
        yield return this.avatarWWW;
        if (string.IsNullOrEmpty(this.avatarWWW.error))
        {
            this.prefab = (this.avatarWWW.assetBundle.mainAsset as GameObject);
            this.DoStart();
        }
        else
        {
            if (!string.IsNullOrEmpty(fallBack))
            {
                // Substring keeps the last slash, so a fallBack of "a/b/boy" gives "/boy
                // (fallback)".
                AvatarManager.loadedAvatarName = fallBack.Substring(fallBack.LastIndexOf("/")) + " (fallback)";
                // The retry gets an empty fallBack, so a failing fallback is not retried again.
                // The first error is still logged below.
                base.StartCoroutine(this.DoDownloadAvatar(fallBack, string.Empty));
            }
            UnityEngine.Debug.LogError("Error downloading avatar:");
            UnityEngine.Debug.LogError(this.avatarWWW.error);
        }
    }
}
