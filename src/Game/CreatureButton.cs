using UnityEngine;
using System.Collections.Generic;

using Gfx;
using Math;
using Game;
using Util;
using Sound;
using Input;
using Scene;
using Collision;

namespace Game {
	
	/// <summary>
	/// A wave button that fades in, shows a countdown ring until its wave starts, counts remaining
	/// spawns and slides toward a target position set by its owner. Boss and leader waves show no
	/// count and keep the picture centred.
	/// </summary>
	public class CreatureButton : UiButton {
		
		/// <summary>
		/// BUTTON_WIDTH and BUTTON_HEIGHT - The width and height of the button in pixels.
		/// HALF_WIDTH and HALF_HEIGHT - half the width and height of the button in pixels.
		/// </summary>
		public static readonly int BUTTON_WIDTH  = 56;
		public static readonly int BUTTON_HEIGHT = 28;
		/// <summary>
		/// With the 56 by 28 size these are 28 and 14; the button is centred on its position, so
		/// every shape spans minus half to plus half.
		/// </summary>
		public static readonly int HALF_WIDTH    = BUTTON_WIDTH / 2;
		public static readonly int  HALF_HEIGHT    = BUTTON_HEIGHT / 2;
		
		/// <summary>
		/// BG_GFX - The gfx for the button background.
		/// HOVER_BG_GFX - The gfx for the button background when the mouse hovers over.
		/// </summary>
		private static readonly Graphic BG_GFX       = new VectorArt((float)-HALF_WIDTH,  (float)HALF_WIDTH,
																     (float)-HALF_HEIGHT, (float)HALF_HEIGHT, Button.BORDER_COLOR,
																	 Button.BORDER_LINE_WIDTH, Button.BG_COLOR);
		private static readonly Graphic HOVER_BG_GFX = new VectorArt((float)-HALF_WIDTH,  (float)HALF_WIDTH,
																	 (float)-HALF_HEIGHT, (float)HALF_HEIGHT, Button.HOVER_COLOR,
																	 Button.BORDER_LINE_WIDTH, Button.HOVER_COLOR);
		
		/// <summary>
		/// BUTTON_SHAPE - The collisionmask for this button.
		/// </summary>
		private static readonly CollisionShape BUTTON_SHAPE = new CollisionPoly((float)-HALF_WIDTH, (float)HALF_WIDTH,
																		   (float)-HALF_HEIGHT, (float)HALF_HEIGHT);
		
		/// <summary>
		/// QTY_OFFSET - The offset of the count text.
		/// QTY_FONT_SIZE - The size of the font for the count.
		/// </summary>
		private static readonly Vector2 QTY_OFFSET = new Vector2(-HALF_WIDTH * 0.5f, 1);
		/// <summary>
		/// The count sits in the left half, centred a quarter of the width (14 pixels) left of
		/// centre, and the picture sits the same distance to the right.
		/// </summary>
		private static readonly int		QTY_FONT_SIZE = 12;
		
		/// <summary>
		/// TYPE_OFFSET - The offset from the center for creature type gfx.
		/// </summary>
		private static readonly Vector2 TYPE_OFFSET = new Vector2(HALF_WIDTH * 0.5f, 0);
		
		/// <summary>
		/// TIMER_BG - The background color to display behind the timer part.
		/// </summary>
		private static readonly Color TIMER_BG = ColorUtil.CreateColor(ColorUtil.GREY, 0.35f);
		
		/// <summary>
		/// FADE_IN_TIME - Number of seconds it takes to fade into view.
		/// </summary>
		private static readonly float FADE_IN_TIME = 0.5f;
		
		/// <summary>
		/// FADE_OUT_TIME - Number of seconds it takes to fade out of view.
		/// </summary>
		private static readonly float FADE_OUT_TIME = 0.5f;
		
