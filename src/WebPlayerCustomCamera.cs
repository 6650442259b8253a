using UnityEngine;

public class WebPlayerCustomCamera : MonoBehaviour 
{
	public Camera customCamera;

	// Use this for initialization
	void Start () 
	{
		// Removes the scene's main camera at start, so Camera.main must exist at that point.
		Destroy (Camera.main.gameObject);
	}
}
