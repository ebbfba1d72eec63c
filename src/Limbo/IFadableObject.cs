/*
 * A freeable object whose alpha can be read and set.
 */
using Util;

namespace Limbo {
  public interface IFadableObject : IFreeable {
    float getAlpha();
    void setAlpha(float alpha);
  }
}
