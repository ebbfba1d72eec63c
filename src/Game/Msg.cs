/*
 * Shows one log line that types itself out letter by letter and then fades away, drawn as a text
 * object over a translucent background box. Each Msg is also a node in a circular doubly linked
 * list. A node built with the parameterless constructor points to itself and acts as the list's
 * sentinel. update() advances the fade and the typing, and resizes the background as the text
 * grows. finishTyping() jumps to the full text. free() unlinks the node before releasing both
 * scene objects.
 */
using System;
using System.Linq;

using Gfx;
using Util;
using Scene;
using Collision;

using UnityEngine;

namespace Game {
	public class Msg : IUpdatedConditional, IFreeable {
		static readonly float FADE_TIME = 2.0f;
		static readonly Math.Range TYPING_SPD_RANGE = new Math.Range(0.025f, 0.05f);
		static readonly float TYPING_UNDERLINE_PERIOD = 2.0f;
		
		static readonly float BG_PRE_BUFFER = 50;
		static readonly float BG_POST_BUFFER = 5;
		static readonly Color BG_COLOR = ColorUtil.CreateColor(ColorUtil.BLACK, 0.5f);
		
		/// <summary>
		/// Links in the circular list; a lone node points to itself in both directions.
		/// </summary>
		internal Msg prev_;
		internal Msg next_;

		string prefix_;
		string text_;
		bool typing_;
		float timeToNextLetter_;
		int letterCount_;
		float elapsedTime_;
		float height_;
		float fadeDelay_;

		TextSceneObject textObj_;
		GraphicSceneObject bgObj_;

		public Msg(string prefix, string text, Font font, int fontSize, MsgType type, float maxWidth, SceneType sceneType, ZGroup zGroup, float fadeDelay) : this(prefix, text, font, fontSize, type, maxWidth, sceneType, zGroup, fadeDelay, 0) {}

		public Msg(string prefix, string text, Font font, int fontSize, MsgType type, float maxWidth, SceneType sceneType, ZGroup zGroup, float fadeDelay, int zIndex) : this() {
			elapsedTime_ = 0;
			timeToNextLetter_ = 0;
			letterCount_ = 0;
			typing_ = true;
			prefix_ = prefix;
			text_ = text;
			fadeDelay_ = fadeDelay;

			// Only the prefix is shown at first. Its colour is the type's colour darkened by a
			// random amount up to 0.15, so lines of the same type differ slightly.
			Text prefixText = new Text(prefix, font, fontSize, ColorUtil.DarkenedCopy(type.color_, Math.RandomMgr.Instance.randFloatUpto(0.15f)), UnityEngine.TextAlignment.Left, maxWidth);

			textObj_ = new TextSceneObject(prefixText, sceneType, zGroup, zIndex);
			prefixText.free();

			height_ = textObj_.height_;

			// The box reaches BG_PRE_BUFFER left of the origin and BG_POST_BUFFER past the text
			// width, and is centred vertically on the text height.
			VectorArt va = new VectorArt(new Math.AABBox(-BG_PRE_BUFFER, textObj_.width_+BG_POST_BUFFER, -height_*0.5f, height_*0.5f), BG_COLOR, 0, BG_COLOR);
			bgObj_ = new GraphicSceneObject(va, sceneType, zGroup, zIndex);
			va.free();

			SceneMgr.Instance.addSceneObject(bgObj_);
			SceneMgr.Instance.addSceneObject(textObj_);
		}
		/// <summary>
		/// Sentinel constructor: it creates no scene objects, so only the list methods may be
		/// called on such a node.
		/// </summary>
		internal Msg() {
			next_ = this;
			prev_ = this;
		}

		/// <summary>
		/// Relinks the neighbours, then points the node at itself so a second call leaves the list
		/// unchanged.
		/// </summary>
		internal void removeFromList() {
			prev_.next_ = next_;
			next_.prev_ = prev_;
			prev_ = this;
			next_ = this;
		}