		/// <summary>
		/// SHIFT_MAX_SPD - The maximum speed the button moves when shifting to make room for more buttons.
		/// SHIFT_MIN_SPD - The minimum speed the button moves when shifting.
		/// SHIFT_ACCEL - The acceleration rate when this button shifts.
		/// SHIFT_DECEL - The deceleration rate when this button shifts.
		/// </summary>
		private static readonly float SHIFT_MAX_SPD = 250;
		private static readonly float SHIFT_MIN_SPD = 5;
		private static readonly float SHIFT_ACCEL = 175;
		/// <summary>
		/// Deceleration is lower than acceleration, so the braking distance v*v/(2*SHIFT_DECEL) is
		/// long; at the 250 cap it is 250*250/150, about 417 pixels.
		/// </summary>
		private static readonly float SHIFT_DECEL = 75;
		
		/// <summary>
		/// TYPE_SHIFT_ACCEL - The acceleration rate when the pic shifts towards the center of the button.
		/// TYPE_SHIFT_DECEL - The deceleration rate when the pic shifts towards the center of the button.
		/// TYPE_SHIFT_MIN_SPD - The minimum speed the type pic moves at when shifting.
		/// TYPE_SHIFT_MAX_SPD - The maximum speed the type pic moves at when shifting.
		/// </summary>
		private static readonly float TYPE_SHIFT_ACCEL   = 50;
		private static readonly float TYPE_SHIFT_DECEL   = 35;
		private static readonly float TYPE_SHIFT_MIN_SPD = 2.5f;
		/// <summary>
		/// At the 150 cap the braking distance is 150*150/70, about 321 pixels, far more than the
		/// 14 pixel slide, so in practice the picture only accelerates and then snaps onto the
		/// centre.
		/// </summary>
		private static readonly float TYPE_SHIFT_MAX_SPD = 150;
		
		/// <summary>
		/// QTY_FADE_OUT_TIME - The amount of time it takes to fade out the qty when the wave is finished.
		/// </summary>
		private static readonly float QTY_FADE_OUT_TIME = 0.5f;
		
		/// <summary>
		/// BUTTON_POINTS - The list of points for the shape of the button, used by the timer object.
		/// </summary>
		private static readonly List<Vector2> BUTTON_POINTS = ListUtil.Create(
			new Vector2(-HALF_WIDTH, -HALF_HEIGHT), new Vector2( HALF_WIDTH, -HALF_HEIGHT),
			new Vector2( HALF_WIDTH,  HALF_HEIGHT), new Vector2(-HALF_WIDTH,  HALF_HEIGHT));
		
		/// <summary>
		/// The target position of the button.
		/// For shifting over to make room for more buttons.
		/// </summary>
		private Vector2 targetPos_;
		
		/// <summary>
		/// The distance between the target position and the current position.
		/// </summary>
		private Vector2 dist_;
		
		/// <summary>
		/// The speed this button is currently shifting at in pixels/second.
		/// </summary>
		private float spd_;
		
		/// <summary>
		/// A reference to the corresponding WaveInfo object.
		/// </summary>
		private WaveInfo waveRef_;
		
		/// <summary>
		/// btnObj_ - The SceneObject for the general button background.
		/// qtyObj_ - The SceneObject for the spawn quantity.
		/// typeObj_ - The SceneObject for the creature type representation.
		/// recastTimer_ - The TimerShape object for the recast timer around the outside of the button.
		/// interObj_ - The InteractiveObject for capturing input related events.
		/// </summary>
		private GraphicSceneObject btnObj_;
		private TextSceneObject    qtyObj_;
		private GraphicSceneObject typeObj_;
		private TimerShape         recastTimer_;
		
		private InteractiveObject interObj_;
		
		/// <summary>
		/// How many seconds into the incoming wave this button is in.
		/// </summary>
		private float currTime_;
		
		/// <summary>
		/// How many seconds to the start of the incoming wave this button is at when created.
		/// </summary>
		private float timeLeft_;
		
		/// <summary>
		/// clicked_ - whether the button is currently clicked or not (maintained seperate from Button because Input object is only
		/// 		   visible once created, and button recasting would erase the clicked state otherwise)
		/// visible_ - Whether this button is visible or not.
		/// fadingOut_ - whether the button is currently fading out or not.
		/// </summary>
		private bool clicked_;
		private bool visible_;
		private bool fadingOut_;
		
