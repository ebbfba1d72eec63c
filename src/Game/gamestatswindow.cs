/*
 * Shows the end-of-round results window over the overlay scene: a victory window with animated
 * score, bonus percentages and four trophies, a defeat window with only its title and buttons, and
 * a score window for survival and test maps. PreProcessBg must run first, because it builds the
 * shared background art and fills the static window bounds that both constructors read. Each
 * constructor lays out its widgets in window-local coordinates by moving the static UiPosition
 * cursor down through the init methods, then shifts everything to the window's top centre and adds
 * it to the scene. update then fades the window in and scrolls the score through the base, time
 * and shield stages, granting trophies and energy as thresholds are crossed. free grants any
 * trophy energy the animation did not reach and releases every scene, input and sound object.
 */
using System.Collections.Generic;

using UnityEngine;

using Collision;
using Gfx;
using Input;
using Limbo;
using Math;
using Scene;
using Sound;
using Util;

namespace Game
{
	public class GameStatsWindow : IUIUpdatedConditional, IUIHoverListener
	{
		/// <summary>
		/// Static fields are initialized in textual order, so each helper below only reads fields
		/// declared above it; moving a declaration up would hand its helper default bounds.
		/// </summary>
		private static readonly int TITLE_FONT_SIZE = 24;
		private static readonly int SCORE_FONT_SIZE = 40;
		private static readonly float SHOW_DELAY = 1.5f;
		private static readonly float FADE_IN_TIME = 0.25f;
		private static readonly float SCROLL_TIME = 0.8f;
		private static readonly float SCROLL_WAIT_TIME = 0.25f;

		/// <summary>
		/// Layout cursor shared by all instances; each constructor resets it, and every init method
		/// reads and advances it, so they must run in the order the constructors use.
		/// </summary>
		private static Vector2 UiPosition;
		/// <summary>
		/// Replaced by CreateScore when DefaultScore is initialized below, so it holds the measured
		/// size of a six-digit score.
		/// </summary>
		private static AABBox ScoreBounds = new AABBox();
		private static readonly Gfx.Text TimeLbl = new Gfx.Text("Skipped\nTime",
		                                                       UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE,
		                                                       UiMgr.LABEL_COLOR, TextAlignment.Center);
		private static readonly Gfx.Text ShieldLbl = new Gfx.Text("Server\nSafety",
		                                                          UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE,
		                                                          UiMgr.LABEL_COLOR, TextAlignment.Center);
		private static readonly Gfx.Text DefaultTimeTxt = new Gfx.Text("+ 0%", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, ColorUtil.WHITE, TextAlignment.Center);
		private static readonly Gfx.Text DefaultShieldTxt = new Gfx.Text("+ 0%", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, ColorUtil.WHITE, TextAlignment.Center);
		private static readonly Gfx.Text DefaultScore = GameStatsWindow.CreateScore();
		/// <summary>
		/// Union of both two-line labels, so the left and right columns can use one size.
		/// </summary>
		private static readonly AABBox LblBounds = CreateLblBounds();
		private static readonly AABBox PercentBounds = CreatePercentBounds();
		private static readonly AABBox MaxTextBounds = CreateTxtBounds();

		/// <summary>
		/// Filled by CreateTitle through its ref argument before the title fields beside them are
		/// initialized.
		/// </summary>
		private static readonly AABBox VictoryTitleBounds = new AABBox();
		private static readonly AABBox DefeatTitleBounds = new AABBox();
		private static readonly AABBox SurvivalTitleBounds = new AABBox();
		private static readonly Gfx.Text VictoryTitle = CreateTitle("VICTORY", ColorUtil.LightenedCopy(ColorUtil.BLUE, 0.21568628f), ref VictoryTitleBounds);
		private static readonly Gfx.Text DefeatTitle = CreateTitle("DEFEAT", ColorUtil.LightenedCopy(ColorUtil.RED, 0.21568628f), ref DefeatTitleBounds);
		private static readonly Gfx.Text SurvivalTitle = CreateTitle("SCORE", ColorUtil.LightenedCopy(ColorUtil.LIGHT_BLUE, 0.21568628f), ref SurvivalTitleBounds);

		private static readonly Gfx.Graphic NextBtnGfx = UiButton.GetNextGfx();
		private static readonly Gfx.Graphic BackBtnGfx = UiButton.GetMenuGfx();
		private static readonly Gfx.Graphic RestartBtnGfx = UiButton.GetRestartGfx();
		private static readonly AABBox ButtonBounds = CreateButtonBounds();

		/// <summary>
		/// Set only by the Create*BgArt methods called from PreProcessBg; the constructors read
		/// them for placement.
		/// </summary>
		private static AABBox VictoryBounds;
		private static AABBox DefeatBounds;
		private static AABBox SurvivalBounds;

		private static Gfx.Graphic VictoryBgArt;
		private static Gfx.Graphic DefeatBgArt;
		private static Gfx.Graphic SurvivalBgArt;
		private static Gfx.Graphic DarkenedBgArt;

		/// <summary>
		/// A clone of the caller's stats, read by update and free after the original may be gone.
		/// </summary>
		private GameStats gameStats_;
		/// <summary>
		/// Regular trophies already held on this map before this result; update raises it as each
		/// new trophy is paid so that neither update nor free pays energy twice.
		/// </summary>
		private int prevTrophies_;
		/// <summary>
		/// Running total of trophies unlocked, bumped for each new trophy so a step across a
		/// multiple of WorldMap.CHALLENGE_MAP_STAR_REQ can be detected.
		/// </summary>
		private int startTrophies_;
		private int prevScore_;
		private bool shieldTrophy_;

		private GraphicSceneObject bg_;
		private GraphicSceneObject darkenedBg_;

		private GraphicSceneObject shieldLbl_;
		private GraphicSceneObject timeLbl_;
		private TextSceneObject shieldScore_;
		private TextSceneObject timeScore_;
		private TextSceneObject score_;

		private Trophy trophy1_;
		private Trophy trophy2_;
		private Trophy trophy3_;
		private Trophy trophy4_;

		private Button restartBtn_;
		private Button backBtn_;
		private InteractiveObject interObj_;

		/// <summary>
		/// The overlay area enlarged by 10%, used as the click area of the interaction blocker.
		/// </summary>
		private AABBox displayDims_ = new AABBox();
		private bool won_;
		private bool open_;
		private bool fadeIn_;
		/// <summary>
		/// Seconds since the window opened; skipCountdown jumps it forward to end the animation at
		/// once.
		/// </summary>
		private float elapsedTime_;
		private SoundId soundId_;
		private bool playedSound_;
		/// <summary>
		/// Set once the score scroll sound has started, so it starts at most once.
		/// </summary>
		private bool playedScroll_;

		//notification when a new challenge map is unlocked
		private UiId unlockedMsg_;
		private float unlockedTime_;
		private MapType mapType_;

