namespace Game {
  /// <summary>
  /// The state of a touch used to decide between dragging and building.
  /// </summary>
  internal enum TouchBuildMode {
    UNDECIDED,  // When first touching down, on ground
    DRAGGING,   // When moving the touch at all
    CLICKED     // When lifting up touch without moving at all
  }
}
