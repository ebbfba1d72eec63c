namespace Loading {
  /// <summary>
  /// Marks a class whose static GetLoadables LoadableMgr finds by reflection and loads from its JSON data.
  /// </summary>
  public interface LoadableDataObject {
  }
}
