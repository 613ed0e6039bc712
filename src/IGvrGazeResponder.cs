/// Interface for objects that wish to receive enter/exit events from the gaze pointer.
public interface IGvrGazeResponder {
  /// <summary>
  /// No event data is passed, so each call signals only the transition itself.
  /// </summary>
  void OnGazeEnter();
  void OnGazeExit();
  void OnGazeTrigger();
}