		/// <summary>
		/// Every InteractiveObject owned by this window except the blocker; offsetUiAndButtons
		/// moves them and free releases them together.
		/// </summary>
		private List<InteractiveObject> interObjs_ = new List<InteractiveObject>();
		/// <summary>
		/// Scratch list reused to hold the overlay's viewport types while their background colors
		/// are set, cleared after each use.
		/// </summary>
		private List<ViewportType> vTypes_ = new List<ViewportType>();

		//constructor for survival mode and test mode
		public GameStatsWindow(GameStats gameStatsRef, int prevScore, bool fadeIn)
		{
			SoundMgr.Instance.stopAllInterruptableSounds();

			open_ = true;
			elapsedTime_ = 0.0f;
			won_ = false;
			fadeIn_ = fadeIn;

			//make copy of game statistics to avoid issues on destruction;
			gameStats_ = gameStatsRef.Clone() as GameStats;

			// Survival and test rounds still record what the player held, though no trophies are
			// drawn for them.
			prevTrophies_ = gameStats_.getRegularTrophyCount();
			shieldTrophy_ = gameStats_.hasShieldTrophy();
			// Unlike the victory constructor, this one takes the unlocked trophy count from
			// PlayerStats rather than from the round stats.
			startTrophies_ = PlayerStats.Instance.getTrophiesUnlocked();
			mapType_ = gameStats_.getMapType();
			prevScore_ = prevScore;
			playedSound_ = false;
			playedScroll_ = false;

			bg_ = new GraphicSceneObject(GameStatsWindow.SurvivalBgArt, SceneType.OVERLAY,
			                             ZGroup.OVERLAY);
			darkenedBg_ = new GraphicSceneObject(GameStatsWindow.DarkenedBgArt, SceneType.OVERLAY,
			                                     ZGroup.MSG_LOG);
			displayDims_ = ViewportType.OVERLAY.getDims();
			// The blocker created from these dims needs them set first, so this must stay ahead of
			// initInteractionBlocker.
			displayDims_.scale(1.1f, true);

			// Created before the other widgets, so a click anywhere on the overlay calls
			// skipCountdown.
			initInteractionBlocker();
			UiPosition.x = 0;
			// The cursor starts just below the title, in coordinates where x is measured from the
			// window's centre and y from its top.
			UiPosition.y = GameStatsWindow.SurvivalTitleBounds.height_ + WindowUtil.BORDER;
			initScoreAndBonusUi();
			initBonusUi();
			initButtons(GameStatsWindow.SurvivalBounds, false);

			// Converts the window-local layout to screen space by adding the window's top-centre
			// point.
			Vector2 pos = new Vector2(GameStatsWindow.SurvivalBounds.center_.x, GameStatsWindow.SurvivalBounds.t_);
			offsetUiAndButtons(pos);
			addUiToScene();

			// The hardware back action routes to the same handler as the back button; free removes
			// this listener.
			InputMgr.Instance.addInputActionListener(InputAction.BACK,
			                                         InputState.PRESSED,
			                                         InputGroup.GAMEPLAY.flag_, onBack);
		}

		//constructor for victory and defeat
		public GameStatsWindow(GameStats gameStatsRef, bool won, int prevScore, bool hasNextMap, bool fadeIn)
		{
			SoundMgr.Instance.stopAllInterruptableSounds();

			open_ = true;
			elapsedTime_ = 0.0f;
			won_ = won;
			fadeIn_ = fadeIn;

			//make copy of game statistics to avoid issues on destruction;
			gameStats_ = gameStatsRef.Clone() as GameStats;

			prevTrophies_ = gameStats_.getRegularTrophyCount();
			shieldTrophy_ = gameStats_.hasShieldTrophy();
			startTrophies_ = gameStats_.getTrophiesUnlocked();
			mapType_ = gameStats_.getMapType();
			prevScore_ = prevScore;
			playedSound_ = false;
			playedScroll_ = false;

			// All three window parts (title, art and bounds) are picked from won, so victory and
			// defeat differ in size as well as art.
			AABBox titleBounds = won ? GameStatsWindow.VictoryTitleBounds : GameStatsWindow.DefeatTitleBounds;
			Graphic bg = won ? GameStatsWindow.VictoryBgArt : GameStatsWindow.DefeatBgArt;

			AABBox windowBounds = won ? GameStatsWindow.VictoryBounds : GameStatsWindow.DefeatBounds;

			bg_ = new GraphicSceneObject(bg, SceneType.OVERLAY, ZGroup.OVERLAY);
			darkenedBg_ = new GraphicSceneObject(GameStatsWindow.DarkenedBgArt, SceneType.OVERLAY,
			                                     ZGroup.MSG_LOG, -2);
			displayDims_ = ViewportType.OVERLAY.getDims();
			displayDims_.scale(1.1f, true);

			initInteractionBlocker();
			UiPosition.x = 0;
			UiPosition.y = titleBounds.height_ + WindowUtil.BORDER;
			// Defeat skips the score, bonus and trophy widgets entirely; update and free check
			// won_ or the map type before touching them.
			if (won)
			{
				initScoreAndBonusUi();
				initTrophies();
				initBonusUi();
			}
			// The right button only shows the next-map graphic when the round was won and a next
			// map exists; its callback is onBack either way.
			initButtons(windowBounds, won && hasNextMap);

			Vector2 pos = new Vector2(windowBounds.center_.x, windowBounds.t_);
			if (won)
			{
				offsetUiAndButtons(pos);
				addUiToScene();
			}
			else
			{
				// On defeat only the buttons and backgrounds exist, so they are moved and added
				// one by one.
				backBtn_.move(pos);
				restartBtn_.move(pos);
				SceneMgr.Instance.addSceneObject(bg_);
				SceneMgr.Instance.addSceneObject(darkenedBg_);
			}

			InputMgr.Instance.addInputActionListener(InputAction.BACK,
			                                         InputState.PRESSED,
			                                         InputGroup.GAMEPLAY.flag_, onBack);
		}

		/// <summary>
		/// Builds the art once per process; later calls do nothing while VictoryBgArt is set.
		/// </summary>
		public static void PreProcessBg()
		{
			if (GameStatsWindow.VictoryBgArt == null)
			{
				GameStatsWindow.VictoryBgArt = CreateVictoryBgArt();
				GameStatsWindow.DefeatBgArt = CreateDefeatBgArt();
				GameStatsWindow.SurvivalBgArt = CreateSurvivalBgArt();
				// A translucent black rectangle far larger than any viewport, drawn behind the
				// window to dim the game.
				GameStatsWindow.DarkenedBgArt = new VectorArt(new AABBox(-10000.0f, 10000.0f, -10000.0f, 10000.0f),
				                                              ColorUtil.CLEAR, 0.0f,
				                                              ColorUtil.CreateColor(ColorUtil.BLACK, 0.5f));
			}
		}

