/*
 * Tracks time since the last ad, decides when a commercial break is due, sends ad requests to
 * AdService and turns its outcome into an AdResult for the caller. The game drives the one shared
 * instance in order: init sets the flags and delays, update adds elapsed time,
 * shouldShowCommercialBreak checks whether a break is due, and showAd starts playback. AdResult
 * and AdType are fixed sets of named values built on CustomEnum.
 */
using System;
using UnityEngine;
using Util;
using AdsStandIn;

namespace GameUtil
{
  public class AdMgr
  {
    private static readonly string AD_SUPPORT_PERSISTENCE_KEY = "AdSupport";

    public static readonly AdMgr Instance = new AdMgr();

    private float commercialBreakDelay_;
    private float minCommercialBreakDelay_;
    private float timeSinceLastAd_;
    private Action<AdResult> callback_;
    /// <summary>
    /// Stays true until init runs, and isAdSupported also requires the saved flag.
    /// </summary>
    private bool isAdSupported_ = true;

    private AdMgr() { }

    public void init(bool isAdSupported, float commercialBreakDelay, float minCommercialBreakDelay)
    {
      isAdSupported_ = isAdSupported;
      commercialBreakDelay_ = commercialBreakDelay;
      minCommercialBreakDelay_ = minCommercialBreakDelay;
    }

    public void update(float elapsedTime)
    {
      timeSinceLastAd_ += elapsedTime;
    }

    public float getTimeSinceLastAdWasShown()
    {
      return timeSinceLastAd_;
    }

    public void resetTimeSinceLastAdWasShown()
    {
      timeSinceLastAd_ = 0;
    }

    public void reduceTimeSinceLastAdWasShown(float amount)
    {
      timeSinceLastAd_ = Mathf.Max(0, timeSinceLastAd_ - amount);
    }

    public bool shouldShowCommercialBreak()
    {
      // All three must hold: ads are enabled both in memory and in save data, the ad service is
      // initialized, and the full delay has passed.
      return isAdSupported() && canShowAd() && timeSinceLastAd_ >= commercialBreakDelay_;
    }

    public bool isAdSupported()
    {
      // The saved value defaults to true when nothing is stored, so ads stay on until
      // setAdSupported(false) has been saved.
      return isAdSupported_ && SaveMgr.Instance.getEncryptedBool(AD_SUPPORT_PERSISTENCE_KEY, true, true);
    }

    public void setAdSupported(bool isSupported)
    {
      // Only the saved flag changes here, and the in-memory flag from init keeps its value.
      SaveMgr.Instance.setEncryptedBool(AD_SUPPORT_PERSISTENCE_KEY, isSupported, true);
    }

    public bool canShowAd()
    {
      return AdService.Instance.isInitialized();
    }

    public void showAd(AdType type)
    {
      if (type == AdType.COMMERCIAL)
      {
        showCommercialBreak();
      }
      else if (type == AdType.SKIPPABLE)
      {
        showSkippableAd();
      }
      else if (type == AdType.REWARD)
      {
        showRewardAd();
      }
    }

    public void showAd(AdType type, Action<AdResult> callback)
    {
      // The callback stays set after the ad closes, so a later showAd without a callback still
      // reports to it.
      callback_ = callback;
      showAd(type);
    }

    private void showCommercialBreak()
    {
      // Keeps the time past the delay, capped so the next break is at least
      // minCommercialBreakDelay_ away: with delay 60 and minimum 20, a timer of 75 becomes 15,
      // leaving 45 to the next break, and a timer of 130 becomes 40, leaving 20.
      timeSinceLastAd_ = Mathf.Clamp(timeSinceLastAd_ - commercialBreakDelay_, 0, commercialBreakDelay_ - minCommercialBreakDelay_);
      showSkippableAd();
    }

    private void showSkippableAd()
    {
      AdService.Instance.show(AdKind.SKIPPABLE, onAdClosed);
    }

    private void showRewardAd()
    {
      AdService.Instance.show(AdKind.REWARDED, onAdClosed);
    }

    private void onAdClosed(AdOutcome outcome)
    {
      // COMPLETED maps to SUCCESS, SKIPPED to SKIPPED and any other outcome to FAILED; if no
      // callback was ever given, nothing is reported.
      callback_?.Invoke(outcome == AdOutcome.COMPLETED ? AdResult.SUCCESS : outcome == AdOutcome.SKIPPED ? AdResult.SKIPPED : AdResult.FAILED);
    }
  }

  public class AdResult : CustomEnum<AdResult>
  {
    public static readonly AdResult SUCCESS = new AdResult("Success");
    public static readonly AdResult SKIPPED = new AdResult("Skipped");
    public static readonly AdResult FAILED = new AdResult("Failed");

    private AdResult(string name) : base(name)
    {
    }
  }

  public class AdType : CustomEnum<AdType>
  {
    public static readonly AdType SKIPPABLE = new AdType("Skippable");
    public static readonly AdType COMMERCIAL = new AdType("Commercial");
    public static readonly AdType REWARD = new AdType("Reward");

    private AdType(string name) : base(name)
    {
    }
  }
}
