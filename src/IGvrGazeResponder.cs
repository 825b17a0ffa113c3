using UnityEngine;

/// Interface for objects responding to gaze events.
public interface IGvrGazeResponder {
  /// Called when the user is looking on a GameObject with this script,
  /// as long as it is set to an appropriate layer (see GvrGaze).
  void OnGazeEnter();

  /// Called when the user stops looking on by the GameObject with this script,
  /// as long as it is set to an appropriate layer (see GvrGaze).
  void OnGazeExit();

  /// Called when the viewer's trigger is used, between OnGazeEnter and OnGazeExit.
  void OnGazeTrigger();
}
