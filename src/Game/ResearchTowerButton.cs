/*
 * Draws one tower entry of a research window as a clickable button with the tower's graphic on it,
 * a dimming lock overlay while the tower is locked, and an animated outline while it is selected.
 * A click opens a tower info window anchored to the button. For a locked tower this is an unlock
 * window priced in player energy. Otherwise the button first asks the research window to select
 * the tower, then opens a select window. A static field tracks which button's window is open, so
 * opening one closes the previous window and hands it to the research window's limbo manager.
 */
using Gfx;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Util;
using Input;

namespace Game {
  public class ResearchTowerButton : IFreeable {

    public static readonly int BTN_WIDTH = 42;
    public static readonly int BTN_HEIGHT = 28;
    public static readonly int BTN_HALF_WIDTH = BTN_WIDTH / 2;
    public static readonly int BTN_HALF_HEIGHT = BTN_HEIGHT / 2;

    private static readonly AABBox BTN_DIMS = new AABBox(
        -BTN_HALF_WIDTH, BTN_HALF_WIDTH, -BTN_HALF_HEIGHT, BTN_HALF_HEIGHT);

    /// <summary>
    /// Shared by all instances: the one button whose info window is currently open, or null.
    /// </summary>
    private static ResearchTowerButton CurrClickedBtn;
    /// <summary>
    /// Anchor box inset 3 units from each button edge; this single static box is moved to the
    /// clicked button's position in onClick before each info window is created.
    /// </summary>
    private static AABBox ANCHOR_DIMS =
        new AABBox(-BTN_HALF_WIDTH + 3, BTN_HALF_WIDTH - 3,
                   -BTN_HALF_HEIGHT + 3, BTN_HALF_HEIGHT - 3);

    /// <summary>
    /// Lock icon offset from the button centre: with half sizes 21 and 14 this is (14, 5.5).
    /// </summary>
    private static readonly Vector2 LOCK_OFFSET =
        new Vector2(BTN_HALF_WIDTH - 7, BTN_HALF_HEIGHT - 8.5f);

    private static readonly Graphic LOCK_GRAPHIC = CreateLockGfx();

    private uint price_;
    private Button btn_;
    private GraphicSceneObject typeObj_;
    private ChipLineAnimSceneObject selectObj_;
    private GraphicSceneObject lockedObj_;
    private Vector2 pos_;
    private AABBox bounds_;
    private TowerType type_;
    private TowerInfoWindow window_;
    private bool unlocked_;
    private bool selected_;
    private ResearchWindow researchWndRef_;
    /// <summary>
    /// True from construction until close(); once false, clicks no longer open a window.
    /// </summary>
    private bool open_;

    public ResearchTowerButton(
        Vector2 pos, TowerType towerType, bool selected, AABBox displayBounds,
        ResearchWindow researchWindowRef, uint price, bool restricted) {
      this.pos_ = pos;
      this.price_ = price;
      this.type_ = towerType;
      this.selected_ = selected;
      this.unlocked_ = PlayerStats.Instance.isTowerUnlocked(towerType);
      this.researchWndRef_ = researchWindowRef;
      this.bounds_ = displayBounds;
      btn_ = new Button(
          BTN_DIMS, Graphic.DEFAULT_GFX, SceneType.WINDOWS,
          ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onClick);
      btn_.moveTo(pos_);
      // Position is read back from the button so every overlay lines up with where the button
      // actually sits.
      this.pos_ = btn_.getPosition();
      // Restricted buttons are inactive and all their overlays start hidden.
      btn_.setActive(!restricted);
      var gfx = towerType.getGraphic();
      this.typeObj_ = new GraphicSceneObject(gfx, SceneType.WINDOWS, pos_,
                                             ZGroup.OVERLAY);
      SceneMgr.Instance.addSceneObject(typeObj_);
      typeObj_.setVisible(!restricted);
      lockedObj_ = new GraphicSceneObject(LOCK_GRAPHIC, SceneType.WINDOWS,
                                          ZGroup.OVERLAY);
      lockedObj_.move(this.pos_);
      SceneMgr.Instance.addSceneObject(lockedObj_);
      lockedObj_.setVisible(!restricted && !unlocked_);
      // The outline path visits the four corners and ends on the left edge at the button's
      // vertical centre.
      this.selectObj_ = new ChipLineAnimSceneObject(
          ListUtil.Create(
              pos_ + BTN_DIMS.topLeft_,
              pos_ + BTN_DIMS.topRight_,
              pos_ + BTN_DIMS.bottomRight_,
              pos_ + BTN_DIMS.bottomLeft_,
              pos_ + new Vector2(BTN_DIMS.l_, 0)),
          3, 0,
          Base.SHIELD_GREEN, SceneType.WINDOWS, ZGroup.OVERLAY, 1);
      SceneMgr.Instance.addSceneObject(selectObj_);
      selectObj_.setVisible(!restricted && selected_);
      gfx.free();
      open_ = true;
    }

