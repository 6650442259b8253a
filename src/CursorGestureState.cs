/// <summary>
/// Names three cursor states: None, Gesture and Still.
/// </summary>
public enum CursorGestureState
{
	None,
	Gesture,
	Still
}
