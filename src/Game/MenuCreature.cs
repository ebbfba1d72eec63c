/*
 * Runs a menu-screen creature that walks from a spawn point toward a target, can be clicked or
 * hit, and fades out when it dies. Each instance registers in a static list, so callers can find a
 * creature inside an area or one that a tracker follows. Its update is a state machine: WALKING
 * moves along an axis and turns diagonal near the target, KNOCKBACKED slides to a pushed position,
 * and DYING fades until doneUpdating reports finished. Death and free notify listeners once, and
 * teleport effects, ragdoll particles and swarmlings go to the limbo manager.
 */
using System.Collections.Generic;

using UnityEngine;

using Collision;
using Gfx;
using Glitch;
using Input;
using Math;
using Ragdoll;
using Scene;
using Util;

namespace Game {
public class MenuCreature
    : IUpdatedConditional, ITargetable {
  
  /// <summary>
  /// For creatures that cannot fly, horz picks the axis of straight travel. Leaving lifeBounds
  /// kills the creature. A random offset of up to 8 units per axis separates the drawn position
  /// from the logical one.
  /// </summary>
  public MenuCreature(Vector2 spawnPos, Vector2 targetPos, bool horz,
      AABBox lifeBounds,
      CreatureType type,
      Limbo.LimboMgr limboMgrRef) {
    
    type_ = type;
    state_ = CreatureState.WALKING;

    pos_.x = spawnPos.x;
    pos_.y = spawnPos.y;
    limboMgrRef_ = limboMgrRef;

    this.targetPos_.x = targetPos.x;
    this.targetPos_.y = targetPos.y;
    this.horz_ = horz;
    this.lifeBounds_ = lifeBounds;

    var delta = (targetPos - spawnPos);
    float variance = 8f;
    this.offset_.x = RandomMgr.Instance.randFloatBetween(-variance, variance);
    this.offset_.y = RandomMgr.Instance.randFloatBetween(-variance, variance);
    this.gfxPos_ = this.pos_ + this.offset_;
    
    // The shared static Circle is reset to this creature's position with radius size + 7 (size 10
    // gives 17) before it is passed to the InteractiveObject.
    Circle.reset(pos_, type_.getSize() + 7f);
    interObj_ = new InteractiveObject(
        (CollisionShape)Circle,
        SceneType.MENU,
        ZGroup.UNITS,
        (int)pos_.y,
        InputGroup.MAIN_MENU.flag_,
        false,
        onClick);
    InputMgr.Instance.addInteractiveObject(interObj_);
    Graphic gr = type.getGraphic();
    gfxObj_ = new GraphicSceneObject(gr,
        SceneType.MENU,
        this.gfxPos_,
        ZGroup.UNITS, gfxPos_.y);
    SceneMgr.Instance.addSceneObject(gfxObj_);
    
    gr.free();
    
    // Walkers face their initial direction at once; flyers keep the graphic's default orientation.
    if (!type.getCanFly()) {
      gfxObj_.setOrientation(Vector2Util.GetOrientation(delta));
    }
    
    
    

    // Teleporters start their timer at a random point in [0, 2.5] seconds, so their first teleport
    // comes after 5 to 7.5 seconds.
    if (type.getCanTeleport()) {
      this.timeSinceTele_ = RandomMgr.Instance.randFloatUpto(TELEPORT_START_DELAY);
    }
    else { 
      this.timeSinceTele_ = 0f;
    }
    knockbackSpd_ = KNOCKBACK_SPD;
    spd_ = 0f;
    // The shield starts active only for types that can shield. While it is active, the first click
    // removes the shield instead of killing the creature.
    shieldObj_ = new Shield(
        pos_,
        (int)this.type_.getSize(),
        0f,
        SceneType.MENU, // sceneType
        limboMgrRef, // limboMgr
        ZGroup.SHIELDS, // shieldZoffset
        ZGroup.SHIELDS, // haloZOffset
        false, // haloFx
        false, // shieldBase
        false, // ragdollObstacle
        1f, // haloScaleRatio
        1f, // thickness
        type_.getCanShield() // active
    );
     
    this.diag_ = false;

 
    // distToDiag_ is a random 35% to 80% of the starting distance. For example, 200 units at 0.5
    // gives 100, and once within that distance the walker may switch to diagonal travel.
    this.moveSpd_ = type_.getMoveSpd();
    var deltaMag = delta.magnitude;
    var tempDelta = delta;
    tempDelta.Normalize();
    float rand = RandomMgr.Instance.randFloatBetween(0.35f, 0.8f);
    this.distToDiag_ = rand * deltaMag;
    
    subscribe();
  }

  private bool subscribed_;
  
  private CreatureType type_;
  private CreatureState state_;
  
  /// <summary>
  /// Every subscribed creature. The lookup helpers scan it in order and return the first match.
  /// </summary>
  internal static readonly List<MenuCreature> SubscribedList =
      new List<MenuCreature>();

  private InteractiveObject interObj_;
  private GraphicSceneObject gfxObj_;
  private Shield shieldObj_;

  private Vector2 pos_;
  private Vector2 offset_;
  
  private Vector2 gfxPos_;
  private Vector2 targetPos_;

  /// <summary>
  /// Logical position where the knockback slide ends.
  /// </summary>
  private Vector2 knockbackPos_;

  private Vector2 knockbackDist_;

  private AABBox lifeBounds_;

  // weak refs:
  private Limbo.LimboMgr limboMgrRef_;
  
  private float knockbackSpd_;
  private float spd_;
  private float distToDiag_;
  private bool diag_;
  private bool horz_;

  private float moveSpd_;
  private float timeSinceTele_;

  /// <summary>
  /// Matches on the drawn position, which must also lie within the menu viewport. Returns null when
  /// no creature matches.
  /// </summary>
  public static MenuCreature GetCreatureInArea(IArea area) {
    for (int i = 0, icapacity = SubscribedList.Count; i < icapacity; ++i) {
      var creature = SubscribedList[i];
      var vpDims = ViewportType.MENU.getDims();
      if (area.containsPos(creature.gfxPos_)
        && vpDims.containsPos(creature.gfxPos_)) {

        return creature;
      }
    }

    return null;
  }
  
  public static MenuCreature GetTrackedCreature(ITracker tracker) {
    for (int i = 0, icapacity = SubscribedList.Count; i < icapacity; ++i) {
      var creature = SubscribedList[i];
      if (tracker.isTracking(creature)) {
        return creature;
      }
    }

    return null;
  }

  public void hit() {
    onClick();
  }

  /// <summary>
  /// With an active shield, a click only strips the shield. Otherwise the creature dies and leaves
  /// a ragdoll particle at its drawn position. A SWARM also spawns four swarmlings at its logical
  /// position with the same target, each knocked back twice the swarm's size away.
  /// </summary>
  private void onClick() {
    if (shieldObj_.isActive()) {
      shieldObj_.deactivate();
    }
    else {
      die();
      gfxPos_ = pos_ + offset_;
      var rpobj = RagdollMgr.Instance.createRagdollParticleObject(type_.getRagdollType(), gfxPos_);
      limboMgrRef_.sendFinishableObj(rpobj);

      if (type_ == CreatureType.SWARM) {
        var deltaDist = new Vector2(type_.getSize() * 2f, 0f);
        float variance = 20f;
        float step = 90.0f;
        for (int i = 0; i < 4; ++i) {
          // Each angle is 20 + 90*i, plus or minus up to 20. Each call rotates the previous
          // vector, so rotations accumulate across the four swarmlings.
          float angle = variance + step * i + RandomMgr.Instance.randFloatBetween(-variance, variance);
          deltaDist = Vector2Util.RotateCopy(deltaDist, angle);
          
          var swarmling = new MenuCreature(pos_, targetPos_, horz_, lifeBounds_, CreatureType.SWARMLING, limboMgrRef_);
          swarmling.knockback(deltaDist);
          limboMgrRef_.sendUpdatedObj(swarmling);
        }
      }
    }
  }

  public Vector2 getPosition() {
    return pos_ + offset_;
  }

  public bool equals(ITrackable o) {
    return o == (ITrackable)this;
  }

  /// <summary>
  /// The subscribed_ flag keeps a creature from being listed twice and ensures unsubscribe finds a
  /// valid index.
  /// </summary>
  public void subscribe() {
    if (!this.subscribed_) {
      SubscribedList.Add(this);

      this.subscribed_ = true;
    }
  }

  public void unsubscribe() {
    if (this.subscribed_) {
      int index = SubscribedList.IndexOf(this);
      NavPathUtil.RemoveAtWithLastSwap(SubscribedList, index);
      this.subscribed_ = false;
    }
  }

  public void addDeathListener(System.Action<ITargetable, bool> callback) {
    deathListeners_.Add(callback);
  }

  public void removeDeathListener(System.Action<ITargetable, bool> callback) {
    int index = deathListeners_.IndexOf(callback);
    if (index >= 0) {
      NavPathUtil.RemoveAtWithLastSwap(deathListeners_, index);
    }
  }

  private List<System.Action<ITargetable, bool>> deathListeners_ =
      new List<System.Action<ITargetable, bool>>();
  

  public void knockback(Vector2 dist) {
    // The slide target is pos_ + dist minus offset_. Restarting then stopping the graphic holds it
    // still while it slides, facing the push direction.
    knockbackPos_ = pos_ + dist - offset_;
    knockbackSpd_ = KNOCKBACK_SPD;
    this.state_ = CreatureState.KNOCKBACKED;

    var orien = Vector2Util.GetOrientation(dist);
    gfxObj_.restart();
    gfxObj_.stop();
    gfxObj_.setOrientation(orien);
  }

  /// <summary>
  /// Jumps toward the target by distance, or by the remaining gap if that is smaller; with 30 left
  /// and a distance of 50 it moves 30. A cloned graphic fades at the old spot while a
  /// TeleportAnimation tracks the creature. gfxPos_ is not updated here, so the drawn position
  /// catches up in the next WALKING update.
  /// </summary>
  public void teleport(float distance) {
    var destPos = this.targetPos_ - pos_;
    var delpos = destPos.magnitude;
    destPos.Normalize();

    if (delpos < distance) {
      distance = delpos;
    }

    var gfx = gfxObj_.Clone() as GraphicSceneObject;
    ITracker tracker = new HittableTarget((ITargetable)this);
    var anim = (new TeleportAnimation(
        this.gfxPos_, // startPos
        tracker, // target
        SceneType.MENU, //  sceneType
        ZGroup.PARTICLES, // zGroup
        type_.getDescColor(), // color
        false, // large
        limboMgrRef_)); // limboMgrRef
    
    SceneMgr.Instance.addSceneObject(gfx);

    limboMgrRef_.sendUpdatedObj(anim);
    limboMgrRef_.sendFadableObj(gfx, TeleportAnimation.FADE_OUT_TIME);

    tracker.free();

    pos_ += destPos * distance;
  }

  /// <summary>
  /// Listeners are copied and cleared before being called, so each fires once with true. Removing
  /// the input object stops the dying creature from being clicked.
  /// </summary>
  public void die() {
    this.state_ = CreatureState.DYING;
    
    InputMgr.Instance.removeInteractiveObject(interObj_);
    var deathListeners = new List<System.Action<ITargetable, bool>>();
    deathListeners.AddRange(deathListeners_);
    deathListeners_.Clear();

    for (int i = 0, icapacity = deathListeners.Count; i < icapacity; ++i) {
      var callback = deathListeners[i];
      callback(this, true);
    }

    deathListeners.Clear();

    unsubscribe();
  }

  private static readonly Collision.CollisionCircle Circle =
      new Collision.CollisionCircle(Vector2Util.ZERO, 0);

  private static readonly float TELEPORT_DISTANCE = 50f;
  private static readonly float TELEPORT_DELAY = 7.5f;
  private static readonly float TELEPORT_START_DELAY = TELEPORT_DELAY/3f;

  private static readonly float KNOCKBACK_DECEL = 250f;

  private static readonly float KNOCKBACK_SPD = 100f;
  private static readonly float KNOCKBACK_MIN_SPD = 10f;

  /// <summary>
  /// The distance needed to brake from 100 to 0 at 250 per second squared: 100*100/250*0.5 = 20.
  /// </summary>
  private static readonly float KNOCKBACK_EASE_DIST
      = KNOCKBACK_SPD*KNOCKBACK_SPD/ KNOCKBACK_DECEL * 0.5f;

  private static readonly float ACCELERATION = 100f;

  private static readonly float CREATURE_FADE_TIME = 0.35f;

  /// <summary>
  /// Caps turning at 225 per second.
  /// </summary>
  private static readonly float MAX_ROTATION = 315 - 90f;
  
  public void update(float elapsedTime) {
    // check for killed
    if (!lifeBounds_.containsPos(pos_)) {
      die();
    }

    shieldObj_.update(elapsedTime);

    // check for gfx and movement changes
    if (this.state_ == CreatureState.WALKING) {
      if (type_.getCanTeleport()) {
        this.timeSinceTele_ += elapsedTime;

        if (this.timeSinceTele_ >= TELEPORT_DELAY) {
          // float.MinValue keeps the timer from reaching the delay again, so a creature teleports
          // at most once.
          this.timeSinceTele_ = float.MinValue;
          teleport(TELEPORT_DISTANCE);
        }
      }

      
      var delta = this.targetPos_ - pos_;
      var deltaMag = delta.magnitude;

      
      if (!type_.getCanFly()) {
        // Diagonal mode starts once the creature is within distToDiag_, and only if a cross-axis
        // gap remains.
        if (!this.diag_
          && deltaMag < distToDiag_) {
          this.diag_ = horz_ && Mathf.Abs(delta.y) > 1e-06f
            || !horz_ && Mathf.Abs(delta.x) > 1e-06f;
        }

        if (this.diag_) {
          // The along-axis component is replaced by the size of the cross-axis gap, with its own
          // sign kept. Horizontal delta (30, -10) becomes (10, -10), a 45-degree heading.
          if (horz_) {
            float mag = Mathf.Abs(delta.y);
            if (delta.x > 0) {
              delta.x = mag;
            }
            else {
              delta.x = -mag;
            }
          }
          else {
            float mag = Mathf.Abs(delta.x);
            if (delta.y > 0) {
              delta.y = mag;;
            }
            else {
              delta.y = -mag;
            }
          }
        }
        else if (horz_) {
          delta.y = 0;
        }
        else {
          delta.x = 0;
        }        
      }

      deltaMag = delta.magnitude;
      delta.Normalize();
      // Speed rises by 100 per second up to moveSpd_; reaching 50 from rest takes 0.5 seconds.
      spd_ += ACCELERATION*elapsedTime;
      if (spd_ > moveSpd_) {
        spd_ = moveSpd_;
      }
      float dist = spd_ * elapsedTime;
      // Finishing a diagonal leg ends diagonal mode and continues straight, while reaching the
      // real target kills the creature. The step is clamped so it never overshoots.
      if (deltaMag <= dist) {
        if (this.diag_) {
          this.diag_ = false;
        }
        else {
          die();  
        }
        
        dist = deltaMag;
      }

      this.pos_ += delta * dist;

      
      gfxPos_ = pos_ + offset_;

      this.gfxObj_.moveTo(gfxPos_);
      this.interObj_.moveTo(gfxPos_);
      this.shieldObj_.moveTo(gfxPos_);

      if (!type_.getCanFly()) {
        var curOrien = gfxObj_.getOrientation();
        var destOrien = Vector2Util.GetOrientation(delta);

        // The turn is wrapped into -180..180 and capped each frame. Going from 350 to 10, the raw
        // -340 becomes +20, and at 0.05 seconds the cap is 11.25.
        var diff = destOrien - curOrien;

        if (diff < -180) {
          diff += 360;
        }
        else if (diff > 180) {
          diff -= 360;
        }

        var triDist = MAX_ROTATION * elapsedTime;


        if (diff > 0 && diff > triDist) {
          diff = triDist;
        }
        else if (diff < 0 && diff < -triDist) {
          diff = -triDist;
        }

        destOrien = curOrien + diff;

        gfxObj_.setOrientation(destOrien);
        shieldObj_.setOrientation(destOrien);
      }
    }
    else if (this.state_ == CreatureState.KNOCKBACKED) {
      this.knockbackDist_ = knockbackPos_ - pos_;
      float distMag = knockbackDist_.magnitude;
      knockbackDist_.Normalize();

      // The slide runs at full speed until within 20 of its end, then slows by 250 per second,
      // never below 10, so it still arrives.
      if (distMag <=  KNOCKBACK_EASE_DIST) {
        knockbackSpd_ -= KNOCKBACK_DECEL * elapsedTime;
        if (knockbackSpd_ < KNOCKBACK_MIN_SPD) {
          knockbackSpd_ = KNOCKBACK_MIN_SPD;
        }
      }
      else {
        knockbackSpd_ = KNOCKBACK_SPD;
      }
      
      float dist = this.knockbackSpd_ * elapsedTime;

      // On arrival the creature snaps to the target, resumes its animation and walks again from
      // zero speed. Flyers also reset their orientation to 0.
      if (distMag <= dist) {
        pos_ = knockbackPos_;
        this.state_ = CreatureState.WALKING;
        this.gfxObj_.resume();

        if (type_.getCanFly()) {
          this.gfxObj_.setOrientation(0f);  
        }

        spd_ = 0;
      }
      else {
        pos_ += knockbackDist_ *  dist;
      }    

      gfxPos_ = pos_ + offset_;

      this.gfxObj_.moveTo(gfxPos_);
      this.interObj_.moveTo(gfxPos_);
      this.shieldObj_.moveTo(gfxPos_);
    }
    else if (this.state_ == CreatureState.DYING) {
      float alpha = this.gfxObj_.getAlpha();
      // Alpha drops by elapsedTime/0.35, so from 1 it reaches 0 in 0.35 seconds, after which
      // doneUpdating reports true.
      alpha -= elapsedTime/CREATURE_FADE_TIME;
      this.gfxObj_.setAlpha(alpha);
      shieldObj_.setAlpha(alpha);
    }
  }



  /// <summary>
  /// WALKING and KNOCKBACKED never finish, DYING finishes once fully faded, and any other state
  /// finishes at once.
  /// </summary>
  public bool doneUpdating() {
    // will be removed when returns true
    return state_ == CreatureState.WALKING ? false
        : (state_ == CreatureState.KNOCKBACKED ? false
        : (state_ == CreatureState.DYING ? gfxObj_.getAlpha() <= 0f
        : true)); 
  }

  /// <summary>
  /// Notifies listeners with false, unlike the true sent by die. It then unsubscribes and frees the
  /// shield, the input object and the graphic.
  /// </summary>
  public void free() {
    var deathListeners = new List<System.Action<ITargetable, bool>>(deathListeners_);
    deathListeners_.Clear();

    for (int i = 0, icapacity = deathListeners.Count; i < icapacity; ++i) {
      var callback = deathListeners[i];
      callback(this, false);
    }

    unsubscribe();
    shieldObj_.free();
    interObj_.free();
    gfxObj_.free();
  }
}
}
