using Gvr.Internal;

/// Connection state of a Daydream controller.
public enum GvrConnectionState {
  /// Controller is disconnected.
  Disconnected = 0,

  /// Controller is scanning for a device.
  Scanning = 1,

  /// Controller is connecting.
  Connecting = 2,

  /// Controller is connected.
  Connected = 3,

  /// Controller had an error.
  Error = 4
}
