/*
 * Routes left-mouse and mouse-move events to interactive objects, which are kept in one collision
 * tree per scene type. Each handler first drops objects flagged for removal. It then builds
 * nextInteractiveObjs_ in one of two ways: by hit-testing the visible viewports (on press, and for
 * hover on mouse-up), or by re-testing the currently engaged objects against the pointer (on down
 * and release). Finally it fires the matching callbacks and swaps the lists, so
 * currInteractiveObjs_ holds the objects now engaged. Between handler calls nextInteractiveObjs_
 * is always left empty. The gather and limbo steps rely on that, and they share the caller's tick
 * stamp and active input group by reference.
 */
using UnityEngine;
using System.Collections.Generic;
using Collision;
using Scene;
using Util;
using Math;
using Glitch;

namespace Input {

  /// <summary>
  /// Objects join through addInteractiveObject and leave through their own removeFromBroadphase,
  /// which calls back here through the system_ link.
  /// </summary>
  public class InteractionSystem {

    /// <summary>
    /// Listeners are registered for all input groups, so group filtering happens per object in
    /// gatherOnCollision. The start position is read once here; after that only onMouseMove updates
    /// it.
    /// </summary>
    internal InteractionSystem( ConstReference<int> timeStamp
                              , ConstReference<InputGroup> activeGroup
                              , int touchHoverTicks
                              ) {
      InputMgr.Instance.addInputActionListener(
        InputAction.LEFT_MOUSE, InputState.PRESSED, InputGroup.ALL_GROUPS,
        onMousePressed
      );
      InputMgr.Instance.addInputActionListener(
        InputAction.LEFT_MOUSE, InputState.DOWN, InputGroup.ALL_GROUPS,
        onMouseDown
      );
      InputMgr.Instance.addInputActionListener(
        InputAction.LEFT_MOUSE, InputState.RELEASED, InputGroup.ALL_GROUPS,
        onMouseReleased
      );
      InputMgr.Instance.addInputActionListener(
        InputAction.LEFT_MOUSE, InputState.UP, InputGroup.ALL_GROUPS,
        onMouseUp
      );
      InputMgr.Instance.addMouseMoveListener(
        InputGroup.ALL_GROUPS,
        onMouseMove
      );
      this.touchHoverTicks_ = touchHoverTicks;
      this.timeStamp_ = timeStamp;
      this.activeGroup_ = activeGroup;
      this.mousePos_ = InputMgr.Instance.getMousePosition();
    }

    /// <summary>
    /// Used as the element factory for interactiveObjs_, which holds a tree for each scene type
    /// index.
    /// </summary>
    private static CollisionTree<InteractiveObject> CreateInterObjBroadphase() {
      // resiable = false
      return new CollisionTree<InteractiveObject>(
        false
      );
    }

    /// <summary>
    /// A press starts a fresh interaction. Hit-testing fills nextInteractiveObjs_, and engaged
    /// objects that are no longer hit get onHoverOut. After the swap, every hit object gets
    /// onClick. Clearing currInteractiveObjs_ before the swap is what leaves nextInteractiveObjs_
    /// empty for the next handler.
    /// </summary>
    private bool onMousePressed(InputAction action, InputState state) {
      clearInteractiveObjLimbo();
      gatherInteractiveObjects();

      for (int i = 0, e = currInteractiveObjs_.Count; i < e; i++) {
        var obj = currInteractiveObjs_[i];
        var objInActive = nextInteractiveObjs_.Contains(obj);
        if (!objInActive && obj.onHoverOut_ != null) {
          obj.onHoverOut_();
        }
      }
      currInteractiveObjs_.Clear();
      UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);

      // Clicks fire only after the whole hover-out pass has finished.
      for (int i = 0, e = currInteractiveObjs_.Count; i < e; i++) {
        var obj = currInteractiveObjs_[i];
        if (obj.onClick_ != null) {
          obj.onClick_();
        }
      }

      return true;
    }
    /// <summary>
    /// While the button is held, nothing new is gathered. Only objects engaged at the press are
    /// re-tested, at the last position from onMouseMove. Those still hit get onDown and stay
    /// engaged; the rest get onDownOut and are dropped. So once the pointer leaves an object, that
    /// object gets no more onDown until the next press.
    /// </summary>
    private bool onMouseDown(InputAction action, InputState state) {
      clearInteractiveObjLimbo();
      for (int i = 0, e = currInteractiveObjs_.Count; i < e; i++) {
        var obj = currInteractiveObjs_[i];

        var objInActive = obj.collidesWithMouse(mousePos_);
        if (objInActive) {
          if (obj.onDown_ != null) {
            obj.onDown_();
          }
          nextInteractiveObjs_.Add(obj);
        }
        else if (obj.onDownOut_ != null) {
          obj.onDownOut_();
        }
      }

      currInteractiveObjs_.Clear();
      UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);

