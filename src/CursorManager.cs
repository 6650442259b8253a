/*
 * Turns Unity touch input into mouse-like cursor values and two-finger drag and zoom values.
 * Update, run each frame, keeps static gesture state (start spacing, previous midpoint, midpoint
 * offset) while exactly two touches are down, and resets it for any other count. The static
 * properties read Input directly or that state, so DragOffset and ZoomOffset reflect what Update
 * recorded this frame. OnGUI prints these values while DebugMode is set.
 */
using UnityEngine;

//  Wrapper to the Unity Input manager that manages the acquisition of user touch input
public class CursorManager : MonoBehaviour {
	
	// Draw debug UI overlayed
	public static bool DebugMode = true;
	

	
	/// <summary>
	/// Finger spacing captured on the first two-finger frame; 0 means nothing is captured yet, and
	/// ZoomOffset divides by it.
	/// </summary>
	private static float touchStartDistance = 0;
	private static Vector3 lastMousePosition;
	private static Vector3 lastMouseOffset;
	/// <summary>
	/// Midpoint of the two touches on the previous frame; Vector2.zero doubles as "unset", so a
	/// midpoint exactly at the screen origin counts as unset.
	/// </summary>
	private static Vector2 lastGestureCenter;
	private static Vector2 lastGestureOffset;
	
	//  Track the two-finger gesture state
	private void Update () {
		//  Calculate deltas for drag and zoom
		if (Input.touchCount == 2) 					//  Touch started or continuing
		{
			//  Capture two-finger gesture start point
			if (touchStartDistance == 0.0f)
				touchStartDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			
			//  Capture gesture focus point
			if (lastGestureCenter != Vector2.zero)
			{
				// On the first frame of a gesture this block is skipped, so the offset stays at
				// its reset zero until the second frame.
				Vector2 gestureCenter = Vector2.Lerp(Input.GetTouch(0).position, Input.GetTouch(1).position, 0.5f);
				lastGestureOffset = gestureCenter - lastGestureCenter;
			}
			lastGestureCenter = Vector2.Lerp(Input.GetTouch(0).position, Input.GetTouch(1).position, 0.5f);
		} else {
			// Any touch count other than two clears all gesture state, so the next two-finger
			// touch starts fresh.
			lastGestureOffset = Vector2.zero;
			lastGestureCenter = Vector2.zero;
			touchStartDistance = 0;
		}
	}
	

	
	//  debug UI
	public void OnGUI()
	{
		//  Give debug info
		if (!DebugMode)
			return;
		GUI.color = Color.black;
		GUILayout.Label("lastMousePosition: " + lastMousePosition);
		GUILayout.Label("lastGestureCenter: " + lastGestureCenter);
		GUILayout.Label("lastGestureOffset: " + lastGestureOffset);
		GUILayout.Label("touchStartDistance: " + touchStartDistance);
		GUILayout.Space(30);
		
		GUILayout.Label("HaveCursor: " + (CursorManager.HaveCursor ? "true" : "false"));
		GUILayout.Label("CurrentGestureState: " + CursorManager.CurrentGesture.ToString());
		GUILayout.Label("DragOffset: " + CursorManager.DragOffset.ToString("f2"));
		GUILayout.Label("ZoomOffset: " + CursorManager.ZoomOffset.ToString("f2"));
		GUILayout.Label("MousePressed: " + (CursorManager.MousePressed ? "true" : "false"));
	}
	
	//    Expose simplified values
	//  -----------------------
	
	//  Do we have a functioning cursor
	public static bool HaveCursor {
		get {
			if (Input.touchCount != 1)
				return false;
			return true;
		}
	}		
	
	public static Vector3 MousePosition {
		get {
			if (Input.touchCount == 1) {
				// The touch position is a Vector2; converting it to Vector3 gives z = 0.
				return Input.touches[0].position;
			}
			return Vector3.zero;
		}
	}
	public static Vector3 MousePositionFixed {
		get {
			Vector3 pos = MousePosition;
			// Touch coordinates have a bottom-left origin, while GUI uses top-left; with height
			// 1000, y 200 becomes 800. With no single touch the result is (0, Screen.height).
			pos.y = Screen.height - pos.y;
			return pos;
		}
	}
	
	public static bool MouseDown {
		get {
			if (Input.touchCount == 1)
				return (Input.GetTouch(0).phase == TouchPhase.Began);
			return false;
		}
	}
	
	public static bool MousePressed {
		get {
			if (Input.touchCount == 1)
				return true;
			return false;
		}
	}
	
	public static bool MouseUp {
		get {
			if (Input.touchCount == 1) {
				return (Input.GetTouch(0).phase == TouchPhase.Ended);
			}
			return false;
		}
	}
	
	/// <summary>
	/// Gesture only when both touches moved this frame; Still covers every other phase pair, and
	/// None every count other than two.
	/// </summary>
	public static CursorGestureState CurrentGesture {
		get {
			if (Input.touchCount == 2) {
				Touch initialTouch = Input.GetTouch(0);
				Touch currentTouch = Input.GetTouch(1);
				if ((initialTouch.phase == TouchPhase.Moved) && (currentTouch.phase == TouchPhase.Moved))
					return CursorGestureState.Gesture;
				else
					return CursorGestureState.Still;
			}
			return CursorGestureState.None;
		}
	}
	
	public static Vector2 CursorOffset {
		get {
			Vector2 cursorOffset = Vector2.zero;
			if (Input.touchCount == 1) {
				cursorOffset = Input.GetTouch(0).deltaPosition;
				
				//  Generic DPI conversion of the pixel delta
				cursorOffset *= ((Screen.dpi > 0) ? (Screen.dpi / 72.0f) : 1.0f);
				
			}
			return cursorOffset;
		}
	}
	
	public static Vector2 DragOffset {
		get {
			Vector2 dragOffset = Vector2.zero;
			if (Input.touchCount == 2) {
				return lastGestureOffset;
			}
			return dragOffset;
		}
	}
	/// <summary>
	/// Ratio of the current spacing to the start spacing: a start of 100 and a current 150 gives
	/// 1.5. The value is 1, meaning no zoom, without two touches or before a start spacing is
	/// captured.
	/// </summary>
	public static float ZoomOffset {
		get {
			float zoomOffset = 1.0f;
			if (Input.touchCount == 2) {
				float touchDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
				if (touchStartDistance != 0.0f)
					zoomOffset = touchDistance / touchStartDistance;
			}
			return zoomOffset;
		}
	}
	
}
