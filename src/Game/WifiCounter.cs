/*
 * Shows the player's wifi count as a centered row of icon, number and add button around pos_.
 * update polls PlayerStats each frame and, only when the count changes, resets the text and relays
 * all three pieces, since the number's width changes. move and moveTo shift the pieces together
 * with pos_.
 */
using Collision;
using Gfx;
using Math;
using Scene;
using System;
using UnityEngine;
using Util;

namespace Game
{
	public class WifiCounter : IFreeable
	{
		private static readonly float COUNT_ICON_SPACER = 2.5f;

		#region init
		public WifiCounter(Vector2 pos, SceneType sceneType, uint inputFlags, Action onAddWifiClick)
		{
			pos_ = pos;
			lastWifiCount_ = PlayerStats.Instance.getWifi();
            onAddWifiClick_ = onAddWifiClick;

			Graphic wifiGfx = UiButton.GetWifiGfx();
			Graphic addWifiGfx = UiButton.GetAddWifiGfx();

			Text wifiCount = new Text(lastWifiCount_.ToString(), FontMgr.RECKENER, 14, Base.SHIELD_GREEN, TextAlignment.Center);

			addWifiGfx.setScale(0.6f);
			// Cloned after setScale so the pressed art keeps the 0.6 scale, then darkened by 0.25.
			Graphic addWifiDownGfx = addWifiGfx.Clone() as Graphic;
			addWifiDownGfx.setColor(ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.25f));

			addWifiBtn_ = new Button(new CollisionCircle(Vector2Util.ZERO, 25), addWifiGfx,
				addWifiDownGfx, addWifiDownGfx, addWifiGfx,
				sceneType, ZGroup.OVERLAY, int.MaxValue,
				inputFlags,
				onAddWifi);

			// Traced: text 20, icon 16 and button 24 give a width of 64, so the icon center sits
			// at -24, the text center at -3.5 and the button center at 20 from pos.
			float width = 
				wifiCount.width_ + 2.0f + 
				wifiGfx.width_ + 2.0f + 
				addWifiGfx.width_;

			wifiIconObj_ = new GraphicSceneObject(wifiGfx, sceneType,
				pos + new Vector2(-width * 0.5f + wifiGfx.width_ * 0.5f, 0),
				ZGroup.OVERLAY);
			wifiCountObj_ = new TextSceneObject(wifiCount, sceneType, 
				pos + new Vector2(-width * 0.5f + wifiGfx.width_ + COUNT_ICON_SPACER + wifiCount.width_ * 0.5f, 1.75f),
				ZGroup.OVERLAY);
			addWifiBtn_.moveTo(pos + new Vector2(width * 0.5f - addWifiGfx.width_ * 0.5f, 0));

			SceneMgr.Instance.addSceneObject(wifiCountObj_);
			SceneMgr.Instance.addSceneObject(wifiIconObj_);

			// The local art and text are freed once the scene objects and button are built.
			addWifiDownGfx.free();
			wifiGfx.free();
			addWifiGfx.free();
			wifiCount.free();
		}
		#endregion

		#region pos
		public void moveTo(Vector2 pos)
		{
			// Turned into a delta so every piece keeps its offset from pos_.
			move(pos - pos_);
		}

		public void move(Vector2 dist)
		{
			pos_ += dist;

			addWifiBtn_.move(dist);
			wifiIconObj_.move(dist);
			wifiCountObj_.move(dist);
		}
		#endregion

		#region update
		public void update(float elapsedTime)
		{
			uint wifi = PlayerStats.Instance.getWifi();
			// Only a change in count triggers the re-layout below.
			if (lastWifiCount_ != wifi)
			{
				lastWifiCount_ = wifi;

				wifiCountObj_.setText(lastWifiCount_.ToString());

				float width = 
					wifiCountObj_.width_ + 2.0f + 
					wifiIconObj_.width_ + 2.0f + 
					addWifiBtn_.width_;

				wifiIconObj_.moveTo(pos_ + 
					new Vector2(-width * 0.5f + wifiIconObj_.width_ * 0.5f, 0));
				wifiCountObj_.moveTo(pos_ + 
					new Vector2(-width * 0.5f + wifiIconObj_.width_ + COUNT_ICON_SPACER + 
						wifiCountObj_.width_ * 0.5f, 1.75f));
				addWifiBtn_.moveTo(pos_ + 
					new Vector2(width * 0.5f - addWifiBtn_.width_ * 0.5f, 0));
			}
		}
		#endregion

		private void onAddWifi()
		{
            onAddWifiClick_();
		}

		#region fields
		private Vector2 pos_;
		private uint lastWifiCount_;

		private TextSceneObject wifiCountObj_;
		private GraphicSceneObject wifiIconObj_;
		private Button addWifiBtn_;

        private Action onAddWifiClick_;
		#endregion

		#region free
		public void free()
		{
			wifiCountObj_.free();
			wifiIconObj_.free();
			addWifiBtn_.free();
		}
		#endregion
	}
}
