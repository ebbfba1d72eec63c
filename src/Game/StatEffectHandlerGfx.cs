/*
 * Shows a graphic that follows the object carrying a stat effect. The first trigger creates a
 * scene object from gfx_ at the host's position on the combat scene's particle layer, with the y
 * coordinate as its last argument, and adds it to the scene manager. Later triggers move it and,
 * when fading in, raise its alpha. free either hands the scene object to the limbo manager to fade
 * out or frees it at once, then frees gfx_.
 */
using System.Collections.Generic;
using Loading;

namespace Game
{

public class StatEffectHandlerGfx : StatEffectHandler
{
  private Gfx.Graphic gfx_;
  private Gfx.GraphicSceneObject sceneObj_;

  private bool fadeIn_;
  private float fadeInTime_;

  private bool fadeOut_;
  private float fadeOutTime_;


  private StatEffectHandlerGfx() {}
  public StatEffectHandlerGfx(Gfx.Graphic gfx) : this(gfx, false, 0) {}
  public StatEffectHandlerGfx(
      Gfx.Graphic gfx, bool fadeIn, float fadeInTime)
      : this(gfx, fadeIn, fadeInTime, false, 0) { }
  public StatEffectHandlerGfx(
      Gfx.Graphic gfx, bool fadeIn, float fadeInTime, bool fadeOut,
      float fadeOutTime)
  {
    gfx_ = gfx.Clone() as Gfx.Graphic;
    fadeIn_ = fadeIn;
    fadeInTime_ = fadeInTime;
    fadeOut_ = fadeOut;
    fadeOutTime_ = fadeOutTime;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = new List<Loadable>();
    param.Add(LoadableObject.CreateInstance<Gfx.Graphic>("Graphic", LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, Gfx.Graphic>("gfx_")));
    param.Add(LoadableBool.CreateInstance("FadeIn", false, LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, bool>("fadeIn_")));
    param.Add(LoadableFloat.CreateInstance("FadeInTime", 1f, LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, float>("fadeInTime_")));
    param.Add(LoadableBool.CreateInstance("FadeOut", false, LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, bool>("fadeOut_")));
    param.Add(LoadableFloat.CreateInstance("FadeOutTime", 1f, LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, float>("fadeOutTime_")));
    return param;
  }

  public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime)
  {
    UnityEngine.Vector2 pos = statObj.getPosition();
    if(sceneObj_ != null)
    {
      sceneObj_.moveTo(pos);
      if(fadeIn_)
      {
        float alpha = sceneObj_.getAlpha();
        // Alpha rises by elapsed / fadeInTime_ on each call. For example, 0.25 s with fadeInTime_
        // 1 adds 0.25, so about four such calls reach full opacity.
        alpha += elapsedTime / fadeInTime_;
        sceneObj_.setAlpha(alpha);
      }
    }
    else
    {
      sceneObj_ = new Gfx.GraphicSceneObject(gfx_, Scene.SceneType.COMBAT,
          pos, Scene.ZGroup.PARTICLES, pos.y);
      Scene.SceneMgr.Instance.addSceneObject(sceneObj_);

      if(fadeIn_)
      {
        // Starts invisible so the fade-in begins from zero.
        sceneObj_.setAlpha(0);
      }
    }
  }

  public override object Clone()
  {
    // sceneObj_ isn't passed on, so a clone creates its own scene object on its first trigger.
    StatEffectHandlerGfx o = new StatEffectHandlerGfx(gfx_, fadeIn_, fadeInTime_,
                                                       fadeOut_, fadeOutTime_);
    return o;
  }

  public override void free()
  {
    if(sceneObj_ != null)
    {
      if(fadeOut_)
      {
        Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
        float alpha = sceneObj_.getAlpha();
        // Fade time scales with the current alpha, so alpha 0.5 with fadeOutTime_ 2 fades over 1
        // second.
        limboMgr.sendFadableObj(sceneObj_, fadeOutTime_ * alpha);
      }
      else
      {
        sceneObj_.free();
      }
      // Cleared so a second free doesn't release the scene object again.
      sceneObj_ = null;
    }
    gfx_.free();
  }

}

}