		internal void addAfter(Msg o) {
			o.next_ = next_;
			o.prev_ = this;
			next_.prev_ = o;
			next_ = o;
		}

		internal void addBefore(Msg o) {
			o.next_ = this;
			o.prev_ = prev_;
			prev_.next_ = o;
			prev_ = o;
		}

		public void update(float elapsedTime) {
			elapsedTime_ += elapsedTime;
			if(elapsedTime_ > fadeDelay_) {
				// Alpha falls linearly to zero over FADE_TIME. For example, with a delay of 5 at 6
				// seconds elapsed it is 1 - 1/2 = 0.5.
				float alpha = 1 - (elapsedTime_ - fadeDelay_) / FADE_TIME;
				bgObj_.setAlpha(alpha);
				textObj_.setAlpha(alpha);
			}
			if(typing_) {
				timeToNextLetter_ -= elapsedTime;
				// A long frame can pay for several letters at once. Each letter adds a delay taken
				// from TYPING_SPD_RANGE.
				while(timeToNextLetter_ < 0) {
					timeToNextLetter_ += TYPING_SPD_RANGE.getValue(Math.RandomMgr.Instance.randFloat());
					letterCount_++;
				}

				// letterCount_ keeps growing after the text is complete, so the length is clamped.
				string toDisplay = text_.Substring(0, Mathf.Min(text_.Length, letterCount_));
				// The underline cursor shows during the first half of each period, so it blinks on
				// for one second and off for one.
				if(elapsedTime_ % TYPING_UNDERLINE_PERIOD < TYPING_UNDERLINE_PERIOD*0.5f) {
					toDisplay += "_";
				}
				textObj_.setText(prefix_ + " " + toDisplay);

				float newHeight = textObj_.height_;
				// The box is rebuilt when the height changes or the text outgrows it. Its width
				// only grows, never shrinks.
				if(newHeight != height_ || bgObj_.width_-BG_PRE_BUFFER < textObj_.width_+BG_POST_BUFFER) {
					height_ = newHeight;

					float bgWidth = Mathf.Max(bgObj_.width_-BG_PRE_BUFFER, textObj_.width_+BG_POST_BUFFER);
					VectorArt va = new VectorArt(new Math.AABBox(-BG_PRE_BUFFER, bgWidth, -height_*0.5f, height_*0.5f), BG_COLOR, 0, BG_COLOR);
					bgObj_.setGraphic(va);
					va.free();
				}
			}
		}

		public bool doneUpdating() {
			// True once the fade has begun and the background alpha has reached zero, about
			// FADE_TIME after fadeDelay_.
			return elapsedTime_ > fadeDelay_ && bgObj_.getAlpha() <= 0;
		}

		/// <summary>
		/// Leaves letterCount_ unchanged, so hasLettersLeftToType() still reports unfinished
		/// typing.
		/// </summary>
		public void finishTyping() {
			typing_ = false;
			textObj_.setText(prefix_ + " " + text_);

			height_ = textObj_.height_;

			float bgWidth = Mathf.Max(bgObj_.width_-BG_PRE_BUFFER, textObj_.width_+BG_POST_BUFFER);
			VectorArt va = new VectorArt(new Math.AABBox(-BG_PRE_BUFFER, bgWidth, -height_*0.5f, height_*0.5f), BG_COLOR, 0, BG_COLOR);
			bgObj_.setGraphic(va);
			va.free();
		}

		public float getHeight() {
			return height_;
		}

		public void move(Vector2 dist) {
			bgObj_.move(dist);
			textObj_.move(dist);
		}

		public void moveTo(Vector2 pos) {
			bgObj_.moveTo(pos);
			textObj_.moveTo(pos);
		}

		public bool hasLettersLeftToType() {
			return text_.Length > letterCount_;
		}

		public void free() {
			removeFromList();
			textObj_.free();
			bgObj_.free();
		}
	}
}