    private static Graphic CreateLockGfx() {
      Graphic lockGfx = UiButton.GetLockGfx();
      lockGfx.setScale(.75f);
      lockGfx.moveTo(LOCK_OFFSET);
      // Black panel one unit inside each edge, at 0.8 alpha, dims the tower graphic beneath the
      // lock icon.
      Graphic solid = new VectorArt(
          BTN_DIMS.l_ + 1, BTN_DIMS.r_ - 1, BTN_DIMS.t_ + 1,
          BTN_DIMS.b_ - 1, ColorUtil.BLACK, 0, ColorUtil.BLACK);
      solid.setAlpha(.8f);
      Graphic gfx = new Graphic(solid, lockGfx);
      lockGfx.free();
      solid.free();
      return gfx;
    }

    private static Graphic CreateSelectGfx() {
      Graphic gfx= new VectorArt(
          BTN_DIMS.l_, BTN_DIMS.r_, BTN_DIMS.t_,
          BTN_DIMS.b_, ColorUtil.LIGHT_GREEN, 2);
      return gfx;
    }

    private void onClick() { onClick(true); }

    private void onClick(bool playSnd) {
      // Any open window is closed first, including this button's own, so clicking the same button
      // again clears window_ and builds a fresh window.
      if (CurrClickedBtn != null) {
        CurrClickedBtn.window_.close();
        researchWndRef_.limboMgr_.sendUpdatedObj(CurrClickedBtn.window_);
        CurrClickedBtn.window_ = null;
        CurrClickedBtn = null;
      }
      if (open_ && window_ == null) {
        ANCHOR_DIMS.moveTo(pos_);
        if (!unlocked_) {
          // Example: a price of 50 with 40 energy gives canUnlock false.
          bool canUnlock = price_ <= PlayerStats.Instance.getEnergy();
          window_ = TowerInfoWindow.CreateUnlockInfoWindow(
              type_, ANCHOR_DIMS, bounds_, canUnlock, onUnlock);
          if (playSnd) {
            var snd = GameMgr.GetButtonClickSnd();
            SoundMgr.Instance.playSound(snd, 100);
          }
        } else {
          researchWndRef_.selectTower(type_);
          window_ = TowerInfoWindow.CreateSelectInfoWindow(
              type_, ANCHOR_DIMS, bounds_);
          if (playSnd) {
            var snd = TowerMgr.GetTowerEquippedSnd();
            SoundMgr.Instance.playSound(snd, 100);
          }
        }
        CurrClickedBtn = this;
      }
    }

    /// <summary>
    /// Callback from the unlock window: it spends the energy, selects the tower and hides the lock.
    /// It then calls onClick(false), which replaces the unlock window with a select window without
    /// a second click sound.
    /// </summary>
    private void onUnlock() {
      PlayerStats.Instance.unlockTower(type_);
      PlayerStats.Instance.removeEnergy(price_);
      researchWndRef_.selectTower(type_);
      lockedObj_.setVisible(false);
      unlocked_ = true;
      var snd = TowerMgr.GetTowerUnlockedSnd();
      SoundMgr.Instance.playSound(snd, 100);
      onClick(false);
    }

    internal void select() {
      if (!selected_) {
        selected_ = true;
        selectObj_.setVisible(true);
      }
    }

    internal void unselect() {
      if (selected_) {
        selected_ = false;
        selectObj_.setVisible(false);
      }
    }

    internal bool isSelected() { return selected_; }

    internal void close() {
      if (open_) {
        if (CurrClickedBtn == this) {
          CurrClickedBtn.window_.close();
          researchWndRef_.limboMgr_.sendUpdatedObj(CurrClickedBtn.window_);
          CurrClickedBtn.window_ = null;
          CurrClickedBtn = null;
        }
        open_ = false;
      }
    }

    public void setAlpha(float alpha) {
      btn_.setAlpha(alpha);
      // At alpha 0.5 the tower graphic gets 0.25 and the lock overlay about 0.71, so the lock
      // fades more slowly than the tower image.
      typeObj_.setAlpha(alpha * alpha);
      selectObj_.setAlpha(alpha);
      lockedObj_.setAlpha(Mathf.Sqrt(alpha));
    }

    public void update(float elapsedTime) {
      if (window_ != null) {
        window_.update(elapsedTime);
      }
      selectObj_.update(elapsedTime);
    }

    /// <summary>
    /// The window is freed here rather than sent to the limbo manager as close() does, and the
    /// shared field is cleared only if it points to this button.
    /// </summary>
    public void free() {
      btn_.free();
      if (window_ != null){
        window_.free();
        window_ = null;
      }
      typeObj_.free();
      selectObj_.free();
      lockedObj_.free();
      if (CurrClickedBtn == this) { CurrClickedBtn = null; }
    }

  }

}
