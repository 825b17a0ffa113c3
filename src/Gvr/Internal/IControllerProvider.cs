namespace Gvr.Internal {
  /// @cond
  interface IControllerProvider {
    /// Clear gyro bias.
    void OnPause();
    /// Reset gyro bias.
    void OnResume();
    /// Read state from controller.
    void ReadState(ControllerState outState);
  }
  /// @endcond
}
