/*
 * Describes one clickable or hoverable region. It holds a collision shape, a draw-order key
 * (zGroup_, z_, t_), an input-group bitmask, a propagate_ flag, and seven optional callbacks.
 * InteractionSystem reads these fields directly to filter, sort and notify objects.
 * CompareInteractiveObjects defines the top-first order, and collidesWithMouse re-tests one object
 * against the pointer. Removal goes through removeFromBroadphase, which also tells the owning
 * system so that later events skip the object.
 */
using UnityEngine;
using System;
using Collision;
using Util;
using Math;
using Scene;

namespace Input {
  public class InteractiveObject : CollidableObject<InteractiveObject> {

    internal ZGroup zGroup_;
    /// <summary>
    /// Order within a zGroup_; larger values sort first.
    /// </summary>
    internal int z_;
    internal int t_; // t-index, used to resolve ties in z_
    internal SceneType sType_;
    /// <summary>
    /// Any callback may be null; InteractionSystem checks each one before invoking it.
    /// </summary>
    internal Action onClick_;
    internal Action onHover_;
    internal Action onHoverOut_;
    internal Action onDown_;
    internal Action onDownOut_;
    internal Action onReleased_;
    internal Action onReleasedOut_;
    /// <summary>
    /// When false, gathering stops at this object, so objects sorted beneath it, or in viewports
    /// searched later, are not engaged.
    /// </summary>
    internal bool propagate_;
    /// <summary>
    /// Tested against the active group's flag during gathering; a value of zero means the object is
    /// never gathered.
    /// </summary>
    internal uint inputGroups_;
    /// <summary>
    /// Set by addInteractiveObject; it stays null for objects never added, such as clones.
    /// </summary>
    internal InteractionSystem system_;

    /// <summary>
    /// Forwards to the thirteen-argument constructor, with every callback except onClick set to
    /// null.
    /// </summary>
    public InteractiveObject( CollisionShape shape
                            , SceneType sceneType
                            , ZGroup zGroup
                            , int z
                            , uint inputGroups
                            , bool propagate
                            , Action onClick
                            ) : this( shape
                                    , sceneType
                                    , zGroup
                                    , z
                                    , inputGroups
                                    , propagate
                                    , onClick
                                    , null
                                    , null
                                    , null
                                    , null
                                    , null
                                    , null
                                    ) { }

    /// <summary>
    /// Each overload in this chain takes one more callback in a fixed order: click, hover,
    /// hover-out, down, down-out, released, released-out. To set a later callback, callers must
    /// pass the earlier ones, possibly as null.
    /// </summary>
    public InteractiveObject( CollisionShape shape
                            , SceneType sceneType
                            , ZGroup zGroup
                            , int z
                            , uint inputGroups
                            , bool propagate
                            , Action onClick
                            , Action onHover
                            ) : this( shape
                                    , sceneType
                                    , zGroup
                                    , z
                                    , inputGroups
                                    , propagate
                                    , onClick
                                    , onHover
                                    , null
                                    , null
                                    , null
                                    , null
                                    , null
                                    ) { }

    public InteractiveObject( CollisionShape shape
                            , SceneType sceneType
                            , ZGroup zGroup
                            , int z
                            , uint inputGroups
                            , bool propagate
                            , Action onClick
                            , Action onHover
                            , Action onHoverOut
                            ) : this( shape
                                    , sceneType
                                    , zGroup
                                    , z
                                    , inputGroups
                                    , propagate
                                    , onClick
                                    , onHover
                                    , onHoverOut
                                    , null
                                    , null
                                    , null
                                    , null
                                    ) { }

    public InteractiveObject( CollisionShape shape
                            , SceneType sceneType
                            , ZGroup zGroup
                            , int z
                            , uint inputGroups
                            , bool propagate
                            , Action onClick
                            , Action onHover
                            , Action onHoverOut
                            , Action onDown
                            ) : this( shape
                                    , sceneType
                                    , zGroup
                                    , z
                                    , inputGroups
                                    , propagate
                                    , onClick
                                    , onHover
                                    , onHoverOut
                                    , onDown
                                    , null
                                    , null
                                    , null
                                    ) { }