		/// <summary>
		/// The alpha value for the quantity, which may be different from the background alpha.
		/// </summary>
		private float qtyAlpha_;
		
		/// <summary>
		/// The speed the type pic is shifting at.
		/// </summary>
		private float typeSpd_;
		
		/// <summary>
		/// The distance between the center of the type pic and its targeted position.
		/// </summary>
		private Vector2 typeOffset_;
		
		public CreatureButton(Vector2 pos, WaveInfo waveRef) {
			pos_ = pos;
			targetPos_ = pos;
			waveRef_ = waveRef;
			
			Graphic typeGfx = waveRef.type_.gfx_.Clone() as Graphic;
			// Boss and leader pictures start centred, so their offset is zero and the
			// slide-to-centre step in update never runs for them.
			if(waveRef.type_.subType_ != CreatureSubType.BOSS && waveRef.type_.subType_ != CreatureSubType.LEADER) {
				typeOffset_ = TYPE_OFFSET;
			} else {
				typeOffset_.x = 0; typeOffset_.y = 0;
			}
			
			Text qtyText = new Text(waveRef.qty_.ToString(), FontMgr.DROID_BOLD, QTY_FONT_SIZE, waveRef.type_.getDescColor(), TextAlignment.Center);
			
			btnObj_  = new GraphicSceneObject(BG_GFX, SceneType.OVERLAY, pos);
			typeObj_ = new GraphicSceneObject(typeGfx, SceneType.OVERLAY, pos);
			// The picture is offset from the shared position so move() can shift all parts by the
			// same amount and keep their relative layout.
			typeObj_.move(typeOffset_);
			
			qtyObj_  = new TextSceneObject(qtyText, SceneType.OVERLAY, pos);
			qtyObj_.move(QTY_OFFSET);
			
			// The scene objects were built from these, so the local text and graphic are freed
			// here and not kept.
			qtyText.free(); typeGfx.free();
			
			SceneMgr.Instance.addSceneObject(btnObj_);
			// The count object is still created, moved and faded for boss and leader waves but is
			// never added to the scene, so it never shows.
			if(waveRef.type_.subType_ != CreatureSubType.BOSS && waveRef.type_.subType_ != CreatureSubType.LEADER) {
				SceneMgr.Instance.addSceneObject(qtyObj_);
			}
			SceneMgr.Instance.addSceneObject(typeObj_);
			
			recastTimer_ = new TimerShape(BUTTON_POINTS, Vector2Util.ZERO, TIMER_BG, SceneType.OVERLAY, ZGroup.DEFAULT, 0);
			recastTimer_.moveTo(pos);
			// The ring starts hidden; update shows it while the wave has not started.
			recastTimer_.setVisible(false);
			
			interObj_ = new InteractiveObject(BUTTON_SHAPE, SceneType.OVERLAY, ZGroup.DEFAULT, 0,
				InputGroup.GAMEPLAY.flag_, false, onClick, onHover, onHoverOut);
			
			InputMgr.Instance.addInteractiveObject(interObj_);
			interObj_.move(pos);
			
			// timeLeft_ is the countdown length when the button was made; update derives the
			// elapsed time from it, so the ring fills from 0 at creation to 1 at wave start.
			currTime_ = 0; clicked_ = false; visible_ = true; fadingOut_ = false;
			timeLeft_ = waveRef.getTimeLeft();
			spd_ = 0;
			
			qtyAlpha_ = 1;
			typeSpd_ = 0;
			
			// make the button invisible
			setAlpha(0);
		}
		
		public override float height_ { get {return BUTTON_HEIGHT;} }
		public override float width_ { get {return BUTTON_WIDTH;} }
		
