/*
 * Stacks messages in a box, newest at the top edge, or at the bottom edge when movesUp_ is set.
 * Each new message pushes older ones along. Messages kept in the sentinel list msgs_, newest
 * first, are repositioned on every display and update. Any that no longer fit or have finished
 * fading are freed.
 */
using System;
using System.Collections.Generic;

using Collision;
using Gfx;
using Scene;
using Sound;
using Input;
using Util;

using UnityEngine;

namespace Game {
	public class MsgLog {
		static readonly float DEFAULT_FADE_DELAY = 5;
		public static readonly int DEFAULT_MSG_FONT_SIZE = 8;
		
		/// <summary>
		/// With a single entry the suffix is always "&gt;", so an info line is prefixed
		/// "~/Log&gt;".
		/// </summary>
		static readonly List<string> PREFIXES = new List<string>() { ">"};
		static readonly int PREFIXE_COUNT = PREFIXES.Count;

		Font font_;
		int fontSize_;
		Math.AABBox dims_;
		float msgFadeDelay_;
		bool movesUp_;
		SceneType sceneType_;
		int logMsgCount_;

		/// <summary>
		/// Sentinel node; msgs_.next_ is the newest message.
		/// </summary>
		Msg msgs_ = new Msg();

		public MsgLog(Math.AABBox dimensions, SceneType sceneType) : this(dimensions, sceneType, false, FontMgr.DROID_MONO) {}
		public MsgLog(Math.AABBox dimensions, SceneType sceneType, bool movesUp) : this(dimensions, sceneType, movesUp, FontMgr.DROID_MONO) {}
		public MsgLog(Math.AABBox dimensions, SceneType sceneType, bool movesUp, Font font) : this(dimensions, sceneType, movesUp, font, DEFAULT_MSG_FONT_SIZE, DEFAULT_FADE_DELAY) {}

		public MsgLog(Math.AABBox dimensions, SceneType sceneType, bool movesUp, Font font, int fontSize) : this(dimensions, sceneType, movesUp, font, fontSize, DEFAULT_FADE_DELAY) {}

		public MsgLog(Math.AABBox dimensions, SceneType sceneType, bool movesUp, Font font, int fontSize, float msgFadeDelay) {
			dims_ = dimensions;
			sceneType_ = sceneType;
			movesUp_ = movesUp;
			font_ = font;
			fontSize_ = fontSize;
			logMsgCount_ = 0;
			msgFadeDelay_ = msgFadeDelay;
		}

		public void displayMsg(string text, MsgType type) {
			string suffix = PREFIXES[logMsgCount_ % PREFIXE_COUNT];

			Msg msg = new Msg(type.getPrefix() + suffix, text, font_, fontSize_, type, dims_.width_, sceneType_, ZGroup.MSG_LOG, msgFadeDelay_);

			Vector2 pos = movesUp_ ? dims_.bottomLeft_ : dims_.topLeft_;
			
			// Half a height is added before moveTo and half after, so each message is placed by
			// its centre and the running y ends at its far edge.
			float offset = msg.getHeight() * (movesUp_ ? -0.5f : 0.5f);
			pos.y += offset;
			msg.moveTo(pos);
			pos.y += offset;

			Msg m;
			for(m = msgs_.next_;m != msgs_;m = m.next_) {
				offset = m.getHeight() * (movesUp_ ? -0.5f : 0.5f);
				pos.y += offset;

				// The first message that crosses dims_.b_ stops the layout, and it and all older
				// ones are freed below.
				if(pos.y > dims_.b_) {
					break;
				}

				// Older messages are shown in full as soon as a newer one arrives.
				m.finishTyping();
				m.moveTo(pos);
				pos.y += offset;
			}
			// Frees from m to the end of the list. Each free unlinks m.prev_, and the loop ends
			// when m wraps around to the sentinel.
			while(m != msgs_) {
				m = m.next_;
				m.prev_.free();
			}
			msgs_.addAfter(msg);
			logMsgCount_++;
		}

		public void move(Vector2 dist) {
			dims_.move(dist);
			for(Msg m = msgs_.next_;m != msgs_;m = m.next_) {
				m.move(dist);
			}
		}

		public void update(float elapsedTime) {
			Vector2 pos = movesUp_ ? dims_.bottomLeft_ : dims_.topLeft_;
			Msg m;
			for(m = msgs_.next_;m != msgs_;m = m.next_) {
				m.update(elapsedTime);
				// A fully faded message ends the walk, and it and everything after it are freed.
				if(m.doneUpdating()) {
					break;
				}
				float offset = m.getHeight() * (movesUp_ ? -0.5f : 0.5f);
				pos.y += offset;

				if(pos.y > dims_.b_) {
					break;
				}
				m.moveTo(pos);
				pos.y += offset;
			}
			while(m != msgs_) {
				m = m.next_;
				m.prev_.free();
			}
		}

		public bool isTyping() {
			for(Msg m = msgs_.next_;m != msgs_;m = m.next_) {
				if(m.hasLettersLeftToType()) {
					return true;
				}
			}
			return false;
		}

		public void free() {
			// Each Msg.free unlinks itself, so this drains the list down to the sentinel.
			while(msgs_.next_ != msgs_) {
				msgs_.next_.free();
			}
		}
	}
}