    public InteractiveObject( CollisionShape shape
                            , SceneType sceneType
                            , ZGroup zGroup
                            , int z
                            , uint inputGroups
                            , bool propagate
                            , Action onClick
                            , Action onHover
                            , Action onHoverOut
                            , Action onDown
                            , Action onDownOut
                            ) : this( shape
                                    , sceneType
                                    , zGroup
                                    , z
                                    , inputGroups
                                    , propagate
                                    , onClick
                                    , onHover
                                    , onHoverOut
                                    , onDown
                                    , onDownOut
                                    , null
                                    , null
                                    ) { }

    public InteractiveObject( CollisionShape shape
                            , SceneType sceneType
                            , ZGroup zGroup
                            , int z
                            , uint inputGroups
                            , bool propagate
                            , Action onClick
                            , Action onHover
                            , Action onHoverOut
                            , Action onDown
                            , Action onDownOut
                            , Action onReleased
                            ) : this( shape
                                    , sceneType
                                    , zGroup
                                    , z
                                    , inputGroups
                                    , propagate
                                    , onClick
                                    , onHover
                                    , onHoverOut
                                    , onDown
                                    , onDownOut
                                    , onReleased
                                    , null
                                    ) { }

    /// <summary>
    /// Registers the object nowhere. It becomes interactive only once addInteractiveObject puts it
    /// in the tree for sceneType, and until then t_ stays 0.
    /// </summary>
    public InteractiveObject( CollisionShape shape
                            , SceneType sceneType
                            , ZGroup zGroup
                            , int z
                            , uint inputGroups
                            , bool propagate
                            , Action onClick
                            , Action onHover
                            , Action onHoverOut
                            , Action onDown
                            , Action onDownOut
                            , Action onReleased
                            , Action onReleasedOut
                            ) : base(shape) {

      zGroup_ = zGroup;
      z_ = z;
      sType_ = sceneType;
      propagate_ = propagate;
      onClick_ = onClick;
      onHover_ = onHover;
      onHoverOut_ = onHoverOut;
      onDown_ = onDown;
      onDownOut_ = onDownOut;
      onReleased_ = onReleased;
      onReleasedOut_ = onReleasedOut;
      inputGroups_ = inputGroups;
    }

    /// <summary>
    /// A process-wide counter shared by all objects and systems. Each assignment takes the next
    /// value, so a later addition or reorder wins ties.
    /// </summary>
    internal static int NextTIndex = 0;
    /// <summary>
    /// Orders for a descending sort: higher zGroup_ first, then higher z_, then higher t_. For
    /// example, lhs z_ 5 against rhs z_ 2 in the same group returns 2 - 5 = -3, so lhs sorts ahead.
    /// Only the sign of the result matters.
    /// </summary>
    internal static int CompareInteractiveObjects( InteractiveObject lhs
                                                 , InteractiveObject rhs) {
      if (lhs.zGroup_ != rhs.zGroup_) {
        return (int)rhs.zGroup_ - (int)lhs.zGroup_;
      }
      else if (lhs.z_ != rhs.z_) {
        return rhs.z_ - lhs.z_;
      }
      else {
        return rhs.t_ - lhs.t_;
      }
    }

