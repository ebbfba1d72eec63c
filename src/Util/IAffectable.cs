/*
 * Accepts effects of any class target type; T must itself be an updated IAffectable.
 */
namespace Util {
  public interface IAffectable
    <T> where T : IAffectable<T>, IUpdated {
    void applyFx<ReqType>(Fx<ReqType> fx) where ReqType : class;
  }
}
