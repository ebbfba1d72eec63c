using Util;

namespace Limbo {
  /// <summary>
  /// A fadable object that also updates each frame while it fades (LimboUpdatedFader).
  /// </summary>
  public interface IUpdatedFadableObject : IFadableObject, IUpdated {
  }
}
