/*
 * Moves a graphic overlay scene object each frame and sets its alpha from a shared curve. The
 * constructors create the object and register it with the scene manager. Each update applies
 * gravity to the speed, shifts the object by speed times elapsed time, and samples the curve at
 * the fraction of LIFE_TIME elapsed. The caller polls doneUpdating and then calls free to release
 * the object.
 */
using Gfx;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
  public class GraphicFader : IUpdatedConditional
  {
    private static readonly float LIFE_TIME = 1.5f;
    /// <summary>
    /// Built from points at x 0, 0.25 and 1 with values 0, 1 and 0. It is sampled at total time
    /// divided by LIFE_TIME.
    /// </summary>
    private static readonly CustomEase FADE_CURVE = CreateFadeCurve();
    private Vector2 spd_;
    private Vector2 dist_;
    private float gravity_;
    private float currTime_;
    private GraphicSceneObject gfxObj_;

    public GraphicFader( Graphic graphic, SceneType sceneType ) :
			this( graphic, sceneType, 20.0f )
		{}

    public GraphicFader( Graphic graphic, SceneType sceneType, float speed )
		{
      gfxObj_ = new GraphicSceneObject( graphic, sceneType, ZGroup.OVERLAY );
      SceneMgr.Instance.addSceneObject( gfxObj_ );
      gfxObj_.setAlpha( FADE_CURVE.getValue( 0.0f ) );
      // With the default speed of 20, an update of 0.1 moves the graphic 2 units toward negative
      // y.
      spd_ = new Vector2( 0.0f, -speed );
      dist_ = new Vector2();
      gravity_ = 0.0f;
      currTime_ = 0.0f;
		}

    // Enable to fade on wary directions
    public GraphicFader( Graphic graphic, SceneType sceneType, float initialSpd, float gravity )
		{
      gfxObj_ = new GraphicSceneObject( graphic, sceneType, ZGroup.OVERLAY );
      SceneMgr.Instance.addSceneObject( gfxObj_ );
      gfxObj_.setAlpha( FADE_CURVE.getValue( 0.0f ) );
      dist_ = new Vector2();
      // The starting velocity points toward negative y and is turned by a random amount between
      // -45 and 45, so each fader drifts along its own direction.
      spd_ = Vector2Util.RotateCopy( new Vector2( 0.0f, -initialSpd ), RandomMgr.Instance.
        randFloatBetween( -45.0f, 45.0f ) );
      // Kept as given so a positive gravity argument pulls toward positive y, against the initial
      // upward speed.
      gravity_ = gravity;
      currTime_ = 0.0f;
		}
    
    private static CustomEase CreateFadeCurve()
    {
      Vector2 p0 = new Vector2( 0.0f, 0.0f ), p1 = new Vector2( 0.25f, 1.0f ), p2 = new Vector2( 1.0f, 0.0f );
      CustomEase ease = new CustomEase( p0, p1, new Vector2[] { p2 } );
      return ease;
    }

    public void update( float elapsedTime )
		{
      currTime_ += elapsedTime;
      // Y axis
      spd_.y += gravity_ * elapsedTime;
      // Speed changes before the step is taken, and dist_ holds only this frame's displacement,
      // not a running total.
      dist_.x = spd_.x * elapsedTime;
      dist_.y = spd_.y * elapsedTime;
      // Move
      gfxObj_.move( dist_ );
      // Fade
      float currAlpha = FADE_CURVE.getValue( currTime_ / LIFE_TIME );
      gfxObj_.setAlpha( currAlpha );
		}

    public bool doneUpdating()
		{
      // Becomes true on the first update whose accumulated time reaches 1.5.
      return currTime_ >= LIFE_TIME;
		}

    public void free()
		{
      gfxObj_.free();
		}
  }
}
