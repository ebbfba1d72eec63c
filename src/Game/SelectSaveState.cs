/*
 * Declares an internal class with only an empty default constructor.
 */
namespace Game {
internal class SelectSaveState {

  public SelectSaveState() {
  }

}
}
