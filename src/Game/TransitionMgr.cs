/*
 * A singleton full-screen black cover that fades the scene out by raising its alpha toward 1, and
 * back in by lowering it toward 0 and then hiding it. init must run before anything else, since it
 * creates the cover object and subscribes to cover resizes, which swap in a graphic of the new
 * size. fadeIn and fadeOut pick a direction and duration and show the cover; update, called each
 * frame, moves alpha by elapsed time over that duration, and the set* methods jump straight to an
 * end state.
 */
using Gfx;
using Math;
using Scene;
using Util;

namespace Game {
  public class TransitionMgr {
    public static readonly TransitionMgr Instance = new TransitionMgr();

    private readonly float FADE_IN_TIME = 0.5f;
    private readonly float FADE_OUT_TIME = 0.3f;

    private bool fadingIn_;
    private bool fadingOut_;
    private float fadeTime_ = 1.0f;

    private GraphicSceneObject canvasHolder_;

    private TransitionMgr() {}

    public void init() {
      AABBox coverDims = SceneMgr.Instance.getCoverDims();
      VectorArt canvas = new VectorArt(coverDims, ColorUtil.BLACK, 0.0f,
          ColorUtil.BLACK);
      canvasHolder_ = new GraphicSceneObject(canvas, SceneType.COVER);
      SceneMgr.Instance.addCoverObject(canvasHolder_);

      canvasHolder_.setAlpha(0.0f);
      canvasHolder_.setVisible(false);

      canvas.free();

      SceneMgr.Instance.addCoverResizeListener(onCoverResize);
    }

    private void onCoverResize(AABBox newDims, bool triggered) {
      if (triggered) {
        Graphic newCanvas = new VectorArt(newDims, ColorUtil.BLACK, 0.0f,
            ColorUtil.BLACK);
        canvasHolder_.setGraphic(ref newCanvas);
      }
    }

    public void update(float elapsedTime) {
      float alpha = canvasHolder_.getAlpha();

      if (fadingIn_) {
        if (alpha <= 0.0f) {
          fadingIn_ = false;
          canvasHolder_.setVisible(false);
          canvasHolder_.setAlpha(0.0f);
        } else {
          // Alpha falls by elapsed/fadeTime_ per update: with fadeTime_ 0.5 and 0.1 s frames, a
          // full cover clears in five updates, and the update after that ends the fade, hiding the
          // cover and pinning alpha to 0.
          alpha -= (elapsedTime / fadeTime_);
        }
      
        canvasHolder_.setAlpha(alpha);
      }

      else if (fadingOut_) {
        if (alpha >= 1.0f) {
          fadingOut_ = false;
          canvasHolder_.setAlpha(1.0f);
        } else {
          alpha += (elapsedTime / fadeTime_);
        }

        canvasHolder_.setAlpha(alpha);
      }
    }

    /// <summary>
    /// The fade starts from whatever alpha the cover has, so it can reverse a fade out midway.
    /// </summary>
    public void fadeIn() {
      fadeTime_ = FADE_IN_TIME;
      fadingOut_ = false;
      fadingIn_ = true;
      canvasHolder_.setVisible(true);
    }

    public void fadeIn(float fadeInTime) {
      fadeTime_ = fadeInTime;
      fadingOut_ = false;
      fadingIn_ = true;
      canvasHolder_.setVisible(true);
    }

    public void fadeOut() {
      fadeTime_ = FADE_OUT_TIME;
      fadingIn_ = false;
      fadingOut_ = true;
      canvasHolder_.setVisible(true);
    }

    public void fadeOut(float fadeOutTime) {
      fadeTime_ = fadeOutTime;
      fadingIn_ = false;
      fadingOut_ = true;
      canvasHolder_.setVisible(true);
    }

    public void setFadedIn() {
      fadingIn_ = false;
      fadingOut_ = false;
      canvasHolder_.setAlpha(0.0f);
      canvasHolder_.setVisible(false);
    }

    public void setFadedOut() {
      fadingIn_ = false;
      fadingOut_ = false;
      canvasHolder_.setAlpha(1.0f);
      canvasHolder_.setVisible(true);
    }

    public bool isFinished() {
      return !(fadingIn_ || fadingOut_);
    }

    public bool isFadedOut() {
      // Unlike isFinished, isFadedOut and isFadedIn also require alpha to sit at its end value, so
      // both are false mid-fade.
      return !fadingOut_ && (canvasHolder_.getAlpha() >= 1.0f);
    }

    public bool isFadedIn() {
      return !fadingIn_ && (canvasHolder_.getAlpha() <= 0.0f);
    }
  }
}
