/*
 * Engine state for the world map screen, held as one shared Instance. enter builds the map, camera
 * bounds, HUD buttons, trophy count, an optional end-game window and, where ads are supported, a
 * wifi counter; exit frees them. Requests from the UI (start a map, research, add wifi, main menu)
 * only set flags. update fades out first and acts on one flag once the fade completes, either
 * pushing another state over this one or replacing it. pause and resume bracket the pushed states.
 */
using UnityEngine;
using Glitch;
using Math;
using Util;
using Input;
using Collision;
using Gfx;
using Scene;
using Game;
using GameUtil;
using Ragdoll;
using Sound;

namespace Game {
   public class WorldMapState : EngineState {
      public static readonly WorldMapState Instance = new WorldMapState();

      /// <summary>
      /// Sound and music buttons are placed relative to the HUD's top-right corner, 30 units apart
      /// in x; the trophy icon and text are placed relative to its top-left corner.
      /// </summary>
      private static readonly Vector2 SOUND_BTN_OFFSET = new Vector2(-17, 15);
      private static readonly Vector2 MUSIC_BTN_OFFSET = new Vector2(-47, 15);
      private static readonly Vector2 TROPHY_ICON_OFFSET = new Vector2(17, 15);
      private static readonly Vector2 TROPHY_TXT_OFFSET = new Vector2(32, 17.5f);
      private static readonly Vector2 WIFI_OFFSET = new Vector2(0, 16);
      
      /// <summary>
      /// Set by TILDE (onCycleConsole); update then pushes the console.
      /// </summary>
      private bool toggleConsole_ = false;
      private WorldMap worldMap_;
      /// <summary>
      /// Map to start, or to preselect when enter rebuilds the world map; null leaves no selection.
      /// </summary>
      private MapData targetMapRef_ = null;
      /// <summary>
      /// Request flags set by the signal methods and startMap, consumed in update after the
      /// fade-out; enter clears them all.
      /// </summary>
      private bool startGame_ = false;
      private bool research_ = false;
      private bool mainMenu_ = false;
      private bool addWifi_ = false;

      private MusicButton musicBtn_;
      private SoundButton soundBtn_;
      private GraphicSceneObject trophyGfxObj_;
      private TextSceneObject trophyTxtObj_;
      private EndGameWindow endWindow_;
      private WifiCounter wifiCounter_;
      
      private WorldMapState() {
      }

      public void startMap(MapData mapDataRef) {
         // Where ads are supported a map costs wifi; too little wifi opens the add-wifi screen.
         if(AdMgr.Instance.isAdSupported() && PlayerStats.Instance.getWifi() < mapDataRef.getWifiCost()) {
            signalAddWifi();
            return;
         }
         // Only recorded here; wifi is deducted and play starts in update once the screen has
         // faded out.
         startGame_ = true;
         targetMapRef_ = mapDataRef;
      }

      public void signalMainMenu() {
         mainMenu_ = true;
      }

      public void signalResearch() {
         research_ = true;
      }

      public void signalAddWifi() {
         addWifi_ = true;
      }

      /// <summary>
      /// The null check makes a second call, or a call after exit, do nothing.
      /// </summary>
      public void resetWorldMap() {
         if(worldMap_ != null) {
            worldMap_.free();
            worldMap_ = null;
         }
      }

      protected override void enter() {
         startGame_ = false;
         research_ = false;
         mainMenu_ = false;
         addWifi_ = false;

         GraphicMgr.Instance.setGraphicGroup(GraphicGroup.WORLD_MAP);
         InputMgr.Instance.setInputActionListenerGroup(InputGroup.WORLD_MAP);
         InputMgr.Instance.addInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.WORLD_MAP.flag_, onCycleConsole);
         SceneMgr.Instance.showViewport(ViewportType.WORLD_MAP);
         SceneMgr.Instance.showViewport(ViewportType.WORLD_MAP_HUD);

         // A new WorldMap is built on each entry, and any target map set earlier becomes its
         // selection.
         worldMap_ = new WorldMap();
         if(targetMapRef_ != null) {
            worldMap_.setSelection(targetMapRef_);
            worldMap_.updateData();
         }
         
         AABBox camBounds = ViewportType.WORLD_MAP.getDims();
         AABBox worldMapDims = worldMap_.getWorldMapDims();
         // The fifth argument is half of camera width over map width; for example, a 960-wide
         // camera over a 1920-wide map gives 0.25.
         ChipMgr.Instance.setBounds(worldMapDims, SceneType.WORLD_MAP, null,
               true, (camBounds.width_ / worldMapDims.width_) * 0.50f, 250f);
         
         worldMap_.enter();
         
         GameMusicPlayer.Instance.playMapMusic();

         AABBox hud = ViewportType.WORLD_MAP_HUD.getDims();
         musicBtn_ = new MusicButton(hud.topRight_ + MUSIC_BTN_OFFSET, SceneType.WORLD_MAP_HUD, InputGroup.WORLD_MAP);
         soundBtn_ = new SoundButton(hud.topRight_ + SOUND_BTN_OFFSET, SceneType.WORLD_MAP_HUD, InputGroup.WORLD_MAP);
            