		/// <summary>
		/// Stacks the rows from the top: border and title, spacer and score row, spacer and trophy
		/// row, spacer, buttons and border. Width is the largest of half the height, the title, the
		/// score row (score plus two text columns, each with a spacer) and the two buttons, plus a
		/// border on each side; both sizes are rounded up and the box is centred on the overlay.
		/// </summary>
		private static Graphic CreateVictoryBgArt()
		{
			float titleW = GameStatsWindow.VictoryTitleBounds.width_;
			float titleH = GameStatsWindow.VictoryTitleBounds.height_;

			float scoreW = GameStatsWindow.ScoreBounds.width_ + ((GameStatsWindow.MaxTextBounds.width_ + WindowUtil.BTN_SPACER) * 2.0f);
			float btnW = GameStatsWindow.ButtonBounds.width_ * 2 + WindowUtil.BTN_SPACER;

			float height = WindowUtil.BORDER + titleH;
			height += WindowUtil.SPACER + Mathf.Max(GameStatsWindow.ScoreBounds.height_, GameStatsWindow.MaxTextBounds.height_);
			height += WindowUtil.SPACER + Trophy.TROPHY_SIZE;
			height += WindowUtil.SPACER + ButtonBounds.height_ + WindowUtil.BORDER;

			float width = Mathf.Max(Mathf.Max(0.5f * height, titleW), Mathf.Max(scoreW, btnW));
			width += WindowUtil.BORDER * 2.0f;

			GameStatsWindow.VictoryBounds.reset(0.0f, Mathf.Ceil(width), 0.0f, Mathf.Ceil(height));
			GameStatsWindow.VictoryBounds.moveTo(ViewportType.OVERLAY.getDims().center_);

			Graphic bg = WindowUtil.CreateWindowBgArt(GameStatsWindow.VictoryBounds);
			// The title's centre sits one border plus half its height below the top edge, which is
			// where the constructors start their cursor.
			GameStatsWindow.VictoryTitle.moveTo(new Vector2(GameStatsWindow.VictoryBounds.center_.x,
			                                                GameStatsWindow.VictoryBounds.t_ + WindowUtil.BORDER + titleH * 0.5f));

			Graphic final = new Graphic(new Graphic[] { bg, GameStatsWindow.VictoryTitle });
			// The composite graphic has been built by this point, so the temporary background is
			// released.
			bg.free();
			return final;
		}

		/// <summary>
		/// Defeat only needs the title above a row of buttons, so its height is title, buttons, one
		/// button spacer and two borders.
		/// </summary>
		private static Graphic CreateDefeatBgArt()
		{
			float titleW = GameStatsWindow.DefeatTitleBounds.width_;
			float titleH = GameStatsWindow.DefeatTitleBounds.height_;

			float height = titleH + ButtonBounds.height_ + WindowUtil.BTN_SPACER + (WindowUtil.BORDER * 2.0f);
			float width = Mathf.Max(titleW, ButtonBounds.width_ * 2.0f + WindowUtil.BTN_SPACER) + (WindowUtil.BORDER * 2.0f);

			GameStatsWindow.DefeatBounds.reset(0.0f, Mathf.Ceil(width), 0.0f, Mathf.Ceil(height));
			GameStatsWindow.DefeatBounds.moveTo(ViewportType.OVERLAY.getDims().center_);

			Graphic bg = WindowUtil.CreateWindowBgArt(GameStatsWindow.DefeatBounds);
			GameStatsWindow.DefeatTitle.moveTo(new Vector2(GameStatsWindow.DefeatBounds.center_.x,
			                                                GameStatsWindow.DefeatBounds.t_ + WindowUtil.BORDER + titleH * 0.5f));

			Graphic final = new Graphic(new Graphic[] { bg, GameStatsWindow.DefeatTitle });
			bg.free();
			return final;
		}

		/// <summary>
		/// Like the victory art without the trophy row; the score row's height allows for the
		/// percent text lying half a score-height below its centre.
		/// </summary>
		private static Graphic CreateSurvivalBgArt()
		{
			float titleW = GameStatsWindow.SurvivalTitleBounds.width_;
			float titleH = GameStatsWindow.SurvivalTitleBounds.height_;

			float scoreW = GameStatsWindow.ScoreBounds.width_ + ((GameStatsWindow.MaxTextBounds.width_ + WindowUtil.BTN_SPACER) * 2.0f);
			float btnW = GameStatsWindow.ButtonBounds.width_ * 2 + WindowUtil.BTN_SPACER;

			float height = (WindowUtil.BORDER * 2.0f) + titleH;
			height += Mathf.Max(GameStatsWindow.ScoreBounds.height_, GameStatsWindow.ScoreBounds.height_ * 0.5f + GameStatsWindow.PercentBounds.height_);
			height += ButtonBounds.height_ + WindowUtil.BTN_SPACER;

			float width = Mathf.Max(Mathf.Max(0.5f * height, titleW), Mathf.Max(scoreW, btnW));
			width += WindowUtil.BORDER * 2.0f;

			GameStatsWindow.SurvivalBounds.reset(0.0f, Mathf.Ceil(width), 0.0f, Mathf.Ceil(height));
			GameStatsWindow.SurvivalBounds.moveTo(ViewportType.OVERLAY.getDims().center_);

			Graphic bg = WindowUtil.CreateWindowBgArt(GameStatsWindow.SurvivalBounds);
			GameStatsWindow.SurvivalTitle.moveTo(new Vector2(GameStatsWindow.SurvivalBounds.center_.x,
			                                                GameStatsWindow.SurvivalBounds.t_ + WindowUtil.BORDER + titleH * 0.5f));

			Graphic final = new Graphic(new Graphic[] { bg, GameStatsWindow.SurvivalTitle });
			bg.free();
			return final;
		}

		/// <summary>
		/// Returns the text and also writes its measured size into outBounds, so one call fills
		/// both the title and its bounds field.
		/// </summary>
		private static Gfx.Text CreateTitle(string title, Color color, ref AABBox outBounds)
		{
			Gfx.Text gfx = new Gfx.Text(title, FontMgr.RECKENER, TITLE_FONT_SIZE, color,
			                            TextAlignment.Center);
			outBounds = gfx.getBounds();
			return gfx;
		}

		/// <summary>
		/// Measures six zeros so the layout leaves room for a six-digit score, then shows "0" as
		/// the start value; update parses this text each frame.
		/// </summary>
		private static Gfx.Text CreateScore()
		{
			Gfx.Text gfx = new Gfx.Text("000000", FontMgr.RECKENER, SCORE_FONT_SIZE, Base.SHIELD_GREEN,
			                            TextAlignment.Center);
			ScoreBounds = gfx.getBounds();
			gfx.setText("0");
			return gfx;
		}