		/// <summary>
		/// Returns descriptions of the creature type associated with this button.
		/// </summary>
		public List<Description> getDescriptions() {
			List<Description> descriptions = new List<Description>();
			
			string name = waveRef_.type_.getDescName();
			Color color = waveRef_.type_.getDescColor();
			
			Description desc = new Description(DescriptionType.NAME, name, color);
			descriptions.Add(desc);
			
			desc = new Description(DescriptionType.HP, waveRef_.hp_.ToString());
			descriptions.Add(desc);
			
			if(waveRef_.def_ != 0) {
				desc = new Description(DescriptionType.DEF, waveRef_.def_.ToString());
				descriptions.Add(desc);
			}
			
			if(waveRef_.type_.description_ != string.Empty) {
				desc = new Description(DescriptionType.DESCRIPTION, waveRef_.type_.description_);
				descriptions.Add(desc);
			}
			
			return descriptions;
		}
		
		public override AABBox getBounds() {
			// Bounds use the floored position to match the whole-pixel offsets applied in move().
			float x = Mathf.Floor(pos_.x);
			float y = Mathf.Floor(pos_.y);
			
			return new AABBox(x  - HALF_WIDTH, x  + HALF_WIDTH,
			                  y - HALF_HEIGHT, y + HALF_HEIGHT);
		}
		
		// make sure we move all scene objects to the nearest whole pixel
		// so even if the timer is cutting off around the sides we're not going to get lines blurring across the button
		public override void move(Vector2 dist) {
			pos_ += dist;
			
			// The offset is taken against the background's actual position rather than dist, so
			// rounding does not build up: after moves of 0.4 and 0.4 the parts move 0 and then 0
			// (floor 0.8 is 0), and once pos_ is a pixel ahead they catch up by 1.
			Vector2 posOffset = pos_ - btnObj_.getPosition();
			
			posOffset.x = Mathf.Floor(posOffset.x);
			posOffset.y = Mathf.Floor(posOffset.y);
			
			btnObj_.move(posOffset);
			typeObj_.move(posOffset);
			recastTimer_.move(posOffset);
			qtyObj_.move(posOffset);
			
			interObj_.move(posOffset);
		}
		
		public override void moveTo(Vector2 pos) {
			// Relative to pos_ rather than the drawn position, so the floor in move() applies the
			// same way.
			Vector2 dist = pos - pos_;
			move(dist);
		}
		
		public void setTargetPosition(Vector2 tgtPos) {
			targetPos_ = tgtPos;
		}
		
		public Vector2 getTargetPosition() {
			return targetPos_;
		}
		
		public bool atTargetPosition() {
			// Exact float equality is reachable because the shift step in update snaps onto the
			// target when the step would overshoot.
			return targetPos_.x == pos_.x && targetPos_.y == pos_.y;
		}
		
		public override void setZIndex(int zIndex) {
			btnObj_.setZIndex(zIndex);
			typeObj_.setZIndex(zIndex);
			recastTimer_.setZIndex(zIndex);
			qtyObj_.setZIndex(zIndex);
		}
		
		public override int getZIndex() {
			return btnObj_.getZIndex();
		}
		
		public override void setAlpha(float alpha) {
			// Only the top is clamped; negative alpha during fade-out is passed through and
			// finishedFading waits for the background to report exactly 0.
			if(alpha > 1) {
				alpha = 1;
			}
			btnObj_.setAlpha(alpha);
			typeObj_.setAlpha(alpha);
			recastTimer_.setAlpha(alpha);
			// The count is faded on its own scale, so it can be hidden while the rest stays
			// opaque.
			qtyObj_.setAlpha(alpha * qtyAlpha_);
		}
		
		public override float getAlpha() {
			return btnObj_.getAlpha();
		}
		
		public override void setVisible(bool visible) {
			if(visible_ != visible) {
				visible_ = visible;
				if(visible) {
					btnObj_.setVisible(true);
					typeObj_.setVisible(true);
					qtyObj_.setVisible(true);
					
					//both this and update control recast timer visibility
					if(waveRef_.currTime_ < waveRef_.startTime_) {
						recastTimer_.setVisible(true);
					}
				} else {
					btnObj_.setVisible(false);
					typeObj_.setVisible(false);
					recastTimer_.setVisible(false);
					qtyObj_.setVisible(false);
				}
			}
		}
		
		public override bool getVisible() {
			return visible_;
		}
		
		public override void setLocked(bool locked) { }
		public override bool getLocked() { return false; }
		
