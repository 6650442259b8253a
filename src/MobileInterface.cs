/*
 * Takes single-string commands and forwards them into the scene. Text and sign requests go to
 * JalralorMobile and endpoint URLs go into MobileURLs. It also sets speed, loads decrypted sign
 * files, and passes hand-shape XML, states and the analytics bundle version on. Start must run
 * before any forwarding call, because it looks up the JalralorMobile component.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobileInterface : MonoBehaviour {

    private JalralorMobile jalralor;
    
    private string _fingerPoses;
    private string _handshapes;

    void Start() {
        this.jalralor = this.GetComponent<JalralorMobile>();
    }

    public void OpenText(string s) {
        this.jalralor._OpenText(s);
    }

    public void OpenSignOnline(string s) {
        this.jalralor._OpenSignOnline(s);
    }

    public void SetURL(string s) {
        MobileURLs.URL_COGROO_POST = s;
    }

    public void SetSignURL(string s) {
        // Appends a format slot for the sign name, so "api/sign" becomes "api/sign/{0}".
        MobileURLs.URL_SIGN_POST = s + "/{0}";
    }

    private List<string> encryptedContentList;

	public void OpenCryptoFile(string fileContents) {
        UnityEngine.Debug.Log("Openning crypto file");
        // The whole payload is decrypted into sign XML before it is loaded.
        string contents = Soltavia.Lib.Util.UtilCriptografia.DecriptografarAES(fileContents, "YOUR_AES_PASSPHRASE", "YOUR_SALT", "SHA1", 2, "YOUR_INIT_VECTOR", 256, true);
        jalralor.LoadSign(contents);
    }

    /// <summary>
    /// Multiple files need this order: StartOpenMultipleCryptoFile, then AddCryptoFile once per
    /// file, then FinishMultipleCryptoFile.
    /// </summary>
    public void StartOpenMultipleCryptoFile() {
        encryptedContentList = new List<string>();
    }

    public void AddCryptoFile(string content) {
        encryptedContentList.Add(content);
    }

    public void FinishMultipleCryptoFile() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // Each decrypted file's XML declaration is stripped so that all pieces nest under one
        // Signs root.
        sb.Append("<?xml version=\"1.0\"?><Signs>");
        foreach (string s in encryptedContentList) {
            sb.Append(Soltavia.Lib.Util.UtilCriptografia.DecriptografarAES(s, "YOUR_AES_PASSPHRASE", "YOUR_SALT", "SHA1", 2, "YOUR_INIT_VECTOR", 256, true).Replace("<?xml version=\"1.0\"?>", string.Empty));
        }
        sb.Append("</Signs>");

        jalralor.LoadSign(sb.ToString());
    }

    public void SetSpeed(string s) {
        float speed = 1.0f;
        // Tries "1,5" as "1.5" first, then as "1,5", so either separator works whatever the
        // current culture. If both parses fail, speed is left unchanged.
        if (!float.TryParse(s.Replace(",", "."), out speed) && !float.TryParse(s.Replace(".", ","), out speed)) {
            return;
        }
        this.jalralor.speed = speed;
    }

    public void SetFingerPoses(string fingerPoses) {
        this._fingerPoses = fingerPoses;
        // Whichever of the two XML strings arrives second triggers parsing, so the order does not
        // matter. Setting either one again re-parses against the latest copy of the other.
        if (!string.IsNullOrEmpty(_handshapes)) {
            HandShapeList handShapeList = UnityEngine.Object.FindObjectOfType<HandShapeList>();
            HandShapeListDownloader.DoProcessData(_fingerPoses, _handshapes, handShapeList);
        }
    }
    public void SetHandShapes(string handShapes) {
        this._handshapes = handShapes;
        if (!string.IsNullOrEmpty(_fingerPoses)) {
            HandShapeList handShapeList = UnityEngine.Object.FindObjectOfType<HandShapeList>();
            HandShapeListDownloader.DoProcessData(_fingerPoses, _handshapes, handShapeList);
        }
    }

    public void SetStates(string states) {
        UnityEngine.Object.FindObjectOfType<StateController>().ProcessFile(states);
    }

    public void SetBundleVersion(string version) {
        GoogleAnalyticsV3 googleAnalytics = UnityEngine.Object.FindObjectOfType<GoogleAnalyticsV3>();
        // The version is set before StartSession so the new session carries it.
        googleAnalytics.bundleVersion = version;
        googleAnalytics.StartSession();
    }
}
