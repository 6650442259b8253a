/*
 * Fetches two XML files, finger poses first and hand shapes second, and builds a HandShapeList's
 * definitions from them. Download starts only the first request. CheckProgress must be polled
 * repeatedly: it starts the second request once the first is done, and parses once both are in,
 * setting progress to 0.4, 0.7 and then 1. DoProcessData is static and public, so other code can
 * feed the same two XML strings without downloading. ExecuteInEditMode lets this run in the editor
 * too.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class HandShapeListDownloader : MonoBehaviour {

    [HideInInspector]
    public float progress;

    private WWW wwwFingerPoses;
    private WWW wwwHandShapes;

    private string fingerPoses;
    private string handshapes;
    
    public void Download() {
        this.wwwFingerPoses = new WWW("http://editor.signlang.example/editor/supportfiles/etc/fingerposes.xml");
    }

    public void CheckProgress() {
        if (this.wwwFingerPoses != null && this.wwwFingerPoses.isDone) {
            if (string.IsNullOrEmpty(this.wwwFingerPoses.error)) {
                this.fingerPoses = this.wwwFingerPoses.text;
                // Clearing the WWW after its text is read means each successful response is
                // handled exactly once across polls.
                this.wwwFingerPoses = null;
                this.progress = 0.4f;
                this.wwwHandShapes = new WWW("http://editor.signlang.example/editor/supportfiles/etc/handshapes.xml");
            }
            else {
                Debug.LogError("Error downloading fingerposes: " + this.wwwFingerPoses.error);
            }
        }
        if (this.wwwHandShapes != null && this.wwwHandShapes.isDone) {
            if (string.IsNullOrEmpty(this.wwwHandShapes.error)) {
                this.progress = 0.7f;
                this.handshapes = this.wwwHandShapes.text;
                this.wwwHandShapes = null;
                this.ProcessData();
                this.progress = 1.0f;
            }
            else {
                Debug.LogError("Error downloading hand shapes: " + this.wwwHandShapes.error);
            }
        }
    }

    private void ProcessData() {
        HandShapeList handShapeList = this.GetComponent<HandShapeList>();
        HandShapeListDownloader.DoProcessData(this.fingerPoses, this.handshapes, handShapeList);
        // Stamps the local time in day/month/year hour:minute form.
        handShapeList.lastUpdate = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm");
    }

    /// <summary>
    /// The finger id is written to the out parameter even when "use" is 0, so the caller still
    /// fills that finger's slot with null.
    /// </summary>
    private static FingerDef XmlToFinger(XmlNode node, out int finger) {
        int publicar = int.Parse(node.Attributes["use"].Value);
        finger = int.Parse(node.Attributes["id"].Value);
        // Attributes b1p/b1r feed bone0, b2p/b2r feed bone1, and b3p/b3r feed bone2.
        if (publicar == 0) return null;
        return new FingerDef() {
            bone0 = new FingerBoneDef() {
                position = TextToVector3(node.Attributes["b1p"].Value),
                rotation = TextToVector3(node.Attributes["b1r"].Value)
            },
            bone1 = new FingerBoneDef() {
                position = TextToVector3(node.Attributes["b2p"].Value),
                rotation = TextToVector3(node.Attributes["b2r"].Value)
            },
            bone2 = new FingerBoneDef() {
                position = TextToVector3(node.Attributes["b3p"].Value),
                rotation = TextToVector3(node.Attributes["b3r"].Value)
            }
        };
    }

    private static Vector3 TextToVector3(string text) {
        // Expects "x,y,z", so "0.1,-2,30" gives (0.1,-2,30). Parts beyond the third are ignored.
        string[] parts = text.Split(new char[] { ',' });
        return new Vector3(TextToFloat(parts[0]), TextToFloat(parts[1]), TextToFloat(parts[2]));
    }

    private static float TextToFloat(string text) {
        // Invariant culture makes "." the decimal separator whatever the device locale is.
        return System.Single.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static void DoProcessData(string fingerPoses, string handshapes, HandShapeList handShapeList) {
        XmlDocument xmlDoc = new XmlDocument();
        // Without a resolver, the parser does not fetch external resources the XML refers to.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(fingerPoses);
        Dictionary<int, HandShapeDef> dic = new Dictionary<int, HandShapeDef>();
        // Each child of the first document is a pose with an id, and its children are finger
        // elements. dic maps the pose id to a shape holding just those fingers, and a repeated id
        // throws in Add.
        foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes) {
            HandShapeDef def = new HandShapeDef();
            int finger = -1;
            int id = int.Parse(node.Attributes["id"].Value);
            foreach (XmlNode subNode in node.ChildNodes) {
                FingerDef fDef = XmlToFinger(subNode, out finger);
                // Finger ids 0 to 4 select thumb to pinky; any other id is ignored.
                if (finger == 0) def.thumb = fDef;
                else if (finger == 1) def.index = fDef;
                else if (finger == 2) def.middle = fDef;
                else if (finger == 3) def.ring = fDef;
                else if (finger == 4) def.pinky = fDef;
            }
            dic.Add(id, def);
        }
        xmlDoc.LoadXml(handshapes);
        List<HandShapeDef> defs = new List<HandShapeDef>();
        List<string> names = new List<string>();
        foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes) {
            string name = node.Attributes["name"].Value;
            names.Add(name);
            int f0, f1, f2, f3, f4;
            // Each finger can come from a different pose: f0=3 and f1=7 take the thumb from pose 3
            // and the index from pose 7. A shape with any non-integer f attribute is left out of
            // defs, but its name is still logged. An id missing from dic throws.
            if (int.TryParse(node.Attributes["f0"].Value, out f0) && int.TryParse(node.Attributes["f1"].Value, out f1) && int.TryParse(node.Attributes["f2"].Value, out f2) && int.TryParse(node.Attributes["f3"].Value, out f3) && int.TryParse(node.Attributes["f4"].Value, out f4)) {
                defs.Add(new HandShapeDef() {
                    name = name,
                    thumb = dic[f0].thumb,
                    index = dic[f1].index,
                    middle = dic[f2].middle,
                    ring = dic[f3].ring,
                    pinky = dic[f4].pinky
                });
            }
        }
        InternalCaller.DebugLog(string.Join(", ", names.ToArray()));
        // Replaces the list's definitions as a whole, then restarts it with DoStart.
        handShapeList.handDefs = defs.ToArray();
        handShapeList.DoStart();
    }
}