    /// <summary>
    /// Tries each viewport that shows this object's scene, in the order getViewportTypes returns
    /// them. It returns true at the first viewport whose mapped mouse point hits the shape, and
    /// false if the pointer is in none of them or the list is empty. Unlike gathering, this test
    /// checks neither viewport visibility nor input groups.
    /// </summary>
    internal bool collidesWithMouse(Vector2 mousePos) {
      var collides = false;

      var viewTypes = sType_.getViewportTypes();
      for (int i = 0, e = viewTypes.Count; i < e; ++i) {
        var vType = viewTypes[i];

        var insideViewport = SceneMgr.Instance.isInsideViewport(
          mousePos,
          vType);
        if (!insideViewport) {
          continue;
        }

        // map mousePos_ to viewport coordinates
        var viewportMousePos = SceneMgr.Instance.toViewportSpace(
          mousePos,
          vType
          );

        // move zone to mouse for check
        MouseZone.moveTo(viewportMousePos);

        // MouseZone is a single static point shared by every instance and moved before each test,
        // so its position is meaningful only right after the move.
        collides = collidesWithShape(MouseZone);
        if (!collides) {
          continue;
        }

        break;
      }

      return collides;
    }

    /// <summary>
    /// Affects only future gathers; objects already engaged keep their place until a handler drops
    /// them.
    /// </summary>
    public void setPropagate(bool propagate) {
      this.propagate_ = propagate;
    }

    /// <summary>
    /// Replaces the delegate outright; passing null turns that event off.
    /// </summary>
    public void setOnClick(Action callback) {
      this.onClick_ = callback;
    }

    public void setOnHover(Action callback) {
      this.onHover_ = callback;
    }

    public void setOnHoverOut(Action callback) {
      this.onHoverOut_ = callback;
    }

    public void setOnDown(Action callback) {
      this.onDown_ = callback;
    }

    public void setOnDownOut(Action callback) {
      this.onDownOut_ = callback;
    }

    public void setOnReleased(Action callback) {
      this.onReleased_ = callback;
    }

    public void setOnReleasedOut(Action callback) {
      this.onReleasedOut_ = callback;
    }

    /// <summary>
    /// New groups apply only at the next gather; the down and release re-tests ignore groups.
    /// </summary>
    public void setInputGroups(uint groups) {
      this.inputGroups_ = groups;
    }

    /// <summary>
    /// Taking a new t_ makes this object the topmost among those with the same zGroup_ and z_, even
    /// if z is unchanged.
    /// </summary>
    public void setZIndex(int z) {
      this.z_ = z;
      this.t_ = InteractiveObject.NextTIndex++;
    }

    /// <summary>
    /// Refreshes t_ the same way setZIndex does, for the same tie-break effect.
    /// </summary>
    public void setZGroup(ZGroup zGroup) {
      this.zGroup_ = zGroup;
      this.t_ = InteractiveObject.NextTIndex++;
    }

    public ZGroup getZGroup() {
      return this.zGroup_;
    }

    public int getZIndex() {
      return this.z_;
    }

    public SceneType getSceneType() {
      return this.sType_;
    }

    /// <summary>
    /// Does nothing when the object is not in a tree, so repeated calls add no duplicate limbo
    /// entries. It relies on system_ having been set by addInteractiveObject.
    /// </summary>
    public override void removeFromBroadphase() {
      var inBroadphase = this.inBroadphase();
      if (inBroadphase) {
        system_.flagForRemoval(this);
        base.removeFromBroadphase();
      }
    }

    /// <summary>
    /// Builds an unregistered copy that reuses the shape from getShape and the same delegates. t_
    /// and system_ are not carried over, so the copy needs addInteractiveObject before it receives
    /// input.
    /// </summary>
    public object Clone() {
      var shape = this.getShape();
      var interactiveObject = new InteractiveObject(
        shape,
        this.sType_,
        this.zGroup_,
        this.z_,
        this.inputGroups_,
        this.propagate_,
        this.onClick_,
        this.onHover_,
        this.onHoverOut_,
        this.onDown_,
        this.onDownOut_,
        this.onReleased_,
        this.onReleasedOut_
      );
      return interactiveObject;
    }

    /// <summary>
    /// Separate from InteractionSystem.mouseZone_; only collidesWithMouse moves it.
    /// </summary>
    private static readonly CollisionPoint MouseZone =
      new CollisionPoint(Vector2Util.ZERO);

  } // class InteractiveObject

} // namespace Input