		public override void update(float elapsedTime) {
			// see if we need to fade out the qty
			uint spawnsLeft = waveRef_.getSpawnsLeft();
			// Once the wave has no spawns left, the count fades over QTY_FADE_OUT_TIME, and only
			// after it reaches 0 does the picture slide to the centre.
			if(spawnsLeft == 0) {
				// simple text fade out
				qtyAlpha_ -= elapsedTime/QTY_FADE_OUT_TIME;
				if(qtyAlpha_ <= 0) {
					qtyAlpha_ = 0;
					// fancy slide the type entry to the center of the button
					if(typeOffset_.x != 0) {
						// the below math is predicated on the button being centered on 0,0
						float minDistToDecel = typeSpd_*typeSpd_/TYPE_SHIFT_DECEL * 0.5f;
						if(typeOffset_.x <= minDistToDecel) {
							typeSpd_ -= TYPE_SHIFT_DECEL * elapsedTime;
							if(typeSpd_ < TYPE_SHIFT_MIN_SPD) {
								typeSpd_ = TYPE_SHIFT_MIN_SPD;
							}
						} else {
							typeSpd_ += TYPE_SHIFT_ACCEL * elapsedTime;
							if(typeSpd_ > TYPE_SHIFT_MAX_SPD) {
								typeSpd_ = TYPE_SHIFT_MAX_SPD;
							}
						}
						float dist = typeSpd_ * elapsedTime;

						// Clamping to the remaining offset lands the picture exactly on the centre
						// and leaves typeOffset_.x at 0, which stops this block.
						if(dist >= typeOffset_.x) {
							dist = typeOffset_.x;
							typeSpd_ = 0; // just for safety
						}

						// the distance is only horizontal because this is a simple left->right shfit
						dist_.x = -dist;
						dist_.y = 0;

						typeOffset_.x -= dist;
						typeObj_.move(dist_);
					}
				}
			}
			if(fadingOut_) {
				// update animate fade-out
				float alpha = btnObj_.getAlpha();
				alpha -= elapsedTime/FADE_OUT_TIME;
				setAlpha(alpha);
			} else {
				// Seconds since the button was made, from the wave's shrinking time left; e.g.
				// made at 20 s left, now 5 s left, currTime_ is 15 and the ring shows 0.75.
				currTime_ = timeLeft_ - waveRef_.getTimeLeft();
				
				float alpha = getAlpha();
				float deltaAlpha = elapsedTime/FADE_IN_TIME;
				
				alpha += deltaAlpha;
				setAlpha(alpha);
				
				if(currTime_ < timeLeft_) {
					recastTimer_.setVisible(true);
					recastTimer_.setTimerRatio(currTime_/timeLeft_);
					// The arrow is held back at a ratio of practically 1, so it is not raised on
					// the frame the countdown ends.
					if(currTime_/timeLeft_ < 0.999999f) { //floats are evil
						// create direction arrow if this creature type hasn't been seen yet
						bool alreadySeen = PlayerStats.Instance.hasSeenCreature(waveRef_.type_);
						// Marking the creature seen before showing the arrow means each type gets
						// the pointer only once.
						if(!alreadySeen) {
							PlayerStats.Instance.seenCreatureThisSession(waveRef_.type_);
							UiMgr uiMgr = GameMgr.Instance.getUiMgr();
							AABBox bounds = getBounds();
							uiMgr.showArrow(bounds, SceneType.OVERLAY, WindowPositions.BOTTOM, 2.0f);
						}
					}
				} else {
					recastTimer_.setVisible(false);
				}
				
				string qtyText = qtyObj_.getText();
				// The text is replaced only when the count changes, not each frame.
				string newQtyText = spawnsLeft.ToString();
				if(qtyText != newQtyText) {
					qtyObj_.setText(newQtyText);
				}
			}
			
			// do shift move towards target
			dist_ = targetPos_ - pos_;
			float mag = dist_.magnitude;
			// The direction is normalised before the zero check; the length is only used when it
			// is non-zero.
			dist_.Normalize();
			if(mag != 0) {
				// apply acceleration/deceleration
				// - get distance required to decelerate to zero from current speed
				// - if that distance is < current distance to target, decelerate instead of accelerate
				float distToDecel = spd_*spd_/SHIFT_DECEL * 0.5f;
				if(mag <= distToDecel) {
					spd_ -= SHIFT_DECEL * elapsedTime;
					if(spd_ < SHIFT_MIN_SPD) {
						// The minimum speed keeps the button creeping forward so it still reaches
						// the target after braking to nearly zero.
						spd_ = SHIFT_MIN_SPD;
					}
				} else {
					spd_ += SHIFT_ACCEL * elapsedTime;
					if(spd_ > SHIFT_MAX_SPD) {
						spd_ = SHIFT_MAX_SPD;
					}
				}
				
				// we'll be moving a little bit towards the target this update
				float dist = spd_ * elapsedTime;
				
				// short circuit if moving our distance will send us past the target
				if(dist >= mag) {
					// Snapping to the exact remaining distance is what lets atTargetPosition
					// compare floats exactly.
					dist = mag;
					spd_ = 0; // just to be safe
				}
				
				// final distance to be moved by this update
				dist_ *= dist;
				
				// pos_ is already advanced, so moveTo sees zero distance and move() only re-syncs
				// the parts to the whole-pixel floor of the new position.
				pos_ += dist_;
				moveTo(pos_);
			}
		}
		
