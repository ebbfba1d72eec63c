/*
 * Fades an IFadableObject's alpha from a start value to a target over a fixed time, shaped by an
 * ease function, and supplies a ready-made fast fade-in.
 */
using Gfx;
using Limbo;
using Math;
using System.Collections.Generic;
using Util;

namespace GameUtil
{
  public static class EffectsLibrary
  {
    /// <summary>
    /// Fades from 0 to 1 in 0.15: halfway, at 0.075, t is 0.5 and the alpha is the ease value at
    /// 0.5.
    /// </summary>
    public static readonly FadeEffect fade_in_150_smooth = new FadeEffect(0, 1, 0.15f, EaseLibrary.SMOOTH_START_STOP_2);
  }

  public class FadeEffect : Util.Fx<IFadableObject>
  {
    public FadeEffect(float startAlpha, float targetAlpha, float animTime, IEase easeFunction)
    {
      startAlpha_ = startAlpha;
      targetAlpha_ = targetAlpha;
      animTime_ = animTime;
      currTime_ = 0;
      easeFunction_ = easeFunction;
    }

    public override void update(float elapsedTime)
    {
      currTime_ += elapsedTime;

      // Progress is elapsed time divided by duration, and the eased result scales the span from
      // start alpha to target alpha.
      float newAlpha = startAlpha_ + (targetAlpha_ - startAlpha_) * easeFunction_.getValue(currTime_ / animTime_);

      target_.setAlpha(newAlpha);
    }

    public override bool doneUpdating()
    {
      return currTime_ >= animTime_;
    }

    public override List<Util.Fx<IFadableObject>> merge(List<Util.Fx<IFadableObject>> oEffects)
    {
      // A newly merged fade replaces every queued fade, and those are freed first.
      oEffects.ClearAndFree();
      oEffects.Add(this);
      return oEffects;
    }

    public override object Clone()
    {
      // The clone keeps the elapsed time, so it carries on from where this fade is.
      return new FadeEffect(startAlpha_, targetAlpha_, animTime_, easeFunction_) { currTime_ = currTime_ };
    }

    public override void free()
    {
    }

    private float startAlpha_;
    private float targetAlpha_;
    private float animTime_;
    private float currTime_;
    private IEase easeFunction_;
  }
}
