/// <summary>
/// Four interpolation choices: linear, ease in, ease out, ease in-out.
/// </summary>
public enum Interpolation
{
	Linear,
	EaseIn,
	EaseOut,
	EaseInOut
}