		public bool fadingOut() {
			return fadingOut_;
		}
		
		public void fadeOut() {
			fadingOut_ = true;
			// Input is removed at once so a fading button cannot be clicked again or reopen the
			// info panel.
			InputMgr.Instance.removeInteractiveObject(interObj_);
			recastTimer_.setVisible(false);
		}
		
		public bool finishedFading() {
			return fadingOut_ && btnObj_.getAlpha() == 0;
		}
		
		public bool startedSpawning() {
			return waveRef_.startedSpawning();
		}
		
		public bool finishedSpawning() {
			return waveRef_.finishedSpawning();
		}
		
		public bool hasLiveCreatures() {
			return waveRef_.hasLiveCreatures();
		}
		
		/// <summary>
		/// Updates clicked_ and calls the CreatureInfoWindow if we're now clicked.
		/// Don't call when this button has yet to fade in.
		/// </summary>
		public override void onClick(bool playSnd) {
			// Clicking again toggles off. Opening one button unclicks the previous one, so
			// CurrClickedBtn holds at most one button.
			clicked_ = !clicked_;
			
			if(clicked_) {
				btnObj_.setGraphic(HOVER_BG_GFX);
				
				UiMgr uiMgr = GameMgr.Instance.getUiMgr();
				uiMgr.displayCreatureInfo(this);
				
				// The earlier button is unclicked with sound off so only one click sound plays.
				if(CurrClickedBtn != null && CurrClickedBtn != this) {
					CurrClickedBtn.onClick(false);
				}
				CurrClickedBtn = this;
				
				if(playSnd) {
					SoundObj snd = GameMgr.GetButtonClickSnd();
					SoundMgr.Instance.playSound(snd, 100);
				}
			} else {
				CurrClickedBtn = null;
				btnObj_.setGraphic(BG_GFX);
			}
		}
		
		/// <summary>
		/// Sets the clicked status to off and manually makes the necessary callback to close the wave info window.
		/// Called by other buttons when another creature info button is clicked on.
		/// Due to circular reference problems, if you call this directly you will also have to close
		/// the CreatureInfo window.  Don't call directly if possible.
		/// </summary>
		public void unclick() {
			if(clicked_) {
				onClick();
			}
		}
		
		private void onHover() {
			btnObj_.setGraphic(HOVER_BG_GFX);
		}
		
		private void onHoverOut() {
			btnObj_.setGraphic(BG_GFX);
		}
		
		public override void free() {
			btnObj_.free(); qtyObj_.free(); typeObj_.free(); recastTimer_.free();
			interObj_.free();
			
			// Clears the shared current button so a freed button is never unclicked later.
			if(CurrClickedBtn != null && CurrClickedBtn == this) {
				CurrClickedBtn = null;
			}
		}
	}
}
