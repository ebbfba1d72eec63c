using Util;

namespace Game {
  /// <summary>
  /// Something towers can aim at: trackable, and telling its listeners when it dies.
  /// </summary>
  public interface ITargetable : ITrackable, IKillable<ITargetable> {
  }
}