      return true;
    }
    /// <summary>
    /// Narrows the engaged set the same way as onMouseDown, using the release callbacks. It then
    /// stores the current tick, which onMouseUp compares against for touch input.
    /// </summary>
    private bool onMouseReleased(InputAction action, InputState state) {
      clearInteractiveObjLimbo();
      for (int i = 0, e = currInteractiveObjs_.Count; i < e; i++) {
        var obj = currInteractiveObjs_[i];

        var objInActive = obj.collidesWithMouse(mousePos_);
        if (objInActive) {
          if (obj.onReleased_ != null) {
            obj.onReleased_();
          }
          nextInteractiveObjs_.Add(obj);
        }
        else if (obj.onReleasedOut_ != null) {
          obj.onReleasedOut_();
        }
      }

      currInteractiveObjs_.Clear();
      UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);

      timeSinceTouch_ = (int)timeStamp_;
      return true;
    }
    private bool onMouseUp(InputAction action, InputState state) {
      clearInteractiveObjLimbo();

      // don't bother re-collecting on mobile since
      // we trust what's been collected in the touch event
      if ((int)timeStamp_ - timeSinceTouch_ <= touchHoverTicks_ ||
        !EngineConstants.Instance.TOUCH_INPUT) {
        // With touch input, gathering runs only while at most touchHoverTicks_ ticks have passed
        // since the release stamp. For example, with 3 ticks and a release at 100, calls stamped
        // 100 to 103 gather. At 104 nextInteractiveObjs_ stays empty, so the touch branch gives
        // every engaged object onHoverOut.
        gatherInteractiveObjects();
      }

      // On touch, the engaged set is only ever pruned, never extended. Objects missing from the
      // fresh gather get onHoverOut and are removed in place.
      if (EngineConstants.Instance.TOUCH_INPUT) {
        var currObjCount = currInteractiveObjs_.Count;
        // The index advances only when an object is kept. RemoveAt shifts the next element into
        // slot i, and the bound shrinks to match.
        for (int i = 0; i < currObjCount;) {
          var currObj = currInteractiveObjs_[i];
          if (nextInteractiveObjs_.Contains(currObj)) {
            ++i;
            continue;
          }
          if (currObj.onHoverOut_ != null) {
            currObj.onHoverOut_();
          }
          currInteractiveObjs_.RemoveAt(i);
          --currObjCount;
        }
      }
      else {
        // With a mouse, hover is rebuilt from the hit test on every call, and the swap makes the
        // gathered set current.
        for (int i = 0, e = currInteractiveObjs_.Count; i < e; i++) {
          var obj = currInteractiveObjs_[i];
          var objInActive = nextInteractiveObjs_.Contains(obj);
          if (!objInActive && obj.onHoverOut_ != null) {
            obj.onHoverOut_();
          }
        }
        UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);
      }

      // Every engaged object gets onHover on every call, not just when hovering begins.
      for (int i = 0, e = currInteractiveObjs_.Count; i < e; i++) {
        var obj = currInteractiveObjs_[i];
        if (obj.onHover_ != null) {
          obj.onHover_();
        }
      }

      // With a mouse, this empties the previous set; with touch, it discards the gather result,
      // which served only for membership tests.
      nextInteractiveObjs_.Clear();

      return true;
    }

    /// <summary>
    /// Only stores the position; hit tests use it at the next button event.
    /// </summary>
    private bool onMouseMove(Vector2 mousePos) {
      mousePos_ = mousePos;
      return true;
    }

    /// <summary>
    /// Runs first in every handler, so objects removed since the last event get no further
    /// callbacks. Only currInteractiveObjs_ is searched, since nextInteractiveObjs_ is empty
    /// between handlers.
    /// </summary>
    private void clearInteractiveObjLimbo() {
      // search for object in the current list of interactive objects
      // if found, remove. expensive, optimize if ctd update gets pricey
      for (int i = 0; i < interactiveObjsLimbo_.Count; ++i) {
        var limboObj = interactiveObjsLimbo_[i];
        for ( int j = 0, currObjCount = currInteractiveObjs_.Count
            ; j < currObjCount
            ; ++j
            ) {
          var currObj = currInteractiveObjs_[j];
          if (currObj == limboObj) {
            currInteractiveObjs_.RemoveAt(j);
            break;
          }
        }
      }
      interactiveObjsLimbo_.Clear();
    }

    /// <summary>
    /// Walks viewport types from the highest index down and skips those that are hidden or don't
    /// contain the mouse. In each remaining viewport, candidates are sorted top-first and taken up
    /// to and including the first object whose propagate_ is false. Reaching such an object also
    /// stops the viewport search. For example, sorted hits A (propagates), B (doesn't), C yield A
    /// and B. If all three propagate, all are taken and lower viewports are searched too.
    /// </summary>
    private void gatherInteractiveObjects() {
      ViewportType vType;

      bool hasPropagate = false;
      for ( int i = (int)ViewportType.SIZE - 1
          ; i >= 0
          ; --i
          ) {
        vType = CustomEnum<ViewportType>.Typecast(i);
        if (!SceneMgr.Instance.isViewportVisible(vType)) {
          continue;
        }

        var insideViewport = SceneMgr.Instance.isInsideViewport(
          mousePos_,
          vType);
        if (!insideViewport) {
          continue;
        }

        // map mousePos_ to viewport coordinates
        viewportMousePos_ = SceneMgr.Instance.toViewportSpace(
          mousePos_,
          vType);

        // first grab objects hitting mouse zone
        mouseZone_.moveTo(viewportMousePos_);

        var sceneType = vType.getSceneType();
        var interObjsTree = interactiveObjs_[sceneType.val_];

        // Hits land in potentialInterObjs_ through gatherOnCollision, already filtered by input
        // group.
        interObjsTree.onCollisions(
          mouseZone_,
          gatherOnCollision
        );

        // sort
        potentialInterObjs_.Sort((lhs, rhs) => {
          return InteractiveObject.CompareInteractiveObjects(lhs, rhs);
        });

        // pick top of list if nonpropagate. go until non-propagate
        var potentialObjCount = potentialInterObjs_.Count;
        for (int j = 0; j < potentialObjCount; ++j) {
          var potentialObj = potentialInterObjs_[j];
          nextInteractiveObjs_.Add(potentialObj);
          if (potentialObj.propagate_ == false) {
            hasPropagate = true;
            break;
          }
        }
        // Cleared per viewport, so one viewport's candidates never enter the next viewport's sort.
        potentialInterObjs_.Clear();

        // got interactive objects, break
        if (hasPropagate) {
          break;
        }
      }
    }

    /// <summary>
    /// Keeps an object only if its group bits overlap the active flag. For example, inputGroups_
    /// 0b0110 passes with flag 0b0010 but is skipped with flag 0b1000.
    /// </summary>
    private void gatherOnCollision(InteractiveObject obj) {
      if ((obj.inputGroups_ & activeGroup_.value_.flag_) == 0) {
        return;
      }
      potentialInterObjs_.Add(obj);
    }

    /// <summary>
    /// The tree is chosen by sType_, so the scene type must be set before adding. A fresh t_ puts
    /// the object above earlier ones that have equal zGroup_ and z_. system_ is the link that
    /// removeFromBroadphase later uses.
    /// </summary>
    public void addInteractiveObject(InteractiveObject obj) {
      var interObjsTree = interactiveObjs_[obj.sType_.val_];
      obj.t_ = InteractiveObject.NextTIndex++;
      obj.system_ = this;
      interObjsTree.addObject(obj);
    }

    /// <summary>
    /// The object leaves its tree at once, but leaves the engaged list only at the next handler,
    /// through the limbo list.
    /// </summary>
    public void removeInteractiveObject(InteractiveObject obj) {
      obj.removeFromBroadphase();
    }

    internal void flagForRemoval(InteractiveObject obj) {
      interactiveObjsLimbo_.Add(obj);
    }

    private Vector2 mousePos_ = Vector2.zero;

    /// <summary>
    /// Mouse position in the space of the viewport that gather examined last.
    /// </summary>
    internal Vector2 viewportMousePos_ = Vector2.zero;

    internal List<InteractiveObject> potentialInterObjs_ =
      new List<InteractiveObject>();
    /// <summary>
    /// Indexed by SceneType.val_.
    /// </summary>
    internal List<CollisionTree<InteractiveObject>> interactiveObjs_ =
      ListUtil.Create(Scene.SceneType.SIZE.val_, CreateInterObjBroadphase);
    /// <summary>
    /// The caller owns this tick counter; it is read at release and in onMouseUp.
    /// </summary>
    private ConstReference<int> timeStamp_;

    private List<InteractiveObject> currInteractiveObjs_ =
      new List<InteractiveObject>();
    private List<InteractiveObject> nextInteractiveObjs_ =
      new List<InteractiveObject>();

    /// <summary>
    /// Objects removed from their tree since the last handler; clearInteractiveObjLimbo prunes them
    /// from currInteractiveObjs_.
    /// </summary>
    private List<InteractiveObject> interactiveObjsLimbo_ =
      new List<InteractiveObject>();

    // mutable
    internal CollisionShape mouseZone_ = new CollisionPoint(Vector2Util.ZERO);

    private ConstReference<InputGroup> activeGroup_;

    private int touchHoverTicks_;
    /// <summary>
    /// Holds the int stamp of the last release and starts at 0.
    /// </summary>
    private float timeSinceTouch_;

  } // class InteractionSystem
} // namespace Input
