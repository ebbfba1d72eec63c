/*
 * Abstract base for small rectangular UI buttons that also works as a static factory for shared
 * button artwork and ready-made buttons. GetLoadables registers icon graphics that the loader
 * stores into the private static fields. Initialize then recolors those icons and builds the OK,
 * BACK, START and RESUME text graphics, so it must run after loading and before the Create*Btn
 * factories or icon getters are used. Icon getters return clones of the shared graphics. The
 * settings-row getters build new two-part text graphics, placed by offsets that are computed on
 * first use. Subclasses supply movement, z-order, alpha, visibility, locking and click handling.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Collision;
using Gfx;
using Loading;
using Math;
using Scene;
using Util;

namespace Game {
    /// <summary>
    /// The only per-instance state is the started flag and the position. Everything else is static
    /// and shared by every button and subclass.
    /// </summary>
    public abstract class UiButton : IFreeable, LoadableDataObject {
        /// <summary>
        /// Each icon field is paired in GetLoadables with a string of the same name. It stays null
        /// until loading delivers it, and Initialize dereferences every one of them, so any field
        /// still missing at that point throws.
        /// </summary>
        private static Gfx.Graphic FastForwardGfx;
        private static Gfx.Graphic PlayGfx;
        private static Gfx.Graphic OptionGfx;
        private static Gfx.Graphic RestartGfx;
        private static Gfx.Graphic MenuGfx;
        private static Gfx.Graphic LockGfx;
        private static Gfx.Graphic NextGfx;
        private static Gfx.Graphic MusicMutedGfx;
        private static Gfx.Graphic MusicLowGfx;
        private static Gfx.Graphic MusicMidGfx;
        private static Gfx.Graphic MusicHighGfx;
        private static Gfx.Graphic SoundMutedGfx;
        private static Gfx.Graphic SoundLowGfx;
        private static Gfx.Graphic SoundMidGfx;
        private static Gfx.Graphic SoundHighGfx;
        private static Gfx.Graphic CancelGfx;
        private static Gfx.Graphic WifiGfx;
        private static Gfx.Graphic NoWifiGfx;
        private static Gfx.Graphic AddWifiGfx;

        /// <summary>
        /// Scratch vertex list shared by CreateAcceptGraphic and CreateRejectGraphic. Each call
        /// fills it, builds a VectorArt from it, then clears it so the next shape starts from an
        /// empty list.
        /// </summary>
        private static readonly List<Vector2> Points = new List<Vector2>();
        public static readonly int BUTTON_HEIGHT = 32;
        public static readonly int BUTTON_WIDTH = 48;
        
        /// <summary>
        /// Static readonly initializers run in textual order, so these must stay below BUTTON_WIDTH
        /// and BUTTON_HEIGHT or they would read 0. They come to 24 and 16, so centered rectangles
        /// span -24..24 by -16..16.
        /// </summary>
        public static readonly int HALF_WIDTH = BUTTON_WIDTH / 2;
        public static readonly int HALF_HEIGHT = BUTTON_HEIGHT / 2;
        
        public static readonly int TEXT_SPACER = 3;

        /// <summary>
        /// A 48 by 32 background centered on the origin. The hover, disabled and lock variants
        /// below share these extents and differ only in border and fill colors. The disabled border
        /// is BORDER_COLOR passed through CreateColor with 0.5.
        /// </summary>
        protected static readonly Gfx.Graphic BG_GFX = new VectorArt(
                -HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT,
                Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.BG_COLOR);
        protected static readonly Gfx.Graphic HOVER_BG_GFX = new VectorArt(
                -HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT,
                Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.HOVER_COLOR);
        protected static readonly Gfx.Graphic DISABLED_BG_GFX = new VectorArt(
                -HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT,
                ColorUtil.CreateColor(Button.BORDER_COLOR, 0.5f), Button.BORDER_LINE_WIDTH, Button.BORDER_COLOR_DISABLED);
        protected static readonly Gfx.Graphic LOCK_BG_GFX = new VectorArt(
                -HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT,
                 Button.BORDER_COLOR_DISABLED, Button.BORDER_LINE_WIDTH, Button.BORDER_COLOR_DISABLED);

        /// <summary>
        /// Being static, it can track at most one clicked button across all instances and
        /// subclasses at a time.
        /// </summary>
        protected static UiButton CurrClickedBtn = null;

        /// <summary>
        /// Built from the same extents as the background graphics, so the hit area matches the
        /// drawn rectangle.
        /// </summary>
        protected static readonly CollisionPoly BUTTON_SHAPE = new CollisionPoly(
                -HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT);
            
        protected static readonly Vector2 IMG_OFFSET = new Vector2(-6f, 0f);

        protected static readonly Vector2 MINERAL_OFFSET = new Vector2(12f, 1.5f);
        protected static readonly Vector2 MINERAL_TXT_OFFSET = new Vector2(12f, 1.5f);
        protected static readonly int MINERAL_FONT_SIZE = 12;

        /// <summary>
        /// Works out to (-20, -11): 4 units in from the -x edge and 5 in from the -y edge. The int
        /// casts truncate, which leaves these whole values unchanged.
        /// </summary>
        protected static readonly Vector2 SHORTCUT_OFFSET = new Vector2(
                (int)(-HALF_WIDTH + 4f), (int)(-HALF_HEIGHT + 5f));
        public static readonly int SHORTCUT_FONT_SIZE = 6;

        protected static readonly Color TIMER_BG = ColorUtil.CreateColor(Base.SHIELD_GREEN, 0.5f);

        public static readonly int NAV_BTN_WIDTH = 70;
        public static readonly int NAV_BTN_HEIGHT = 42;

        /// <summary>
        /// Must stay below NAV_BTN_WIDTH and NAV_BTN_HEIGHT for the same initialization-order
        /// reason; the values are 35 and 21.
        /// </summary>
        private static readonly int NAV_BTN_HALF_W = NAV_BTN_WIDTH / 2;
        private static readonly int NAV_BTN_HALF_H = NAV_BTN_HEIGHT / 2;

        /// <summary>
        /// Shrinks the nav rectangle by 15 on each side horizontally and 10 vertically, giving
        /// (-20, 20, -11, 11), a 40 by 22 box.
        /// </summary>
        public static readonly AABBox START_BTN_BOUNDS = new AABBox(
                -NAV_BTN_HALF_W + 15, NAV_BTN_HALF_W - 15, -NAV_BTN_HALF_H + 10, NAV_BTN_HALF_H - 10);
        /// <summary>
        /// The full 70 by 42 box (-35, 35, -21, 21), used by the OK and BACK buttons.
        /// </summary>
        public static readonly AABBox NAV_BTN_BOUNDS = new AABBox(
                -NAV_BTN_HALF_W, NAV_BTN_HALF_W, -NAV_BTN_HALF_H, NAV_BTN_HALF_H);

        private static readonly float RESUME_BTN_HALF_W = 55;
        /// <summary>
        /// A 110 wide box that keeps the nav height: (-55, 55, -21, 21).
        /// </summary>
        public static readonly AABBox RESUME_BTN_BOUNDS = new AABBox(
                -RESUME_BTN_HALF_W, RESUME_BTN_HALF_W, -NAV_BTN_HALF_H, NAV_BTN_HALF_H);

        // Button labels
        private static readonly string OK_BTN_TXT = "OK"; 
        private static readonly string BACK_BTN_TXT = "BACK"; 
        private static readonly string SKIP_BTN_TXT = "SKIP"; 
        private static readonly string START_BTN_TXT = "START"; 
        private static readonly string RESUME_BTN_TXT = "RESUME";
                                          
        // Button text
        public static readonly int BTN_FONT_SIZE = 18;

        /// <summary>
        /// 18 - 4 = 14, the size shared by every settings-row label and value.
        /// </summary>
        private static readonly int FX_FONT_SIZE = BTN_FONT_SIZE - 4;
        /// <summary>
        /// A zero value marks the offset as not yet computed, and the first matching Get* call
        /// fills it in. Each Calculate* method returns a y of 1.5, so a computed offset is never
        /// zero and is worked out only once.
        /// </summary>
        private static Vector2 FX_OFFSET;
        private static Vector2 FRAMERATE_OFFSET;
        private static Vector2 BUILDMODE_OFFSET;

        // Button graphics
        private static Gfx.Graphic OK_BTN_GFX;
        /// <summary>
        /// Built by Initialize and null before it runs. The factories that pass them to Button must
        /// be called afterwards.
        /// </summary>
        private static Gfx.Graphic BACK_BTN_GFX;
        private static Gfx.Graphic START_BTN_GFX;
        private static Gfx.Graphic RESUME_BTN_GFX;
        /// <summary>
        /// Cloned in Initialize after the loaded icons are recolored, so these copies carry the
        /// green.
        /// </summary>
        protected static Gfx.Graphic CANCEL_GFX;
        protected static Gfx.Graphic LOCK_GRAPHIC;

        /// <summary>
        /// Set by start and cleared by free; nothing else in this class touches it.
        /// </summary>
        protected bool started_;
        protected Vector2 pos_ = new Vector2();

        protected UiButton() {
        }

        public static LoadBehavior GetLoadBehavior() {
            return LoadBehavior.LOAD_IN_EDITOR;
        }

        /// <summary>
        /// Builds one Loadable per icon field, each pairing a resource name with a callback that
        /// receives the loaded Graphic under the same name. Adding an icon needs a field, an entry
        /// here and, if it should be recolored, a setColor line in Initialize.
        /// </summary>
        public static List<Loadable> GetLoadables() {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("PlayGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("PlayGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("FastForwardGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("FastForwardGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("OptionGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("OptionGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("RestartGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("RestartGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("MenuGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MenuGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("LockGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("LockGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("NextGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("NextGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("MusicMutedGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicMutedGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("MusicLowGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicLowGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("MusicMidGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicMidGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("MusicHighGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicHighGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("SoundMutedGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundMutedGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("SoundLowGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundLowGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("SoundMidGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundMidGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("SoundHighGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundHighGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("CancelGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("CancelGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("WifiGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("WifiGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("NoWifiGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("NoWifiGfx")));
            list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("AddWifiGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("AddWifiGfx")));

            return list;
        }
        
        private static void SetPlayGfx(object target, Gfx.Graphic playGfx) {
            PlayGfx = playGfx;
        }

        /// <summary>
        /// The label is right-aligned and each value left-aligned at the same origin, so the label
        /// ends where the value begins. Shifting both by half of (label width minus average value
        /// width) centers the pair on x = 0 for an average-width value. Example: label 80, values
        /// 40, 30, 30, 40 give an average of 35. That makes gapSum 45 and x 22.5, so the label
        /// spans -57.5..22.5 and the value 22.5..57.5. Only the sum is divided, not the label
        /// width.
        /// </summary>
        private static Vector2 CalculateFxOffset() {
            Text maxtxt = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txtNone = new Text(" NONE", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text txtLow = new Text(" LOW", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text txtMid = new Text(" MID", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text txtHigh = new Text(" HIGH", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            float gapSum = maxtxt.width_ - (txtNone.width_ + txtLow.width_ + txtMid.width_ + txtHigh.width_) / 4f;

            Vector2 result = new Vector2(gapSum * 0.5f, 1.5f);

            return result;
        }

        /// <summary>
        /// Same centering as CalculateFxOffset, averaged over the three frame-rate values, hence
        /// the divisor of 3.
        /// </summary>
        private static Vector2 CalculateFramerateOffset() {
            Text maxtxt = new Text("FRAMERATE :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txtLow = new Text(" 30", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text txtMid = new Text(" 45", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text txtHigh = new Text(" 60", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            float gapSum = maxtxt.width_ - (txtLow.width_ + txtMid.width_ + txtHigh.width_) / 3f;

            Vector2 result = new Vector2(gapSum * 0.5f, 1.5f);

            return result;
        }

        /// <summary>
        /// Same centering, averaged over the two build-mode values, hence the divisor of 2.
        /// </summary>
        private static Vector2 CalculateBuildModeOffset() {
            Text maxtxt = new Text("BUILD MODE :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txtDrag = new Text(" DRAG", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text txtClick = new Text(" CLICK", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            float gapSum = maxtxt.width_ - (txtDrag.width_ + txtClick.width_) / 2f;

            Vector2 result = new Vector2(gapSum * 0.5f, 1.5f);

            return result;
        }

        /// <summary>
        /// Defaults to the 32 by 48 constants. getBounds uses HALF_WIDTH and HALF_HEIGHT directly,
        /// so a subclass that overrides width_ or height_ must also override getBounds for
        /// hit-testing to follow.
        /// </summary>
        public virtual float height_ {
            get {
                return BUTTON_HEIGHT;
            }
        }

        public virtual float width_ {
            get {
                return BUTTON_WIDTH;
            }
        }

        public void start() {
            this.started_ = true;
        }

        public bool isStarted() {
            return this.started_;
        }

        /// <summary>
        /// A box of BUTTON_WIDTH by BUTTON_HEIGHT centered on pos_. Example: pos_ (100, 50) gives x
        /// 76..124 and y 34..66.
        /// </summary>
        public virtual AABBox getBounds() {
            return new AABBox(this.pos_.x - HALF_WIDTH, this.pos_.x + HALF_WIDTH,
                    this.pos_.y - HALF_HEIGHT, this.pos_.y + HALF_HEIGHT);
        }

        public Vector2 getPosition() {
            return this.pos_;
        }

        /// <summary>
        /// Builds a new SKIP text on every call at size (int)(18 * 0.7) = 12, raised one unit on y.
        /// </summary>
        public static Graphic GetFastForwardGfx() {
            Text txt = new Text(SKIP_BTN_TXT, FontMgr.RECKENER, (int)(BTN_FONT_SIZE * 0.7f), Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 1f);
            return txt;
        }

        /// <summary>
        /// Returns START text at size (int)(18 * 0.65) = 11, lifted one unit. GetPlayIconGfx
        /// returns the loaded PlayGfx icon instead.
        /// </summary>
        public static Graphic GetPlayGfx() {
            Text txt = new Text(START_BTN_TXT, FontMgr.RECKENER, (int)(BTN_FONT_SIZE * 0.65f), Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 1f);
            return txt;
        }

        /// <summary>
        /// Hands out a clone, so callers recolor, move or free their own instance rather than the
        /// shared field. This throws NullReferenceException if called before loading has filled
        /// OptionGfx; the same holds for every getter that clones below.
        /// </summary>
        public static Graphic GetOptionGfx() {
            return OptionGfx.Clone() as Graphic;
        }

        public static Graphic GetRestartGfx() {
            return RestartGfx.Clone() as Graphic;
        }

        public static Graphic GetMenuGfx() {
            return MenuGfx.Clone() as Graphic;
        }

        public static Graphic GetLockGfx() {
            return LockGfx.Clone() as Graphic;
        }

        public static Graphic GetNextGfx() {
            return NextGfx.Clone() as Graphic;
        }

        /// <summary>
        /// Entries are ordered muted, low, mid, high. Code that indexes this list by level relies
        /// on that order, and GetSoundGfxList uses the same one.
        /// </summary>
        public static List<Graphic> GetMusicGfxList() {
            return ListUtil.Create(GetMusicMutedGfx(), GetMusicLowGfx(), GetMusicMidGfx(), GetMusicHighGfx());
        }

        public static Graphic GetMusicMutedGfx() {
            return MusicMutedGfx.Clone() as Graphic;
        }

        public static Graphic GetMusicLowGfx() {
            return MusicLowGfx.Clone() as Graphic;
        }

        public static Graphic GetMusicMidGfx() {
            return MusicMidGfx.Clone() as Graphic;
        }

        public static Graphic GetMusicHighGfx() {
            return MusicHighGfx.Clone() as Graphic;
        }

        public static List<Graphic> GetSoundGfxList() {
            return ListUtil.Create(GetSoundMutedGfx(), GetSoundLowGfx(), GetSoundMidGfx(), GetSoundHighGfx());
        }

        public static Graphic GetSoundMutedGfx() {
            return SoundMutedGfx.Clone() as Graphic;
        }

        public static Graphic GetSoundLowGfx() {
            return SoundLowGfx.Clone() as Graphic;
        }

        public static Graphic GetSoundMidGfx() {
            return SoundMidGfx.Clone() as Graphic;
        }

        public static Graphic GetSoundHighGfx() {
            return SoundHighGfx.Clone() as Graphic;
        }

        public static Graphic GetCancelGfx() {
            return CancelGfx.Clone() as Graphic;
        }

        public static Graphic GetWifiGfx() {
            return WifiGfx.Clone() as Graphic;
        }

        /// <summary>
        /// The loaded PlayGfx icon, unlike GetPlayGfx, which builds START text.
        /// </summary>
        public static Graphic GetPlayIconGfx() {
            return PlayGfx.Clone() as Graphic;
        }

        public static Graphic GetNoWifiGfx() {
            return NoWifiGfx.Clone() as Graphic;
        }

        public static Graphic GetAddWifiGfx() {
            return AddWifiGfx.Clone() as Graphic;
        }

        /// <summary>
        /// Four entries in order none, low, mid, high, matching the four values averaged in
        /// CalculateFxOffset.
        /// </summary>
        public static List<Graphic> GetFxGfxList() {
            return ListUtil.Create(GetFxNoneGfx(), GetFxLowGfx(), GetFxMidGfx(), GetFxHighGfx());
        }

        /// <summary>
        /// The label and value are moved by the same offset, so they still meet at one point. The
        /// leading space in the value keeps it apart from the colon.
        /// </summary>
        public static Graphic GetFxNoneGfx() {

            if (FX_OFFSET == Vector2Util.ZERO) {
                FX_OFFSET = CalculateFxOffset();
            }

            Text txt0 = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" OFF", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);

            txt0.move(FX_OFFSET);
            txt1.move(FX_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        public static Graphic GetFxLowGfx() {

            if (FX_OFFSET == Vector2Util.ZERO) {
                FX_OFFSET = CalculateFxOffset();
            }

            Text txt0 = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" LOW", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(FX_OFFSET);
            txt1.move(FX_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        public static Graphic GetFxMidGfx() {

            if (FX_OFFSET == Vector2Util.ZERO) {
                FX_OFFSET = CalculateFxOffset();
            }

            Text txt0 = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" MID", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(FX_OFFSET);
            txt1.move(FX_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        public static Graphic GetFxHighGfx() {

            if (FX_OFFSET == Vector2Util.ZERO) {
                FX_OFFSET = CalculateFxOffset();
            }

            Text txt0 = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" HIGH", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(FX_OFFSET);
            txt1.move(FX_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        /// <summary>
        /// Three entries ordered 30, 45, 60, the same three values CalculateFramerateOffset
        /// averages.
        /// </summary>
        public static List<Graphic> GetFrameRateGfxList() {
            return ListUtil.Create(GetFrameRateLowGfx(), GetFrameRateMidGfx(), GetFrameRateHighGfx());
        }

        /// <summary>
        /// Uses the same two-part layout as the particle rows, with FRAMERATE_OFFSET computed once
        /// on first use.
        /// </summary>
        public static Graphic GetFrameRateLowGfx() {

            if (FRAMERATE_OFFSET == Vector2Util.ZERO) {
                FRAMERATE_OFFSET = CalculateFramerateOffset();
            }

            Text txt0 = new Text("FRAMERATE :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" 30", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(FRAMERATE_OFFSET);
            txt1.move(FRAMERATE_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        public static Graphic GetFrameRateMidGfx() {

            if (FRAMERATE_OFFSET == Vector2Util.ZERO) {
                FRAMERATE_OFFSET = CalculateFramerateOffset();
            }

            Text txt0 = new Text("FRAMERATE :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" 45", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(FRAMERATE_OFFSET);
            txt1.move(FRAMERATE_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        public static Graphic GetFrameRateHighGfx() {

            if (FRAMERATE_OFFSET == Vector2Util.ZERO) {
                FRAMERATE_OFFSET = CalculateFramerateOffset();
            }

            Text txt0 = new Text("FRAMERATE :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" 60", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(FRAMERATE_OFFSET);
            txt1.move(FRAMERATE_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        /// <summary>
        /// Two entries ordered drag then click.
        /// </summary>
        public static List<Graphic> GetBuildModeGfxList() {
            return ListUtil.Create(GetBuildModeDragGfx(), GetBuildModeClickGfx());
        }

        /// <summary>
        /// Uses the same two-part layout, with BUILDMODE_OFFSET computed once on first use.
        /// </summary>
        public static Graphic GetBuildModeDragGfx() {

            if (BUILDMODE_OFFSET == Vector2Util.ZERO) {
                BUILDMODE_OFFSET = CalculateBuildModeOffset();
            }

            Text txt0 = new Text("BUILD MODE :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" DRAG", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(BUILDMODE_OFFSET);
            txt1.move(BUILDMODE_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        public static Graphic GetBuildModeClickGfx() {

            if (BUILDMODE_OFFSET == Vector2Util.ZERO) {
                BUILDMODE_OFFSET = CalculateBuildModeOffset();
            }

            Text txt0 = new Text("BUILD MODE :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text txt1 = new Text(" CLICK", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            
            txt0.move(BUILDMODE_OFFSET);
            txt1.move(BUILDMODE_OFFSET);

            Graphic result = new Graphic(txt0, txt1);

            return result;
        }

        /// <summary>
        /// Must run after every loadable has been stored, because each icon field is dereferenced
        /// here. All icons turn SHIELD_GREEN except NoWifiGfx, which gets a copy darkened by 0.2.
        /// The text graphics are rebuilt and the CANCEL_GFX and LOCK_GRAPHIC clones are replaced on
        /// each call.
        /// </summary>
        public static void Initialize() {

            UiButton.FastForwardGfx.setColor(Base.SHIELD_GREEN);
            UiButton.PlayGfx.setColor(Base.SHIELD_GREEN);
            UiButton.OptionGfx.setColor(Base.SHIELD_GREEN);
            UiButton.RestartGfx.setColor(Base.SHIELD_GREEN);
            UiButton.MenuGfx.setColor(Base.SHIELD_GREEN);
            UiButton.LockGfx.setColor(Base.SHIELD_GREEN);
            UiButton.NextGfx.setColor(Base.SHIELD_GREEN);
            UiButton.MusicMutedGfx.setColor(Base.SHIELD_GREEN);
            UiButton.MusicLowGfx.setColor(Base.SHIELD_GREEN);
            UiButton.MusicMidGfx.setColor(Base.SHIELD_GREEN);
            UiButton.MusicHighGfx.setColor(Base.SHIELD_GREEN);
            UiButton.SoundMutedGfx.setColor(Base.SHIELD_GREEN);
            UiButton.SoundLowGfx.setColor(Base.SHIELD_GREEN);
            UiButton.SoundMidGfx.setColor(Base.SHIELD_GREEN);
            UiButton.SoundHighGfx.setColor(Base.SHIELD_GREEN);
            UiButton.CancelGfx.setColor(Base.SHIELD_GREEN);
            UiButton.WifiGfx.setColor(Base.SHIELD_GREEN);
            UiButton.NoWifiGfx.setColor(ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.2f));
            UiButton.AddWifiGfx.setColor(Base.SHIELD_GREEN);

            OK_BTN_GFX = CreateOKBtnGfx();
            BACK_BTN_GFX = CreateBackBtnGfx();
            START_BTN_GFX = CreateStartBtnGfx();
            // Shifts START one unit on x, on top of the 1.5 y lift from CreateStartBtnGfx. Other
            // callers of CreateStartBtnGfx do not get this shift.
            START_BTN_GFX.move(Vector2Util.UNIT_X);
            RESUME_BTN_GFX = CreateResumeBtnGfx();

            // Cloned after the setColor calls above so the copy is already green. Moving this line
            // above them would keep the loaded color.
            CANCEL_GFX = CancelGfx.Clone() as Gfx.Graphic;

            LOCK_GRAPHIC = LockGfx.Clone() as Gfx.Graphic;
        }

        /// <summary>
        /// Full 18-size text raised two units. The BACK and RESUME builders use the same layout.
        /// </summary>
        private static Graphic CreateOKBtnGfx() {
            Text txt = new Text(OK_BTN_TXT, FontMgr.RECKENER, BTN_FONT_SIZE,
                Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 2f);
            return txt;
        }

        private static Graphic CreateBackBtnGfx() {
            Text txt = new Text(BACK_BTN_TXT, FontMgr.RECKENER, BTN_FONT_SIZE,
                Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 2f);
            return txt;
        }

        /// <summary>
        /// Size (int)(18 * 0.75) = 13, lifted 1.5 units. It is public so a caller can build a
        /// separate START graphic from the cached one.
        /// </summary>
        public static Graphic CreateStartBtnGfx() {
            Text txt = new Text(START_BTN_TXT, FontMgr.RECKENER, (int)(BTN_FONT_SIZE*0.75f),
                Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 1.5f);
            return txt;
        }

        /// <summary>
        /// Size (int)(18 * 0.7) = 12, lifted one unit. A new graphic is built per call and nothing
        /// caches it.
        /// </summary>
        public static Graphic CreateAdStartBtnGfx() {
            Text txt = new Text(START_BTN_TXT, FontMgr.RECKENER, (int)(BTN_FONT_SIZE*0.7f),
                Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 1f);
            return txt;
        }

        private static Graphic CreateResumeBtnGfx() {
            Text txt = new Text(RESUME_BTN_TXT, FontMgr.RECKENER, BTN_FONT_SIZE,
                Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 2f);
            return txt;
        }

        /// <summary>
        /// Uses the 70 by 42 nav bounds and the shared OK_BTN_GFX built by Initialize.
        /// </summary>
        public static Button CreateOKBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups,
                Action onClick) {
            Button btn = new Button(NAV_BTN_BOUNDS, OK_BTN_GFX,
                sceneType, zGroup, zIndex, inputGroups, onClick);
            return btn;
        }

        public static Button CreateBackBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups,
                Action onClick) {
            Button btn = new Button(NAV_BTN_BOUNDS, BACK_BTN_GFX,
                sceneType, zGroup, zIndex, inputGroups, onClick);
            return btn;
        }

        /// <summary>
        /// Uses the smaller 40 by 22 START bounds and the START graphic that Initialize shifted on
        /// x.
        /// </summary>
        public static Button CreateStartBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups,
                Action onClick) {
            Button btn = new Button(START_BTN_BOUNDS, START_BTN_GFX,
                sceneType, zGroup, zIndex, inputGroups, onClick);
            return btn;
        }

        /// <summary>
        /// Uses the 110 by 42 resume bounds with full-size RESUME text.
        /// </summary>
        public static Button CreateResumeBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups,
                Action onClick) {
            Button btn = new Button(RESUME_BTN_BOUNDS, RESUME_BTN_GFX,
                sceneType, zGroup, zIndex, inputGroups, onClick);
            return btn;
        }

        /// <summary>
        /// A 30 by 30 square button at the origin. The green option icon fills the first and fourth
        /// graphic slots and a copy darkened by 0.25 fills the second and third. Both locals are
        /// freed right after the Button is constructed, so any change to them has to happen before
        /// that call.
        /// </summary>
        public static Button CreatePauseBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups,
                Action onClick) {
            float size = 15f;
            AABBox queueBounds = new AABBox(-size, size, -size, size);
            Graphic graphic = UiButton.GetOptionGfx();
            Graphic disabledGraphic = UiButton.GetOptionGfx();
            graphic.setColor(Base.SHIELD_GREEN);
            disabledGraphic.setColor(ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.25f));
            Button queueBtn = new Button(Vector2Util.ZERO, (int)queueBounds.width_, (int)queueBounds.height_,
                    graphic, disabledGraphic, disabledGraphic, graphic,
                    sceneType, zGroup, zIndex, inputGroups, onClick);
            graphic.free();
            disabledGraphic.free();

            return queueBtn;
        }

        /// <summary>
        /// Same layout as CreatePauseBtn, with reject crosses of size 6 (cSize 5) in place of the
        /// option icon.
        /// </summary>
        public static Button CreateCloseBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups,
                Action onClick) {
            float size = 15f;
            AABBox closeBounds = new AABBox(-size, size, -size, size);
            Graphic graphic = CreateRejectGraphic(6f, Base.SHIELD_GREEN);
            Graphic disabledGraphic = CreateRejectGraphic(6f, ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.25f));
            Button closeBtn = new Button(Vector2Util.ZERO, (int)closeBounds.width_, (int)closeBounds.height_,
                    graphic, disabledGraphic, disabledGraphic, graphic,
                    sceneType, zGroup, zIndex, inputGroups, onClick);
            graphic.free();
            disabledGraphic.free();
            return closeBtn;
        }

        /// <summary>
        /// A six-vertex check mark scaled by the floored size, filled SHIELD_GREEN with a clear,
        /// zero-width outline. Example: size 6.9 floors to 6, giving (-6, 1), (-4, -1), (-2, 1),
        /// (4, -5), (6, -3) and (-2, 5).
        /// </summary>
        public static Graphic CreateAcceptGraphic(float size) {
            size = Mathf.Floor(size);

            Points.Add(new Vector2(-size, (1f/6f)*size));
            Points.Add(new Vector2((-2f/3f)*size, (-1f/6f)*size));
            Points.Add(new Vector2((-1f/3f)*size, (1f/6f)*size));

            Points.Add(new Vector2((2f/3f)*size, (-5f/6f)*size));
            Points.Add(new Vector2(size, (-1f/2f)*size));
            Points.Add(new Vector2((-1f/3f)*size, (5f/6f)*size));

            VectorArt vArt = new VectorArt(Points, true, ColorUtil.CLEAR, 0f, Base.SHIELD_GREEN);
            Points.Clear();
            return vArt;
        }

        /// <summary>
        /// Same cross in the default SHIELD_GREEN.
        /// </summary>
        public static Graphic CreateRejectGraphic(float size) {
            return CreateRejectGraphic(size, Base.SHIELD_GREEN);
        }

        /// <summary>
        /// A twelve-vertex X. cSize is the floored size times 5/6, and each arm is built from
        /// thirds of cSize. Example: size 6 gives cSize 5, with tips at (-5, 3.33) and (-3.33, 5)
        /// and notches at (0, 1.67) and (1.67, 0). The fill is the given color and the outline is
        /// clear with zero width.
        /// </summary>
        public static Graphic CreateRejectGraphic(float size, Color color) {
            size = Mathf.Floor(size);

            float cSize = size * (5/6f);

            Points.Add(new Vector2(-cSize, (2f/3f)*cSize));
            Points.Add(new Vector2((-2f/3f)*cSize, cSize));
            Points.Add(new Vector2(0f, (1f/3f)*cSize));
            Points.Add(new Vector2((2f/3f)*cSize, cSize));
            Points.Add(new Vector2(cSize, (2f/3f)*cSize));
            Points.Add(new Vector2((1f/3f)*cSize, 0f));
            Points.Add(new Vector2(cSize, (-2f/3f)*cSize));
            Points.Add(new Vector2((2f/3f)*cSize, -cSize));
            Points.Add(new Vector2(0f, (-1f/3f)*cSize));
            Points.Add(new Vector2((-2f/3f)*cSize, -cSize));
            Points.Add(new Vector2(-cSize, (-2f/3f)*cSize));
            Points.Add(new Vector2((-1f/3f)*cSize, 0f));
            
            VectorArt vArt = new VectorArt(Points, true, ColorUtil.CLEAR, 0f, color);
            Points.Clear();
            return vArt;
        }

        /// <summary>
        /// Subclasses own placement. This class reads pos_ only in getPosition and getBounds, so a
        /// move implementation must keep pos_ in step or hit-testing drifts from the graphics.
        /// </summary>
        public abstract void move(Vector2 dist);

        public abstract void moveTo(Vector2 pos);

        public abstract void setZIndex(int zIndex);

        public abstract int getZIndex();

        public abstract void setAlpha(float alpha);

        public abstract float getAlpha();

        public abstract void setVisible(bool visible);
        
        public abstract bool getVisible();

        public abstract void setLocked(bool locked);

        public abstract bool getLocked();

        /// <summary>
        /// Empty per-frame hooks. Subclasses with timers or animation override them.
        /// </summary>
        public virtual void update(float elapsedTime) {
        }

        public virtual void updateGraphics(float elapsedTime) {
        }

        /// <summary>
        /// The flag is passed straight through to the subclass.
        /// </summary>
        public abstract void onClick(bool playSnd);

        /// <summary>
        /// Convenience overload that always passes true for playSnd.
        /// </summary>
        public void onClick() {
            this.onClick(true);
        }

        /// <summary>
        /// Clears only the started flag, so isStarted reports false afterwards. Overrides that
        /// release graphics should still call this base version.
        /// </summary>
        public virtual void free() {
            this.started_ = false;
        }
    }
}
