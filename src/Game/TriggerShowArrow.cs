/*
 * Shows guidance arrows for a configured target between a show event and a hide event. listen
 * subscribes onShow and onHide to the game's events. onShow adds arrows at once for fixed UI and
 * map positions; for the ENERGY target it instead subscribes to each spawned energy and adds an
 * arrow when that energy arrives with triggered set. Arrow ids live in arrowIds_ or, per energy,
 * in arrowMap_. A matching hide event, or a clicked and triggered consumption, unsubscribes
 * everything and clears the arrows in arrowIds_, and free does the same teardown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Game {

  /// <summary>
  /// Triggers the showing of an arrow ui that points to something.
  /// </summary>
  public class TriggerShowArrow : Trigger {
    /// <summary>
    /// Half the side of the square drawn around point-like targets, which gives a 30 by 30 box
    /// centred on the point.
    /// </summary>
    static float ICON_RADIUS = 15f;
    /// <summary>
    /// Left at its default of 0 here, so onEnergyArrived adds arrows once showCount_ is at least 1,
    /// which the spawn of any tracked energy already ensures.
    /// </summary>
    static int ENERGY_SKIP_COUNT;

    ArrowTargetType targetType_;
    /// <summary>
    /// Arrow ids kept per energy, so a single arrow can be cleared when its energy leaves; kept
    /// apart from arrowIds_, which onHide clears all at once.
    /// </summary>
    Dictionary<Energy, UiId> arrowMap_ = new Dictionary<Energy, UiId>();
    List<UiId> arrowIds_ = new List<UiId>();
    /// <summary>
    /// Energies whose arrived and consumed listeners this trigger has added, kept so the listeners
    /// can be removed later.
    /// </summary>
    List<Energy> energies_ = new List<Energy>();
    private EventDescriptor show_;
    private EventDescriptor hide_;
    /// <summary>
    /// Counts the energy spawns seen since listen; it is compared against ENERGY_SKIP_COUNT.
    /// </summary>
    private int showCount_;
    private float duration_;

    public TriggerShowArrow(ArrowTargetType target,
                            EventDescriptor show,
                            EventDescriptor hide,
                            float showDuration) {
      targetType_ = target;
      // The descriptors are cloned so that each trigger, including those made by Clone, works on
      // its own copies.
      show_ = show.Clone() as EventDescriptor;
      hide_ = hide.Clone() as EventDescriptor;
      duration_ = showDuration;
    }

    public override void listen() {
      Game game = GameMgr.Instance.getGame();
      // Both handlers stay registered until onHide or free removes them, so a trigger needs
      // another call to listen before it reacts again.
      game.addEventListener(show_.getTypes(), onShow);
      game.addEventListener(hide_.getTypes(), onHide);
      showCount_ = 0;
    }
    void onShow(GameEvent e) {
      // Events of a listened type that fail the descriptor's match are ignored.
      if (!show_.matches(e)) {
        return;
      }
      // No arrow is shown here for energies; the energy is tracked, and its arrow waits for the
      // arrival callback.
      if (targetType_ == ArrowTargetType.ENERGY) {
        var spawnEvent = e as EventEnergySpawn;
        var energy = spawnEvent.getEnergy();
        energy.addArrivedListener(onEnergyArrived);
        energy.addConsumedListener(onEnergyConsumed);
        energies_.Add(energy);
        showCount_++;
      } else if (targetType_ == ArrowTargetType.POINT_OF_INTEREST) {
        Math.AABBox bounds = new Math.AABBox();
        GameMap map = GameMgr.Instance.getGameMap();
        List<Vector2> pois = map.getMapObjectPositions(MapObjectType.POINT_OF_INTEREST);
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        // Each point of interest gets its own arrow and id, and onHide clears all of them
        // together.
        for (int i = 0, len = pois.Count; i < len; i++) {
          Vector2 poi = pois[i];
          bounds.reset(poi.x - ICON_RADIUS, poi.x + ICON_RADIUS, poi.y - ICON_RADIUS, poi.y + ICON_RADIUS);
          UiId id = uiMgr.showArrow(bounds, Scene.SceneType.COMBAT,
                                    WindowPositions.TOP, duration_);
          arrowIds_.Add(id);
        }
      } else {
        Math.AABBox bounds = new Math.AABBox();
        // These defaults hold unless a branch below overrides them; the base and shield targets
        // switch to the combat scene.
        WindowPositions pos = WindowPositions.ANY_POSITION;
        Scene.SceneType sceneType = Scene.SceneType.OVERLAY;
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        if (targetType_ == ArrowTargetType.BASE) {
          sceneType = Scene.SceneType.COMBAT;
          GameMap map = GameMgr.Instance.getGameMap();
          Base b = map.getBaseRef();
          bounds = b.getBounds();
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.SHIELD) {
          sceneType = Scene.SceneType.COMBAT;
          GameMap map = GameMgr.Instance.getGameMap();
          Base b = map.getBaseRef();
          bounds = b.getShieldBounds();
          pos = WindowPositions.RIGHT;
        } else if (targetType_ == ArrowTargetType.TOWER_BTN_1) {
          bounds = uiMgr.getTowerBtnBounds(0);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.TOWER_BTN_2) {
          bounds = uiMgr.getTowerBtnBounds(1);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.TOWER_BTN_3) {
          bounds = uiMgr.getTowerBtnBounds(2);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.TOWER_BTN_4) {
          bounds = uiMgr.getTowerBtnBounds(3);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.TOWER_BTN_5) {
          bounds = uiMgr.getTowerBtnBounds(4);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.TOWER_BTN_6) {
          bounds = uiMgr.getTowerBtnBounds(5);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.WORKER_BTN) {
          bounds = uiMgr.getWorkerBtnBounds();
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.ENERGY_ICON) {
          // Point targets get a square of ICON_RADIUS around the reported position; e.g. a point
          // at (100, 40) gives x from 85 to 115 and y from 25 to 55.
          Vector2 p = uiMgr.getEnergyIconPos();
          bounds.reset(p.x - ICON_RADIUS, p.x + ICON_RADIUS, p.y - ICON_RADIUS, p.y + ICON_RADIUS);
          pos = WindowPositions.BOTTOM;
        } else if (targetType_ == ArrowTargetType.ENERGY_TEXT) {
          Vector2 p = uiMgr.getEnergyTextPos();
          bounds.reset(p.x - ICON_RADIUS, p.x + ICON_RADIUS, p.y - ICON_RADIUS, p.y + ICON_RADIUS);
          pos = WindowPositions.BOTTOM;
        } else if (targetType_ == ArrowTargetType.MINERAL_ICON) {
          Vector2 p = uiMgr.getMineralIconPos();
          bounds.reset(p.x - ICON_RADIUS, p.x + ICON_RADIUS, p.y - ICON_RADIUS, p.y + ICON_RADIUS);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.MINERAL_TEXT) {
          Vector2 p = uiMgr.getMineralTextPos();
          bounds.reset(p.x - ICON_RADIUS, p.x + ICON_RADIUS, p.y - ICON_RADIUS, p.y + ICON_RADIUS);
          pos = WindowPositions.TOP;
        } else if (targetType_ == ArrowTargetType.WAVE_BTN) {
          bounds = uiMgr.getStartBtnBounds();
          pos = WindowPositions.ANY_POSITION;
        }

        UiId id = uiMgr.showArrow(bounds, sceneType, pos, duration_);
        arrowIds_.Add(id);
      }
    }
    /// <summary>
    /// Called by an energy when it arrives; triggered decides between adding an arrow and dropping
    /// the energy from tracking.
    /// </summary>
    void onEnergyArrived(Energy energy, bool triggered) {
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      if (triggered) {
        if (showCount_ > ENERGY_SKIP_COUNT) {
          Vector2 pos = energy.getPosition();
          Math.AABBox bounds = new Math.AABBox(pos.x - Energy.ENERGY_RADIUS, pos.x + Energy.ENERGY_RADIUS,
                                               pos.y - Energy.ENERGY_RADIUS, pos.y + Energy.ENERGY_RADIUS);
          UiId id = uiMgr.showArrow(bounds, Scene.SceneType.COMBAT, WindowPositions.ANY_POSITION, duration_);
          // Dictionary.Add throws if this energy already has an entry, so each energy holds at
          // most one arrow here.
          arrowMap_.Add(energy, id);
        }
      } else {
        // An energy that arrives without triggering is no longer tracked, and any arrow it had is
        // cleared at once.
        int index = energies_.IndexOf(energy);
        if (index >= 0) {
          NavPathUtil.RemoveAtWithLastSwap(energies_, index);
          UiId id;
          // TryGetValue leaves id at its default when the energy has no entry, so the null check
          // skips the clearing.
          arrowMap_.TryGetValue(energy, out id);
          if (id != null) {
            arrowMap_.Remove(energy);
            uiMgr.clearInfo(id);
          }
        }
      }
    }
    void onEnergyConsumed(Energy energy, bool clicked, bool triggered) {
      // A clicked, triggered consumption ends the whole sequence: per-energy arrows move into
      // arrowIds_ so onHide clears them, every tracked energy is unsubscribed, and onHide runs
      // without an event, which skips the hide check.
      if (triggered && clicked) {
        arrowIds_.AddRange(new List<UiId>(arrowMap_.Values));
        arrowMap_.Clear();
        for (int i = 0, len = energies_.Count; i < len; i++) {
          energy = energies_[i];
          energy.removeArrivedListener(onEnergyArrived);
          energy.removeConsumedListener(onEnergyConsumed);
        }
        energies_.Clear();
        onHide();
      } else {
        // Otherwise only this energy is dropped, the same way as on an arrival without triggering.
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        int index = energies_.IndexOf(energy);
        if (index >= 0) {
          NavPathUtil.RemoveAtWithLastSwap(energies_, index);
          UiId id;
          arrowMap_.TryGetValue(energy, out id);
          if (id != null) {
            arrowMap_.Remove(energy);
            uiMgr.clearInfo(id);
          }
        }
      }
    }
    void onHide() {
      onHide(null);
    }
    void onHide(GameEvent e) {
      // A null event means a forced hide from onEnergyConsumed; a real event must match hide_.
      if (e != null) {
        if (!hide_.matches(e)) {
          return;
        }
      }
      Game game = GameMgr.Instance.getGame();
      // With both listeners removed, no more arrows appear until listen is called again.
      game.removeEventListener(hide_.getTypes(), onHide);
      game.removeEventListener(show_.getTypes(), onShow);
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      for (int i = 0, len = arrowIds_.Count; i < len; i++) {
        UiId id = arrowIds_[i];
        uiMgr.clearInfo(id);
      }
      arrowIds_.Clear();
    }
    public override void update(float elapsedTime) { }
    /// <summary>
    /// Copies only the configuration; arrows, tracked energies and the count start empty in the new
    /// trigger.
    /// </summary>
    public override object Clone() {
      TriggerShowArrow t = new TriggerShowArrow(targetType_, show_, hide_, duration_);
      return t;
    }
    public override void free() {
      // Per-energy arrows are merged into arrowIds_ so the loop below clears them along with the
      // rest.
      arrowIds_.AddRange(new List<UiId>(arrowMap_.Values));
      arrowMap_.Clear();
      int iLen = energies_.Count;
      for (int i = 0; i < iLen; i++) {
        Energy energy = energies_[i];
        energy.removeArrivedListener(onEnergyArrived);
        energy.removeConsumedListener(onEnergyConsumed);
      }

      Game game = GameMgr.Instance.getGame();
      game.removeEventListener(show_.getTypes(), onShow);
      game.removeEventListener(hide_.getTypes(), onHide);
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      iLen = arrowIds_.Count;
      for (int i = 0; i < iLen; i++) {
        UiId id = arrowIds_[i];
        uiMgr.clearInfo(id);
      }
    }

    public static TriggerShowArrow Parse(string value) {
      var xmlDoc = new XmlDocument();
      xmlDoc.LoadXml(value);
      // Attributes are read from the document's first node, so the element must come first, with
      // no XML declaration ahead of it.
      XmlNode node = xmlDoc.FirstChild;
      XmlAttribute targetAttr = node.Attributes["Target"];
      XmlAttribute showAttr   = node.Attributes["Show"];
      XmlAttribute hideAttr   = node.Attributes["Hide"];
      XmlAttribute showDurationAttr = node.Attributes["ShowDuration"];

      // Missing attributes fall back to ArrowTargetType.SIZE, EventDescriptorNever.DEFAULT or a
      // duration of 100000000; ShowDuration is parsed as uint, so negative or fractional text
      // throws.
      ArrowTargetType target = targetAttr != null ? ArrowTargetType.Parse(targetAttr.Value) : ArrowTargetType.SIZE;
      EventDescriptor show   = showAttr   != null ? EventDescriptor.Parse(showAttr.Value)   : EventDescriptorNever.DEFAULT;
      EventDescriptor hide   = hideAttr   != null ? EventDescriptor.Parse(hideAttr.Value)   : EventDescriptorNever.DEFAULT;
      float showDuration     = showDurationAttr != null ? uint.Parse(showDurationAttr.Value) : 100000000u;

      return new TriggerShowArrow(target, show, hide, showDuration);
    }
  } // end class TriggerShowArrow
} // end namespace Game