         Graphic trophyGfx = Trophy.GetTrophy3Graphic();
         trophyGfx.setScale(1.25f);
         int trophiesUnlocked = PlayerStats.Instance.getTrophiesUnlocked();
         trophyGfxObj_ = new GraphicSceneObject(trophyGfx, SceneType.WORLD_MAP_HUD,
               hud.topLeft_ + TROPHY_ICON_OFFSET, ZGroup.OVERLAY);
         SceneMgr.Instance.addSceneObject(trophyGfxObj_);
         // The trophy count is read only here, so the text keeps that value until the state is
         // entered again.
         Text trophyTxt = new Text(trophiesUnlocked.ToString(), FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.YELLOW);
         trophyTxtObj_ = new TextSceneObject(trophyTxt, SceneType.WORLD_MAP_HUD, hud.topLeft_ + TROPHY_TXT_OFFSET, ZGroup.OVERLAY);
         SceneMgr.Instance.addSceneObject(trophyTxtObj_);
         trophyTxt.free();
         
         TransitionMgr.Instance.fadeIn();
         
         // The end-game window appears once, because seenEndWindow is recorded as soon as the
         // window is created.
         if(PlayerStats.Instance.shouldShowEndWindow()) {
            endWindow_ = new EndGameWindow(ViewportType.WORLD_MAP_HUD.getDims().center_,
                  SceneType.WORLD_MAP_HUD, ZGroup.OVERLAY, InputGroup.WORLD_MAP.flag_);
            PlayerStats.Instance.seenEndWindow();
         }
         
         // The wifi counter exists only where ads are supported, and its callback routes to
         // signalAddWifi.
         if(AdMgr.Instance.isAdSupported()) {
            wifiCounter_ = new WifiCounter(new Vector2(camBounds.center_.x, camBounds.t_) + WIFI_OFFSET,
                  SceneType.WORLD_MAP_HUD, InputGroup.WORLD_MAP.flag_, signalAddWifi);
         }

         ViewportType.WORLD_MAP_HUD.addResizeListener(onResize);
      }

      /// <summary>
      /// Ignores resize notices whose triggered flag is false. Otherwise it refits the map and
      /// camera bounds and re-anchors the HUD items to the new corners, repeating the layout from
      /// enter.
      /// </summary>
      private void onResize(AABBox newSize, bool triggered) {
         if(triggered) {
            worldMap_.onResize();
            
            AABBox camBounds = ViewportType.WORLD_MAP.getDims();
            AABBox worldMapDims = worldMap_.getWorldMapDims();
            ChipMgr.Instance.setBounds(worldMapDims, SceneType.WORLD_MAP, null,
                  true, (camBounds.width_ / worldMapDims.width_) * 0.50f, 250f);
            ChipMgr.Instance.updateGraphics(20f);
            
            AABBox hud = ViewportType.WORLD_MAP_HUD.getDims();
            musicBtn_.moveTo(hud.topRight_ + MUSIC_BTN_OFFSET);
            soundBtn_.moveTo(hud.topRight_ + SOUND_BTN_OFFSET);

            trophyGfxObj_.moveTo(hud.topLeft_ + TROPHY_ICON_OFFSET);
            trophyTxtObj_.moveTo(hud.topLeft_ + TROPHY_TXT_OFFSET);
            
            // Guarded by the same check as creation, since wifiCounter_ is null otherwise.
            if(AdMgr.Instance.isAdSupported()) {
               wifiCounter_.moveTo(new Vector2(camBounds.center_.x, camBounds.t_) + WIFI_OFFSET);
            }
         }
      }

      /// <summary>
      /// worldMap_ is null between exit and the next enter, hence the check.
      /// </summary>
      internal void updateData() {
         if(worldMap_ != null) {
            worldMap_.updateData();
         }
      }

      private bool onCycleConsole(Input.InputAction action, InputState state) {
         toggleConsole_ = true;
         return true;
      }

      /// <summary>
      /// Undoes enter: frees the map and HUD objects, clears the graphic and input groups, and
      /// drops the tilde and resize listeners.
      /// </summary>
      protected override void exit() {
         worldMap_.free();
         worldMap_ = null;

         GraphicMgr.Instance.setGraphicGroup(null);
         InputMgr.Instance.setInputActionListenerGroup(null);
         InputMgr.Instance.removeInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.WORLD_MAP.flag_, onCycleConsole);
         SceneMgr.Instance.hideViewport(ViewportType.WORLD_MAP);
         SceneMgr.Instance.hideViewport(ViewportType.WORLD_MAP_HUD);
         
         musicBtn_.free();
         soundBtn_.free();
         trophyGfxObj_.free();
         trophyTxtObj_.free();
         if(wifiCounter_ != null) {
            wifiCounter_.free();
            wifiCounter_ = null;
         }
         
