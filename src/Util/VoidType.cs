// Element type of step-by-step work (IEnumerable<VoidType>) that only ever yields null.
namespace Util {
  public sealed class VoidType {
    private VoidType() { }
  }
}
