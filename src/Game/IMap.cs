/*
 * Exposes a map's navigation grids, its type, and its worker-building rules and count.
 */
using Nav;

namespace Game {
  public interface IMap {
    NavGrid getGridRef();
    NavGrid getPreviewGridRef();

    bool canBuildWorkers();
    int getStartWorkerCount();
    void buildWorker();

    MapType getMapType();
  }
}
