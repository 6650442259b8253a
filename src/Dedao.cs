/*
 * Holds a thumb's three bone transforms; FillFields derives the two child bones by taking each
 * bone's first child.
 */
using UnityEngine;

[System.Serializable]
public class Dedao {
    public Transform OssoBase;
    public Transform Osso1;
    public Transform Osso2;

    public void FillFields() {
        if (OssoBase != null && Osso1 == null) {
            Osso1 = OssoBase.GetChild(0);
            Osso2 = Osso1.GetChild(0);
        }
    }
}