		/// <summary>
		/// Half-width is half the wider button graphic plus 13, floored; half-height is 12.
		/// Example: a 40-wide graphic gives w = 33, a 66 by 24 box.
		/// </summary>
		private static AABBox CreateButtonBounds()
		{
			float maxWidth = Mathf.Max(GameStatsWindow.RestartBtnGfx.width_, GameStatsWindow.NextBtnGfx.width_);
			int w = Mathf.FloorToInt(maxWidth * 0.5f + 13);
			int h = Mathf.FloorToInt(12);

			return new AABBox(-w, w, -h, h);
		}

		private static AABBox CreateLblBounds()
		{
			AABBox final = GameStatsWindow.ShieldLbl.getBounds();
			final.merge(GameStatsWindow.TimeLbl.getBounds());
			return final;
		}

		/// <summary>
		/// Measured with three digits so the column is wide enough for bonuses up to 999%.
		/// </summary>
		private static AABBox CreatePercentBounds()
		{
			Gfx.Text percent = new Gfx.Text("+ 000%", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, ColorUtil.WHITE, TextAlignment.Center);
			AABBox bounds = percent.getBounds();
			return bounds;
		}

		//this is computed by assuming max bounds for score and percentage bonus
		private static AABBox CreateTxtBounds()
		{
			// Label and percent are shifted apart by half of each other's height and merged,
			// giving one box centred between a label and its percent text, the point where the
			// click areas are placed.
			AABBox bounds = GameStatsWindow.LblBounds;
			bounds.move(Vector2Util.NEG_UNIT_Y * GameStatsWindow.PercentBounds.height_ * 0.5f);
			AABBox percentBounds = GameStatsWindow.PercentBounds;
			percentBounds.move(Vector2Util.UNIT_Y * GameStatsWindow.LblBounds.height_ * 0.5f);
			bounds.merge(percentBounds);
			return bounds;
		}

		/// <summary>
		/// Starting from cursor y0 and with M the taller of score and bonus column, the moves sum
		/// to +M, so the score row uses exactly M of height. Score sits at y0 + M/2 + 4; labels sit
		/// half a percent-height plus 4 higher, in columns at ±((score width + column width)/2 +
		/// BTN_SPACER); percent texts sit (percent + label height)/2 below the labels.
		/// </summary>
		private void initScoreAndBonusUi()
		{
			UiPosition.y += Mathf.Max(ScoreBounds.height_, GameStatsWindow.MaxTextBounds.height_) * 0.5f + 4;
			score_ = new TextSceneObject(GameStatsWindow.DefaultScore, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);

			UiPosition.y -= GameStatsWindow.PercentBounds.height_ * 0.5f + 4;
			UiPosition.x = (ScoreBounds.width_ + GameStatsWindow.MaxTextBounds.width_) * -0.5f - WindowUtil.BTN_SPACER;
			timeLbl_ = new GraphicSceneObject(GameStatsWindow.TimeLbl,
			                                 SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);
			// Mirrors the column offset: time is on the left, shield on the right.
			UiPosition.x = -UiPosition.x;
			shieldLbl_ = new GraphicSceneObject(GameStatsWindow.ShieldLbl,
			                                   SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);
			UiPosition.y += (PercentBounds.height_ + GameStatsWindow.LblBounds.height_) * 0.5f;
			shieldScore_ = new TextSceneObject(GameStatsWindow.DefaultShieldTxt, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);
			// Flips back to the left column for the time percent text, leaving x on the left side,
			// which later init methods overwrite.
			UiPosition.x = -UiPosition.x;
			timeScore_ = new TextSceneObject(GameStatsWindow.DefaultTimeTxt, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);
			UiPosition.y -= GameStatsWindow.LblBounds.height_ * 0.5f;
			UiPosition.y += Mathf.Max(ScoreBounds.height_, GameStatsWindow.MaxTextBounds.height_) * 0.5f; //back to top of title for bg art

			// One column-sized box serves both click areas, each placed midway between its label
			// and its percent text.
			CollisionPoly poly = new CollisionPoly(GameStatsWindow.MaxTextBounds);
			InteractiveObject safetyObj = new InteractiveObject(
				poly, SceneType.OVERLAY, ZGroup.OVERLAY, 1, InputGroup.GAMEPLAY.flag_, false,
				onSafetyClick);
			safetyObj.moveTo((shieldLbl_.getPosition() + shieldScore_.getPosition()) * 0.5f);
			InteractiveObject timeObj = new InteractiveObject(
				poly, SceneType.OVERLAY, ZGroup.OVERLAY, 1, InputGroup.GAMEPLAY.flag_, false,
				onTimeClick);
			timeObj.moveTo((timeLbl_.getPosition() + timeScore_.getPosition()) * 0.5f);
			InputMgr.Instance.addInteractiveObject(safetyObj);
			InputMgr.Instance.addInteractiveObject(timeObj);
			interObjs_.Add(safetyObj);
			interObjs_.Add(timeObj);
		}

