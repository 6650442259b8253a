/// <summary>
/// Interface for starting and cancelling voice recognition, logging named events with a parameter,
/// and StartFlurry.
/// </summary>
public interface ICaller {
void StartVoiceRecognition();
void CancelVoiceRecognition();
void LogEvent (string eventName, string eventParameter);
void StartFlurry();

}