         ViewportType.WORLD_MAP_HUD.removeResizeListener(onResize);
      }

      /// <summary>
      /// Per-frame order: HUD widgets, the map, the shared managers, then transitions, and only
      /// after those the state changes below.
      /// </summary>
      public override void update(float elapsedTime) {
         if(endWindow_ != null) {
            endWindow_.update(elapsedTime);
            if(endWindow_.doneUpdating()) {
               endWindow_.free();
               endWindow_ = null;
            }
         }
         if(wifiCounter_ != null) {
            wifiCounter_.update(elapsedTime);
         }
         
         worldMap_.update(elapsedTime);
         
         SoundMgr.Instance.update(elapsedTime);
         InputMgr.Instance.update(elapsedTime);
         GraphicMgr.Instance.update(elapsedTime);
         AdMgr.Instance.update(elapsedTime);
         AchievementMgr.Instance.update(elapsedTime);
         SteamWrapper.Instance.update(elapsedTime);
         SaveMgr.Instance.update(elapsedTime);
         
         TransitionMgr.Instance.update(elapsedTime);

         // An active Steam overlay takes precedence; a pending console toggle stays set and is
         // acted on once the overlay is gone.
         if(SteamWrapper.Instance.isOverlayActive()) {
            Glitch.Engine.Instance.pushState(SteamOverlayState.Instance);
         } else if(toggleConsole_) {
            toggleConsole_ = false;
            Glitch.Engine.Instance.pushState(ConsoleState.Instance);
         }

         // At most one request acts per frame, in the priority add wifi, research, start game,
         // main menu. Each keeps calling fadeOut until isFadedOut, then clears its flag and
         // changes state. pushState keeps this state underneath for resume, while setState
         // replaces it.
         if(addWifi_) {
            if(TransitionMgr.Instance.isFadedOut()) {
               addWifi_ = false;
               Glitch.Engine.Instance.pushState(AddWifiState.Instance);
            } else {
               TransitionMgr.Instance.fadeOut();
            }
         } else if(research_) {
            if(TransitionMgr.Instance.isFadedOut()) {
               research_ = false;
               ResearchState.Instance.setTargetMap(null);
               Glitch.Engine.Instance.pushState(ResearchState.Instance);
            } else {
               TransitionMgr.Instance.fadeOut();
            }
         } else if(startGame_) {
            if(TransitionMgr.Instance.isFadedOut()) {
               startGame_ = false;
               // Wifi is taken only now, when the map actually starts; startMap checked the
               // balance earlier.
               if(AdMgr.Instance.isAdSupported()) {
                  PlayerStats.Instance.removeWifi(targetMapRef_.getWifiCost());
               }
               PlayState.Instance.setTargetMap(targetMapRef_);
               Glitch.Engine.Instance.setState(PlayState.Instance);
            } else {
               TransitionMgr.Instance.fadeOut();
            }
         } else if(mainMenu_) {
            if(TransitionMgr.Instance.isFadedOut()) {
               mainMenu_ = false;
               Glitch.Engine.Instance.setState(MenuState.Instance);
            } else {
               TransitionMgr.Instance.fadeOut();
            }
         }
      }

      public override void updateGraphics(float elapsedTime) {
         ChipMgr.Instance.updateGraphics(elapsedTime);
         RagdollMgr.Instance.updateGraphics(elapsedTime);
         SceneMgr.Instance.updateGraphics(elapsedTime);
      }

      /// <summary>
      /// Restores what pause cleared and fades back in after a pushed state returns. Chip bounds
      /// are recomputed from the MENU viewport and worldMap_.getDims() before the map re-enters.
      /// </summary>
      protected override void resume() {
         InputMgr.Instance.setInputActionListenerGroup(InputGroup.WORLD_MAP);
         GraphicMgr.Instance.setGraphicGroup(GraphicGroup.WORLD_MAP);
         TransitionMgr.Instance.fadeIn();
         
         AABBox camBounds = ViewportType.MENU.getDims();
         AABBox worldMapDims = worldMap_.getDims();
         ChipMgr.Instance.setBounds(worldMapDims, SceneType.WORLD_MAP, null,
               true, (camBounds.width_ / worldMapDims.width_) * 0.50f);
         ChipMgr.Instance.updateGraphics(20f);
         worldMap_.enter();
      }

      /// <summary>
      /// Clears the input and graphic groups and exits the map; resume restores both.
      /// </summary>
      protected override void pause() {
         InputMgr.Instance.setInputActionListenerGroup(null);
         GraphicMgr.Instance.setGraphicGroup(null);
         worldMap_.exit();
      }

      /// <summary>
      /// Both helpers delegate to static WorldMap methods, so they work even while no map is built.
      /// </summary>
      internal MapData getNextMapRef(MapData currMap) {
         return WorldMap.GetNextMapRef(currMap);
      }

      public bool hasNextMap(MapData currMap) {
         return WorldMap.HasNextMap(currMap);
      }

      /// <summary>
      /// Sets the map that enter preselects; it does not start that map.
      /// </summary>
      public void setTargetMap(MapData tgtMap) {
         targetMapRef_ = tgtMap;
      }
   }
}