		/// <summary>
		/// Row centre is one spacer plus half a trophy below the cursor; trophies sit at -2.5,
		/// -0.833, 0.833 and 2.5 times (size + spacer) from the centre. Example: size plus spacer
		/// of 24 gives x of -60, about -20, about 20 and 60.
		/// </summary>
		private void initTrophies()
		{
			UiPosition.y += WindowUtil.SPACER + Trophy.TROPHY_SIZE * 0.5f;

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * -2.5f;
			trophy1_ = Trophy.CreateTrophy1(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * -0.833f;
			trophy2_ = Trophy.CreateTrophy2(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * 0.833f;
			trophy3_ = Trophy.CreateTrophy3(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * 2.5f;
			trophy4_ = Trophy.CreateShieldTrophy(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);
			UiPosition.y += Trophy.TROPHY_SIZE * 0.5f + WindowUtil.SPACER;

			// Trophies are enlarged after placement; the click circles below use TROPHY_SIZE as
			// radius at each trophy's position.
			trophy1_.setScale(1.67f);
			trophy2_.setScale(1.67f);
			trophy3_.setScale(1.67f);
			trophy4_.setScale(1.67f);

			// The circle is moved to each trophy in turn before the next InteractiveObject is made
			// from it.
			CollisionCircle circle = new CollisionCircle(trophy1_.getPosition(), Trophy.TROPHY_SIZE);
			InteractiveObject trophy1Obj = new InteractiveObject(circle, SceneType.OVERLAY, ZGroup.OVERLAY,
			                                                     0, InputGroup.GAMEPLAY.flag_, false,
			                                                     onTrophy1Click);
			circle.moveTo(trophy2_.getPosition());
			InteractiveObject trophy2Obj = new InteractiveObject(circle, SceneType.OVERLAY, ZGroup.OVERLAY,
			                                                     0, InputGroup.GAMEPLAY.flag_, false,
			                                                     onTrophy2Click);
			circle.moveTo(trophy3_.getPosition());
			InteractiveObject trophy3Obj = new InteractiveObject(circle, SceneType.OVERLAY, ZGroup.OVERLAY,
			                                                     0, InputGroup.GAMEPLAY.flag_, false,
			                                                     onTrophy3Click);
			circle.moveTo(trophy4_.getPosition());
			InteractiveObject trophy4Obj = new InteractiveObject(circle, SceneType.OVERLAY, ZGroup.OVERLAY,
			                                                     0, InputGroup.GAMEPLAY.flag_, false,
			                                                     onTrophy4Click);
			InputMgr.Instance.addInteractiveObject(trophy1Obj);
			InputMgr.Instance.addInteractiveObject(trophy2Obj);
			InputMgr.Instance.addInteractiveObject(trophy3Obj);
			InputMgr.Instance.addInteractiveObject(trophy4Obj);

			this.interObjs_.Add(trophy1Obj);
			this.interObjs_.Add(trophy2Obj);
			this.interObjs_.Add(trophy3Obj);
			this.interObjs_.Add(trophy4Obj);
		}
		private void initBonusUi()
		{
		}

		/// <summary>
		/// Restart goes left and back/next right, each centre half a button width plus half a
		/// spacer from the middle; the cursor ends at the bottom of the buttons.
		/// </summary>
		private void initButtons(AABBox bgBounds, bool hasNextMap)
		{
			UiPosition.y += WindowUtil.SPACER + ButtonBounds.height_ * 0.5f;

			UiPosition.x = (GameStatsWindow.ButtonBounds.width_ + WindowUtil.BTN_SPACER) * -0.5f;
			this.restartBtn_ = new Button(GameStatsWindow.ButtonBounds, GameStatsWindow.RestartBtnGfx,
			                              SceneType.OVERLAY, ZGroup.OVERLAY, 0,
			                              InputGroup.GAMEPLAY.flag_, onRestart);
			this.restartBtn_.moveTo(UiPosition);

			UiPosition.x = -UiPosition.x;
			this.backBtn_ = new Button(GameStatsWindow.ButtonBounds, hasNextMap ? GameStatsWindow.NextBtnGfx : GameStatsWindow.BackBtnGfx,
			                           SceneType.OVERLAY, ZGroup.OVERLAY, 0,
			                           InputGroup.GAMEPLAY.flag_, onBack);
			this.backBtn_.moveTo(UiPosition);

			UiPosition.y += ButtonBounds.height_ * 0.5f;
		}

		/// <summary>
		/// A full-overlay click area whose callback is skipCountdown, so clicking anywhere speeds
		/// the results up; close removes it from input early.
		/// </summary>
		private void initInteractionBlocker()
		{
			CollisionPoly poly = new CollisionPoly(displayDims_);
			interObj_ = new InteractiveObject(poly, SceneType.OVERLAY, ZGroup.OVERLAY,
			                               0, InputGroup.GAMEPLAY.flag_, false,
			                               skipCountdown);
			InputMgr.Instance.addInteractiveObject(interObj_);
		}

		/// <summary>
		/// Trophies exist only on won non-survival windows, so they are moved only when trophy1_ is
		/// set.
		/// </summary>
		private void offsetUiAndButtons(Vector2 offset)
		{
			this.timeLbl_.move(offset);
			this.timeScore_.move(offset);
			this.shieldLbl_.move(offset);
			this.shieldScore_.move(offset);
			this.score_.move(offset);
			this.backBtn_.move(offset);
			this.restartBtn_.move(offset);
			if (this.trophy1_ != null)
			{
				this.trophy1_.move(offset);
				this.trophy2_.move(offset);
				this.trophy3_.move(offset);
				this.trophy4_.move(offset);
			}
			foreach (InteractiveObject obj in this.interObjs_)
			{
				obj.move(offset);
			}
		}

		/// <summary>
		/// Everything starts fully transparent so update can fade it in.
		/// </summary>
		private void addUiToScene()
		{
			SceneMgr.Instance.addSceneObject(bg_);
			SceneMgr.Instance.addSceneObject(darkenedBg_);
			SceneMgr.Instance.addSceneObject(score_);
			SceneMgr.Instance.addSceneObject(timeLbl_);
			SceneMgr.Instance.addSceneObject(timeScore_);
			SceneMgr.Instance.addSceneObject(shieldLbl_);
			SceneMgr.Instance.addSceneObject(shieldScore_);
			bg_.setAlpha(0.0f);
			darkenedBg_.setAlpha(0.0f);
			score_.setAlpha(0.0f);
			timeLbl_.setAlpha(0.0f);
			timeScore_.setAlpha(0.0f);
			shieldLbl_.setAlpha(0.0f);
			shieldScore_.setAlpha(0.0f);
		}

		public void update(float elapsedTime)
		{
			//check for new challenge map
			if (unlockedMsg_ != null)
			{
				// The unlock notice is cleared after five seconds.
				unlockedTime_ += elapsedTime;
				if (unlockedTime_ > 5.0f)
				{
					UiMgr ui = GameMgr.Instance.getUiMgr();
					ui.clearInfo(unlockedMsg_);
					unlockedMsg_ = null;
				}
			}

			elapsedTime_ += elapsedTime;
			// Window fade level: with fadeIn it stays negative, and the buttons stay inactive,
			// until elapsedTime_ / WindowUtil.FADE_IN_TIME passes SHOW_DELAY, i.e. 1.5 fade
			// periods.
			float alpha = elapsedTime_ / WindowUtil.FADE_IN_TIME - (fadeIn_ ? SHOW_DELAY : 0.0f);
			if (alpha < 0.0f)
			{
				alpha = 0.0f;
				this.restartBtn_.setActive(false);
				this.backBtn_.setActive(false);
			}
			else
			{
				// The result sound plays once, on the first frame the window becomes visible;
				// survival and test windows have won_ false, so they get the defeat sound.
				if (!playedSound_)
				{
					playedSound_ = true;
					if (this.won_)
					{
						SoundMgr.Instance.playSound(GameMgr.GetVictorySnd(), int.MaxValue);
					}
					else
					{
						SoundMgr.Instance.playSound(GameMgr.GetDefeatSnd(), int.MaxValue);
					}
				}
				this.restartBtn_.setActive(true);
				this.backBtn_.setActive(true);
			}

			// Buttons take the uncapped fade value; the backgrounds are capped at
			// WindowUtil.WINDOW_ALPHA.
			this.restartBtn_.setAlpha(alpha);
			this.backBtn_.setAlpha(alpha);
			if (alpha > WindowUtil.WINDOW_ALPHA)
			{
				alpha = WindowUtil.WINDOW_ALPHA;
			}
			this.bg_.setAlpha(alpha);
			this.darkenedBg_.setAlpha(alpha);
			this.vTypes_ = SceneType.OVERLAY.getViewportTypes();
			int numVTypes = this.vTypes_.Count;
			for (int iViewport = 0; iViewport < numVTypes; ++iViewport)
			{
				ViewportType vType = this.vTypes_[iViewport];
				// The dimmed viewport background follows the fade when fadeIn is set and is a
				// fixed half-black otherwise; close and free restore each viewport's own color.
				Color newColor = new Color(0, 0, 0, this.fadeIn_ ? alpha * 0.5f : 0.5f);
				SceneMgr.Instance.setViewportBgColor(vType, newColor);
			}
			this.vTypes_.Clear();

			//win state also plays trophy unlock animation
			if (this.won_ || this.mapType_ == MapType.SURVIVAL || this.mapType_ == MapType.TEST)
			{
				// Trophies are drawn only in the won branch; survival and test windows never
				// created them.
				if (this.mapType_ != MapType.SURVIVAL && this.mapType_ != MapType.TEST)
				{
					this.trophy1_.setAlpha(alpha);
					this.trophy1_.update(elapsedTime);
					this.trophy2_.setAlpha(alpha);
					this.trophy2_.update(elapsedTime);
					this.trophy3_.setAlpha(alpha);
					this.trophy3_.update(elapsedTime);
					this.trophy4_.setAlpha(alpha);
					this.trophy4_.update(elapsedTime);
				}

				//all ui is slightly delayed after the defeat/place ring to make results
				//feel more impactful
				float secondTimer = this.elapsedTime_ - (this.fadeIn_ ? SHOW_DELAY : 0.0f);
				int basePoints = this.gameStats_.getMinionScore() + this.gameStats_.getLeaderScore() + this.gameStats_.getBossScore();
				float timeBonus = this.gameStats_.getTimeMultiplier();
				float shieldBonus = this.gameStats_.getShieldMultiplier();
				float score = 0.0f;
				float scoreInc = 0.0f;
				if (secondTimer > FADE_IN_TIME)
				{
					this.score_.setAlpha(alpha);
				}
				else
				{
					// Squaring slows the score's fade at the start; alpha 0.5 gives 0.25.
					this.score_.setAlpha(alpha * alpha);
				}
				secondTimer -= SCROLL_WAIT_TIME;
				if (secondTimer > 0.0f && !playedScroll_)
				{
					playedScroll_ = true;
					this.soundId_ = SoundMgr.Instance.playInterruptableSound(GameMgr.GetScoreSnd());
				}
				if (secondTimer < 0)
				{
					secondTimer = 0.0f;
				}
				if (basePoints > 0)
				{
					if (secondTimer > SCROLL_TIME)
					{
						score += basePoints;
					}
					else
					{
						// Base points count up linearly; 1000 points at 0.4 s into the stage show
						// 500.
						scoreInc = Mathf.FloorToInt(secondTimer / SCROLL_TIME * basePoints);
						score += scoreInc;
					}
					secondTimer -= SCROLL_TIME;
					if (secondTimer < 0)
					{
						secondTimer = 0.0f;
					}
				}
				if (secondTimer > FADE_IN_TIME)
				{
					this.timeLbl_.setAlpha(alpha);
					this.timeScore_.setAlpha(alpha);
				}
				else
				{
					this.timeLbl_.setAlpha(alpha * secondTimer / FADE_IN_TIME);
					this.timeScore_.setAlpha(alpha * secondTimer / FADE_IN_TIME);
				}
				if (timeBonus > 1.0f)
				{
					if (secondTimer > SCROLL_TIME)
					{
						// At 1.5 time bonus the full stage reads "+ 50%" and multiplies the score
						// by 1.5; halfway through it reads "+ 25%" and multiplies by 1.25.
						int textBonus = (int)((timeBonus - 1.0f) * 100.0f);
						this.timeScore_.setText("+ " + textBonus + "%");
						score *= timeBonus;
					}
					else
					{
						float scoreRatio = secondTimer / SCROLL_TIME * (timeBonus - 1.0f);
						int textBonus = (int)(scoreRatio * 100.0f);
						this.timeScore_.setText("+ " + textBonus + "%");
						score *= 1.0f + scoreRatio;
					}
					secondTimer -= SCROLL_TIME;
					if (secondTimer < 0)
					{
						secondTimer = 0.0f;
					}
				}
				if (secondTimer > FADE_IN_TIME)
				{
					this.shieldLbl_.setAlpha(alpha);
					this.shieldScore_.setAlpha(alpha);
				}
				else
				{
					this.shieldLbl_.setAlpha(alpha * secondTimer / FADE_IN_TIME);
					this.shieldScore_.setAlpha(alpha * secondTimer / FADE_IN_TIME);
				}
				if (shieldBonus > 1.0f)
				{
					if (secondTimer > SCROLL_TIME)
					{
						// Subtracting 0.999999 instead of 1 adds 0.0001 after scaling, so a bonus
						// that lands a hair under a whole percent in float arithmetic still floors
						// to that percent.
						int textBonus = Mathf.FloorToInt((shieldBonus - 0.999999f) * 100.0f);
						this.shieldScore_.setText("+ " + textBonus + "%");
						// Once the last stage ends the stored score replaces the product, so the
						// final number matches getScore.
						score = this.gameStats_.getScore(); //make sure rounding is correct
					}
					else
					{
						float scoreRatio = secondTimer / SCROLL_TIME * (shieldBonus - 0.999999f);
						int textBonus = Mathf.FloorToInt(scoreRatio * 100.0f);
						this.shieldScore_.setText("+ " + textBonus + "%");
						score *= 1.0f + scoreRatio;
					}
					secondTimer -= SCROLL_TIME;
					if (secondTimer < 0)
					{
						secondTimer = 0.0f;
					}
				}
				else if (secondTimer > 0) //make sure rounding is correct
				{
					score = this.gameStats_.getScore();
				}
				// After the final stage the scroll sound is stopped once and its id cleared, so
				// free does not stop it again.
				if (secondTimer > 0.0f && this.soundId_ != null)
				{
					SoundMgr.Instance.stopInterruptableSound(this.soundId_);
					this.soundId_ = null;
				}

				// The high-score notice appears only on the frame the score passes prevScore_.
				// Example: prevScore_ 500, text "480", new score 510 shows it; the next frame
				// reads 510 and shows nothing. A prevScore_ of zero never triggers it.
				int oldScore = Mathf.FloorToInt(float.Parse(this.score_.getText()));
				if (oldScore <= prevScore_ && prevScore_ > 0 &&
					Mathf.FloorToInt(score) > prevScore_)
				{
					Vector2 pos = this.score_.getPosition();
					showHighscore(pos);
				}
				this.score_.setText(((int)score).ToString());

				if (this.mapType_ != MapType.SURVIVAL && this.mapType_ != MapType.TEST)
				{
					// Each trophy threshold is checked every frame but lights its trophy and plays
					// its sound only once; several can be crossed in one frame because the checks
					// run in sequence.
					if (score >= this.gameStats_.getFirstTrophyScore())
					{
						bool trophy = this.trophy1_.getAcquired();
						if (!trophy)
						{
							this.trophy1_.setAcquired(true, false);
							SoundMgr.Instance.playSound(GameMgr.GetStar1Snd(), 100);
						}

						// Energy and the unlock count are granted only when this trophy was not
						// held before this round, and prevTrophies_ is raised at once so the grant
						// happens once.
						if (this.prevTrophies_ <= 0)
						{
							this.prevTrophies_ = 1;
							//revoking a trophy has no penalty
							if (this.gameStats_.getMapData().canSpawnsEnergy_)
							{
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
								Vector2 trophyPos = this.trophy1_.getPosition();
								showGainedEnergy(trophyPos);
							}
							// Integer division finds whether this trophy crosses a multiple of the
							// challenge requirement; with a requirement of 10, going from 19 to 20
							// moves the quotient from 1 to 2 and shows the unlock notice.
							int oldCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							this.startTrophies_++;
							int newCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							if (oldCount < newCount)
							{
								UiMgr ui = GameMgr.Instance.getUiMgr();
								this.unlockedMsg_ = ui.showMsg("Unlocked New Challenge Map!", SceneType.OVERLAY);
								unlockedTime_ = 0.0f;
							}
						}
					}
					if (score >= this.gameStats_.getSecondTrophyScore())
					{
						bool trophy = this.trophy2_.getAcquired();
						if (!trophy)
						{
							this.trophy2_.setAcquired(true, false);
							SoundMgr.Instance.playSound(GameMgr.GetStar2Snd(), 100);
						}

						if (this.prevTrophies_ <= 1)
						{
							this.prevTrophies_ = 2;
							//revoking a trophy has no penalty
							if (this.gameStats_.getMapData().canSpawnsEnergy_)
							{
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
								Vector2 trophyPos = this.trophy2_.getPosition();
								showGainedEnergy(trophyPos);
							}
							int oldCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							this.startTrophies_++;
							int newCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							if (oldCount < newCount)
							{
								UiMgr ui = GameMgr.Instance.getUiMgr();
								this.unlockedMsg_ = ui.showMsg("Unlocked New Challenge Map!", SceneType.OVERLAY);
								unlockedTime_ = 0.0f;
							}
						}
					}
					if (score >= this.gameStats_.getThirdTrophyScore())
					{
						bool trophy = this.trophy3_.getAcquired();
						if (!trophy)
						{
							this.trophy3_.setAcquired(true, false);
							SoundMgr.Instance.playSound(GameMgr.GetStar3Snd(), 100);
						}

						if (this.prevTrophies_ <= 2)
						{
							this.prevTrophies_ = 3;
							//revoking a trophy has no penalty
							if (this.gameStats_.getMapData().canSpawnsEnergy_)
							{
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
								Vector2 trophyPos = this.trophy3_.getPosition();
								showGainedEnergy(trophyPos);
							}
							int oldCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							this.startTrophies_++;
							int newCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							if (oldCount < newCount)
							{
								UiMgr ui = GameMgr.Instance.getUiMgr();
								this.unlockedMsg_ = ui.showMsg("Unlocked New Challenge Map!", SceneType.OVERLAY);
								unlockedTime_ = 0.0f;
							}
						}
					}
					// The no-hit trophy is granted only after every score stage has finished and
					// no shield was lost.
					if (secondTimer > 0.0f &&
						this.gameStats_.getShieldsLost() == 0)
					{
						bool trophy = this.trophy4_.getAcquired();
						if (!trophy)
						{
							SoundMgr.Instance.playSound(GameMgr.GetStar4Snd(), 100);
							this.trophy4_.setAcquired(true, false);
							Vector2 trophyPos = this.trophy4_.getPosition();
							trophyPos.y -= 3;
							Gfx.Text flashText = new Gfx.Text("No Hits!", FontMgr.DROID, 12, UiMgr.RESOURCE_FONT_COLOR, TextAlignment.Center);
							flashText.moveTo(trophyPos);
							GraphicFader mover = new GraphicFader(
								flashText, SceneType.OVERLAY, 10.0f);
							LimboMgr limbo = GameMgr.Instance.getLimboMgr();
							limbo.sendUpdatedObj(mover);
							// The fader has been built from the text, so the local copy is
							// released.
							flashText.free();
						}

						//revoking a trophy has no penalty
						if (!this.shieldTrophy_)
						{
							this.shieldTrophy_ = true;
							if (this.gameStats_.getMapData().canSpawnsEnergy_)
							{
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
								Vector2 trophyPos = this.trophy4_.getPosition();
								showGainedEnergy(trophyPos);
							}
							int oldCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							this.startTrophies_++;
							int newCount = this.startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;
							if (oldCount < newCount)
							{
								UiMgr ui = GameMgr.Instance.getUiMgr();
								this.unlockedMsg_ = ui.showMsg("Unlocked New Challenge Map!", SceneType.OVERLAY);
								unlockedTime_ = 0.0f;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports finished once close has run.
		/// </summary>
		public bool doneUpdating()
		{
			return !open_;
		}

		/// <summary>
		/// Builds a "+N" label with the energy icon 6 units to its right, centres the pair around
		/// pos and hands it to a fader run by LimboMgr. Example: text width 20 gives x = 34 and
		/// text and icon at 3 and 9.
		/// </summary>
		private void showGainedEnergy(Vector2 pos)
		{
			Gfx.Text text = new Gfx.Text("+" + Trophy.TROPHY_ENERGY_VALUE.ToString(), FontMgr.DROID_BOLD,
			                             12, ColorUtil.TEAL, TextAlignment.Right);
			Gfx.Graphic icon = Energy.GetEnergyGfx();
			icon.setScale(0.8f);

			float x = 14 + text.width_;
			Vector2 tPos = new Vector2(text.width_ - (x / 2.0f), 0);
			text.moveTo(tPos);
			tPos.x += 6;
			icon.moveTo(tPos);
			Graphic graphic = new Graphic(new Graphic[] { text, icon });
			graphic.moveTo(pos);
			GraphicFader mover = new GraphicFader(
				graphic, SceneType.OVERLAY);
			// The fader was created from the composite above, so the temporary graphics are
			// released here.
			graphic.free();
			icon.free();
			text.free();

			LimboMgr limbo = GameMgr.Instance.getLimboMgr();
			limbo.sendUpdatedObj(mover);
		}

		/// <summary>
		/// Same fader route as showGainedEnergy, with one line of text at the score's position.
		/// </summary>
		private void showHighscore(Vector2 pos)
		{
			Gfx.Text text = new Gfx.Text("NEW HIGH SCORE!",
			                             FontMgr.RECKENER, 12, ColorUtil.WHITE, TextAlignment.Center);
			text.moveTo(pos);
			GraphicFader mover = new GraphicFader(
				text, SceneType.OVERLAY);
			text.free();

			LimboMgr limbo = GameMgr.Instance.getLimboMgr();
			limbo.sendUpdatedObj(mover);
		}

		/// <summary>
		/// Each info click also skips the countdown, then logs what that trophy or bonus means.
		/// </summary>
		private void onTrophy1Click()
		{
			this.skipCountdown();
			UiMgr ui = GameMgr.Instance.getUiMgr();
			ui.displayLogMsg("First trophy unlocked with score of " + gameStats_.getFirstTrophyScore(),
			                 MsgType.INFO);
		}

		private void onTrophy2Click()
		{
			this.skipCountdown();
			UiMgr ui = GameMgr.Instance.getUiMgr();
			ui.displayLogMsg("Second trophy unlocked with score of " + gameStats_.getSecondTrophyScore(),
			                 MsgType.INFO);
		}

		private void onTrophy3Click()
		{
			this.skipCountdown();
			UiMgr ui = GameMgr.Instance.getUiMgr();
			ui.displayLogMsg("Third trophy unlocked with score of " + gameStats_.getThirdTrophyScore(),
			                 MsgType.INFO);
		}

		private void onTrophy4Click()
		{
			this.skipCountdown();
			UiMgr ui = GameMgr.Instance.getUiMgr();
			ui.displayLogMsg("Fourth trophy unlocked by not losing any encryption layers",
			                 MsgType.INFO);
		}

		private void onTimeClick()
		{
			this.skipCountdown();
			UiMgr ui = GameMgr.Instance.getUiMgr();
			ui.displayLogMsg("Time bonus for destroying glitches efficiently by skipping",
			                 MsgType.INFO);
		}

		private void onSafetyClick()
		{
			this.skipCountdown();
			UiMgr ui = GameMgr.Instance.getUiMgr();
			ui.displayLogMsg("Safety bonus for maintaining encryption layers",
			                 MsgType.INFO);
		}

		/// <summary>
		/// Runs once; hiding and input removal happen here, while objects are released only in
		/// free.
		/// </summary>
		public void close()
		{
			if (open_)
			{
				open_ = false;
				//revoke InteractiveObject access
				//by disabling visibility
				//(InteractiveObject requires visibility to use)
				this.restartBtn_.setVisible(false);
				this.backBtn_.setVisible(false);
				this.bg_.setVisible(false);
				this.darkenedBg_.setVisible(false);
				InputMgr.Instance.removeInteractiveObject(this.interObj_);

				this.vTypes_ = SceneType.OVERLAY.getViewportTypes();
				int numVTypes = this.vTypes_.Count;
				for (int iViewport = 0; iViewport < numVTypes; ++iViewport)
				{
					ViewportType vType = this.vTypes_[iViewport];
					// Puts back each overlay viewport's own background color, undoing the dimming
					// set in update.
					Color newColor = vType.getBackgroundColor();
					SceneMgr.Instance.setViewportBgColor(vType, newColor);
				}
				this.vTypes_.Clear();
			}
		}

		public void fakeHover(Vector2 pos)
		{
		}

		/// <summary>
		/// With fadeIn, clicks during the first SHOW_DELAY seconds are ignored; later, 100 s covers
		/// the 0.25 s wait and three 0.8 s stages, so the next update shows final values.
		/// </summary>
		private void skipCountdown()
		{
			if (!this.fadeIn_ || this.elapsedTime_ > SHOW_DELAY)
			{
				this.elapsedTime_ += 100.0f; //will always be large enough to skip animations;
			}
		}

		private void onRestart()
		{
			GameMgr.Instance.restartGame();
		}

		//events differ between survival mode and challenge mode
		private void onBack()
		{
			if (this.mapType_ == MapType.SURVIVAL)
			{
				SurvivalState.Instance.signalMenu();
			}
			else if (mapType_ == MapType.TEST)
			{
				TestState.Instance.signalMenu();
			}
			else
			{
				PlayState.Instance.signalWorldMap(this.won_);
			}
		}

		/// <summary>
		/// Adapter so the back input action reaches the same handler as the back button.
		/// </summary>
		private bool onBack(InputAction action, InputState state)
		{
			this.onBack();
			return false;
		}

		public void free()
		{
			// Must match the registration in the constructors exactly for the listener to be
			// removed.
			InputMgr.Instance.removeInputActionListener(InputAction.BACK,
			                                            InputState.PRESSED,
			                                            InputGroup.GAMEPLAY.flag_, onBack);

			//Score will not change if player advances to next wave or quits on next map
			if (won_ || this.mapType_ == MapType.SURVIVAL || this.mapType_ == MapType.TEST)
			{
				// Pays energy for trophies earned but not yet paid, such as when the window closes
				// before the animation reaches them; update raises prevTrophies_ and shieldTrophy_
				// as it pays, so each trophy is paid once.
				int score = this.gameStats_.getScore();
				//only need to check for increase, since trophies are never revoked
				if (this.gameStats_.getMapData().canSpawnsEnergy_)
				{
					if (score >= this.gameStats_.getFirstTrophyScore() &&
						this.prevTrophies_ <= 0)
					{
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
					}
					if (score >= this.gameStats_.getSecondTrophyScore() &&
						this.prevTrophies_ <= 1)
					{
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
					}
					if (score >= this.gameStats_.getThirdTrophyScore() &&
						this.prevTrophies_ <= 2)
					{
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
					}
					if (this.gameStats_.getShieldsLost() == 0 && !shieldTrophy_)
					{
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
					}
				}

				// These widgets exist only on windows that show the score, which is the condition
				// of this block.
				this.shieldLbl_.free();
				this.timeLbl_.free();
				this.shieldScore_.free();
				this.timeScore_.free();
				this.score_.free();

				if (trophy1_ != null)
				{
					this.trophy1_.free();
					this.trophy2_.free();
					this.trophy3_.free();
					this.trophy4_.free();
					trophy1_ = null;
					trophy2_ = null;
					trophy3_ = null;
					trophy4_ = null;
				}
			}

			// Releases the info, trophy and bonus click areas; the blocker is kept to the end.
			ListUtil.ClearAndFree(this.interObjs_);
			if (unlockedMsg_ != null)
			{
				UiMgr ui = GameMgr.Instance.getUiMgr();
				// The notice is cleared only when a UiMgr is still available.
				if (ui != null)
				{
					ui.clearInfo(unlockedMsg_);
					unlockedMsg_ = null;
				}
			}
			if (this.soundId_ != null)
			{
				SoundMgr.Instance.stopInterruptableSound(this.soundId_);
				this.soundId_ = null;
			}
			// The buttons and backgrounds exist on every kind of window, so they are released
			// unconditionally.
			this.restartBtn_.free();
			this.backBtn_.free();

			this.vTypes_ = SceneType.OVERLAY.getViewportTypes();
			int numVTypes = this.vTypes_.Count;
			for (int iViewport = 0; iViewport < numVTypes; ++iViewport)
			{
				ViewportType vType = this.vTypes_[iViewport];
				Color newColor = vType.getBackgroundColor();
				SceneMgr.Instance.setViewportBgColor(vType, newColor);
			}
			this.vTypes_.Clear();

			this.bg_.free();
			this.darkenedBg_.free();
			//NOTE: This needs to be the last object freed
			this.interObj_.free();
		}
}
}
