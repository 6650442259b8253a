/*
 * Holds serializable data for body interactions: a tap or rub at a named bone, with a height, a
 * radius and a list of reactions that each name a sign. Start and Update do nothing.
 */
using UnityEngine;

public class BodyReactionManager : MonoBehaviour {
    [System.Serializable]
    public class Reaction {

        public string signName;
    }
    [System.Serializable]
    public class InteractionDetails {
        public InteractionType interaction;
        public string boneName;
        public float height;
        public float radius;
        public Reaction[] reactions;

    }
    public enum InteractionType {
        tap,
        rub
    }
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
