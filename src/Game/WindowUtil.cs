/*
 * WindowPositions is a fixed set of named flags for which sides of an anchor a popup may use.
 * WindowUtil holds the shared window style values and builds window parts: an X-shaped close
 * button, a box placed beside an anchor inside the display, and background art that is either a
 * plain box or a box whose outline runs out to a point at the anchor. GetWindowBounds yields an
 * anchor point and a box in the form CreateAnchoredWindowBgArt takes. Throughout, y grows
 * downward, so t_ is the smaller y.
 */
using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Util;

namespace Game
{
	public class WindowPositions : CustomEnum<WindowPositions>
	{
		// Borders where the window can go
		internal bool canL_;
		internal bool canR_;
		internal bool canT_;
		internal bool canB_;

		#region constructor
		private WindowPositions(string name, bool canL, bool canR, bool canT, bool canB)
			: base(name)
		{

			canL_ = canL;
			canR_ = canR;
			canT_ = canT;
			canB_ = canB;
		}
		#endregion

		#region can methods
		public bool canLeft()
		{
			return canL_;
		}

		public bool canRight()
		{
			return canR_;
		}

		public bool canTop()
		{
			return canT_;
		}

		public bool canBottom()
		{
			return canB_;
		}
		#endregion

		#region instances
		public static readonly WindowPositions ANY_POSITION = new WindowPositions("AnyPosition",
			true, true, true, true);
		public static readonly WindowPositions LEFT = new WindowPositions("Left",
			true, false, false, false);
		public static readonly WindowPositions RIGHT = new WindowPositions("Right",
			false, true, false, false);
		public static readonly WindowPositions TOP = new WindowPositions("Top",
			false, false, true, false);
		public static readonly WindowPositions BOTTOM = new WindowPositions("Bottom",
			false, false, false, true);

		/// <summary>
		/// Combined sets: VERTICAL allows only top and bottom, HORIZONTAL only left and right.
		/// </summary>
		public static readonly WindowPositions VERTICAL = new WindowPositions("Vertical",
			false, false, true, true);
		public static readonly WindowPositions HORIZONTAL = new WindowPositions("Horizontal",
			true, true, false, false);
		#endregion
	}

	public static class WindowUtil
	{
		#region static constants

		/// <summary>
		/// A 20000-unit square with a clear zero-width border and a 65% black fill, big enough to
		/// dim everything behind a modal window.
		/// </summary>
		public static readonly Graphic DARKENED_BG_ART = new VectorArt(
			new AABBox(-10000, 10000, -10000, 10000), ColorUtil.CLEAR, 0, 
			ColorUtil.CreateColor(ColorUtil.BLACK, 0.65f));
		/// <summary>
		/// Fade durations; UnlockedWindow divides elapsed time by them, so alpha changes by one
		/// over the duration per unit of elapsed time.
		/// </summary>
		public static readonly float FADE_IN_TIME = 0.5f;
		public static readonly float FADE_OUT_TIME = 0.15f;
		public static readonly float HOVER_FADE_TIME = 0.25f;

		public static readonly float WINDOW_ALPHA = 0.9f;
		public static readonly float HOVER_ALPHA = 0.15f;
		public static readonly float HOVER_BORDER = 40;
		public static readonly int TITLE_FONT_SIZE = 24;
		public static readonly int SUBTITLE_FONT_SIZE = 12;

		public static readonly float SPACER = 10;

		/// <summary>
		/// Window fill sits 65% of the way from the button fill to the button hover color; the
		/// border is the button border at half alpha.
		/// </summary>
		public static readonly Color BG_COLOR = ColorUtil.LerpColor(Button.BG_COLOR, Button.HOVER_COLOR, 0.65f);
		public static readonly Color BORDER_COLOR = ColorUtil.CreateColor(Button.BORDER_COLOR, 0.5f);
		public static readonly float BORDER_LINE_WIDTH = Button.BORDER_LINE_WIDTH;
		public static readonly float BORDER = 10;
		public static readonly float TOP_BORDER = 8;
		public static readonly float BOT_BORDER = 10;
		public static readonly float ARROW_SIZE = 10;
		public static readonly float BOUNDS_BORDER = 10;
		public static readonly float BTN_SPACER = 10;

		public static readonly float BG_ALPHA = 1;

		/// <summary>
		/// Scratch outline reused by every CreateAnchoredWindowBgArt call: three arrow points, then
		/// four corners. It must hold seven entries because indexes 0 to 6 are assigned, not added.
		/// </summary>
		private static readonly List<Vector2> Points = ListUtil.Create<Vector2>(7);
		/// <summary>
		/// Two diagonals across a 10-unit square, one per list, that together draw the close X.
		/// </summary>
		private static readonly List<Vector2> XPart1Points = new List<Vector2>
		{
			new Vector2(-5, -5),
			new Vector2(5, 5)
		};
		private static readonly List<Vector2> XPart2Points = new List<Vector2>
		{
			new Vector2(5, -5),
			new Vector2(-5, 5)
		};
		#endregion

		#region create btn
		public static Button CreateCloseBtn(Vector2 pos, Action callback)
		{
			VectorArt vectorArt = new VectorArt(XPart1Points, false, ColorUtil.WHITE, 2);
			VectorArt vectorArt2 = new VectorArt(XPart2Points, false, ColorUtil.WHITE, 2);

			// The two strokes are joined into one graphic before being freed.
			Graphic clickGfx = new Graphic(new Graphic[] { vectorArt, vectorArt2});
			vectorArt.free();
			vectorArt2.free();

			Button retVal = new Button(pos, clickGfx, SceneType.OVERLAY, ZGroup.OVERLAY,
				int.MaxValue,
				InputGroup.GAMEPLAY.flag_,
				callback);

			clickGfx.free();

			return retVal;
		}
		#endregion
		#region create bg art
		/// <summary>
		/// Same as the full overload but drops the chosen side.
		/// </summary>
		public static void GetWindowBounds(AABBox anchorBounds, float contentWidth, float contentHeight, AABBox displayBounds, WindowPositions windowPositions, ref Vector2 outAnchor, ref AABBox outBounds)
		{
			WindowPositions posTemp = WindowPositions.ANY_POSITION;
			GetWindowBounds(anchorBounds, contentWidth, contentHeight, displayBounds, windowPositions, ref outAnchor, ref outBounds, ref posTemp);
		}

		public static void GetWindowBounds(AABBox anchorBounds, float contentWidth, float contentHeight, AABBox displayBounds, WindowPositions windowPositions, 
			ref Vector2 outAnchor, ref AABBox outBounds, ref WindowPositions outPosition)
		{
			// Free space from each anchor edge to the matching display edge; with y growing
			// downward, fromTop is the room above.
			float fromLeft = anchorBounds.l_ - displayBounds.l_;
			float fromRight = displayBounds.r_ - anchorBounds.r_;
			float fromTop = anchorBounds.t_ - displayBounds.t_;
			float fromBot = displayBounds.b_ - anchorBounds.b_;

			// A side counts only if it is allowed and the point ARROW_SIZE past the middle of that
			// anchor edge passes containsPosWithEdge for the display.
			Vector2 pos = new Vector2(anchorBounds.l_ - ARROW_SIZE, anchorBounds.center_.y);
			bool screenL = windowPositions.canL_ && displayBounds.containsPosWithEdge(pos);
			pos.x = anchorBounds.r_ + ARROW_SIZE;
			bool screenR = windowPositions.canR_ && displayBounds.containsPosWithEdge(pos);
			pos.x = anchorBounds.center_.x;
			pos.y = anchorBounds.t_ - ARROW_SIZE;
			bool screenT = windowPositions.canT_ && displayBounds.containsPosWithEdge(pos);
			pos.y = anchorBounds.b_ + ARROW_SIZE;
			bool screenB = windowPositions.canB_ && displayBounds.containsPosWithEdge(pos);

			// Example: content 100 by 60 becomes 120 by 78 with borders, halves 60 and 39. The
			// arrow is added only for the ratios, giving 130 and 88, so 260 units free on the left
			// gives lPercent 2; it is then removed again.
			contentWidth += BORDER + BORDER;
			contentHeight += TOP_BORDER + BOT_BORDER;
			float halfWidth = contentWidth / 2;
			float halfHeight = contentHeight / 2;

			contentWidth += ARROW_SIZE;
			contentHeight += ARROW_SIZE;

			float lPercent = fromLeft / contentWidth;
			float rPercent = fromRight / contentWidth;
			float tPercent = fromTop / contentHeight;
			float bPercent = fromBot / contentHeight;

			contentWidth -= ARROW_SIZE;
			contentHeight -= ARROW_SIZE;

			bool vertical = false;
			// First pass: a side wins outright if the window plus arrow fits there (ratio above 1)
			// while the opposite side is cramped (below 0.35), checked left, right, top, bottom.
			if (screenL && lPercent > 1 && rPercent < 0.35)
			{
				outAnchor.x = anchorBounds.l_;
				outAnchor.y = anchorBounds.center_.y;
				vertical = true;

				outBounds.l_ = outAnchor.x - contentWidth - ARROW_SIZE;
				outBounds.r_ = outAnchor.x - ARROW_SIZE;

				outPosition = WindowPositions.LEFT;
			}
			else if (screenR && rPercent > 1 && lPercent < 0.35)
			{
				outAnchor.x = anchorBounds.r_;
				outAnchor.y = anchorBounds.center_.y;
				vertical = true;

				outBounds.l_ = outAnchor.x + ARROW_SIZE;
				outBounds.r_ = outAnchor.x + contentWidth + ARROW_SIZE;

				outPosition = WindowPositions.RIGHT;
			}
			else if (screenT && tPercent > 1 && bPercent < 0.35)
			{
				outAnchor.x = anchorBounds.center_.x;
				outAnchor.y = anchorBounds.t_;

				outBounds.t_ = outAnchor.y - contentHeight - ARROW_SIZE;
				outBounds.b_ = outAnchor.y - ARROW_SIZE;

				outPosition = WindowPositions.TOP;
			}
			else if (screenB && bPercent > 1 && tPercent < 0.35)
			{
				outAnchor.x = anchorBounds.center_.x;
				outAnchor.y = anchorBounds.b_;

				outBounds.t_ = outAnchor.y + ARROW_SIZE;
				outBounds.b_ = outAnchor.y + contentHeight + ARROW_SIZE;

				outPosition = WindowPositions.BOTTOM;
			}
			else if (screenT && tPercent >= 1 && (tPercent > bPercent || !screenB))
			{
				outAnchor.x = anchorBounds.center_.x;
				outAnchor.y = anchorBounds.t_;

				outBounds.t_ = outAnchor.y - contentHeight - ARROW_SIZE;
				outBounds.b_ = outAnchor.y - ARROW_SIZE;

				outPosition = WindowPositions.TOP;
			}
			else if (screenB && bPercent >= 1)
			{
				outAnchor.x = anchorBounds.center_.x;
				outAnchor.y = anchorBounds.b_;

				outBounds.t_ = outAnchor.y + ARROW_SIZE;
				outBounds.b_ = outAnchor.y + contentHeight + ARROW_SIZE;

				outPosition = WindowPositions.BOTTOM;
			}
			else if (screenL && lPercent >= 1 && (lPercent > rPercent || !screenR))
			{
				outAnchor.x = anchorBounds.l_;
				outAnchor.y = anchorBounds.center_.y;
				vertical = true;

				outBounds.l_ = outAnchor.x - contentWidth - ARROW_SIZE;
				outBounds.r_ = outAnchor.x - ARROW_SIZE;

				outPosition = WindowPositions.LEFT;
			}
			else if (screenR && rPercent >= 1)
			{
				outAnchor.x = anchorBounds.r_;
				outAnchor.y = anchorBounds.center_.y;
				vertical = true;

				outBounds.l_ = outAnchor.x + ARROW_SIZE;
				outBounds.r_ = outAnchor.x + contentWidth + ARROW_SIZE;

				outPosition = WindowPositions.RIGHT;
			}
			else if (lPercent > rPercent && lPercent > tPercent && lPercent > bPercent)
			{
				outAnchor.x = anchorBounds.l_;
				outAnchor.y = anchorBounds.center_.y;
				vertical = true;

				outBounds.l_ = outAnchor.x - contentWidth - ARROW_SIZE;
				outBounds.r_ = outAnchor.x - ARROW_SIZE;

				outPosition = WindowPositions.LEFT;
			}
			else if (rPercent > tPercent && rPercent > bPercent)
			{
				outAnchor.x = anchorBounds.r_;
				outAnchor.y = anchorBounds.center_.y;
				vertical = true;

				outBounds.l_ = outAnchor.x + ARROW_SIZE;
				outBounds.r_ = outAnchor.x + contentWidth + ARROW_SIZE;

				outPosition = WindowPositions.RIGHT;
			}
			else if (tPercent > bPercent)
			{
				outAnchor.x = anchorBounds.center_.x;
				outAnchor.y = anchorBounds.t_;

				outBounds.t_ = outAnchor.y - contentHeight - ARROW_SIZE;
				outBounds.b_ = outAnchor.y - ARROW_SIZE;

				outPosition = WindowPositions.TOP;
			}
			else
			{
				outAnchor.x = anchorBounds.center_.x;
				outAnchor.y = anchorBounds.b_;

				outBounds.t_ = outAnchor.y + ARROW_SIZE;
				outBounds.b_ = outAnchor.y + contentHeight + ARROW_SIZE;

				outPosition = WindowPositions.BOTTOM;
			}
			
			// vertical marks a left or right window, which is then placed along y: pinned
			// BOUNDS_BORDER inside the top or bottom display edge if centering on the anchor would
			// cross it, else centered. With halfHeight 39 and the anchor 30 below the display top,
			// 30 - 10 = 20 < 39, so t_ = top + 10 and b_ = t_ + 78.
			if (vertical)
			{
				if (outAnchor.y - displayBounds.t_ - BOUNDS_BORDER < halfHeight)
				{
					outBounds.t_ = displayBounds.t_ + BOUNDS_BORDER;
					outBounds.b_ = outBounds.t_ + contentHeight;
				}
				else if (displayBounds.b_ - outAnchor.y - BOUNDS_BORDER < halfHeight)
				{
					outBounds.b_ = displayBounds.b_ - BOUNDS_BORDER;
					outBounds.t_ = outBounds.b_ - contentHeight;
				}
				else
				{
					outBounds.b_ = outAnchor.y + halfHeight;
					outBounds.t_ = outAnchor.y - halfHeight;
				}
			}
			else
			{
				// Top and bottom windows get the same treatment along x.
				if (outAnchor.x - displayBounds.l_ - BOUNDS_BORDER < halfWidth)
				{
					outBounds.l_ = displayBounds.l_ + BOUNDS_BORDER;
					outBounds.r_ = outBounds.l_ + contentWidth;
				}
				else if (displayBounds.r_ - outAnchor.x - BOUNDS_BORDER < halfWidth)
				{
					outBounds.r_ = displayBounds.r_ - BOUNDS_BORDER;
					outBounds.l_ = outBounds.r_ - contentWidth;
				}
				else
				{
					outBounds.r_ = outAnchor.x + halfWidth;
					outBounds.l_ = outAnchor.x - halfWidth;
				}
			}

			// Rounding outward to whole units keeps the box covering the computed area.
			outBounds.reset(
				Mathf.Floor(outBounds.l_),
				Mathf.Ceil(outBounds.r_),
				Mathf.Floor(outBounds.t_),
				Mathf.Ceil(outBounds.b_));
		}

		/// <summary>
		/// Builds the outline in window-local space: the box is moved to the origin and the anchor
		/// shifted by the same offset, and the finished art is moved back to the box center.
		/// </summary>
		public static VectorArt CreateAnchoredWindowBgArt(Vector2 anchorPos,
			AABBox wndBounds)
		{
			AABBox absWndBounds = wndBounds;
			Vector2 wndOffset = absWndBounds.center_;
			absWndBounds.moveTo(Vector2Util.ZERO);

			anchorPos -= wndOffset;

			Vector2 center = anchorPos;

			Vector2 arrow1;
			Vector2 arrow2;
			Vector2 borderC1;
			Vector2 borderC2;
			Vector2 borderC3;
			Vector2 borderC4;
			// The side is chosen by where the anchor lies: left of the box, right of it, above it,
			// else below. Arrow base points sit ARROW_SIZE either side of the anchor along that
			// edge, clamped near the edge's ends by a 0.0001 offset.
			if (anchorPos.x <= absWndBounds.l_)
			{
				arrow1.x = absWndBounds.l_;
				arrow1.y = Mathf.Max(anchorPos.y - ARROW_SIZE, absWndBounds.t_ + 0.0001f);
				arrow2.x = absWndBounds.l_;
				arrow2.y = Mathf.Min(anchorPos.y + ARROW_SIZE, absWndBounds.b_ - 0.0001f);
				// Corners continue around from arrow2, so arrow, tip and corners form one loop; a
				// box from -50 to 50 by -30 to 30 with the anchor at (-60, 25) gives arrow ys of
				// 15 and 29.9999.
				borderC1 = absWndBounds.bottomLeft_;
				borderC2 = absWndBounds.bottomRight_;
				borderC3 = absWndBounds.topRight_;
				borderC4 = absWndBounds.topLeft_;
			}
			else if (anchorPos.x >= absWndBounds.r_)
			{
				arrow1.x = absWndBounds.r_;
				arrow1.y = Mathf.Min(anchorPos.y + ARROW_SIZE, absWndBounds.b_ - 0.0001f);
				arrow2.x = absWndBounds.r_;
				arrow2.y = Mathf.Max(anchorPos.y - ARROW_SIZE, absWndBounds.t_ + 0.0001f);
				borderC1 = absWndBounds.topRight_;
				borderC2 = absWndBounds.topLeft_;
				borderC3 = absWndBounds.bottomLeft_;
				borderC4 = absWndBounds.bottomRight_;
			}
			else if (anchorPos.y <= absWndBounds.t_)
			{
				arrow1.x = Mathf.Min(anchorPos.x + ARROW_SIZE, absWndBounds.r_ + 0.0001f);
				arrow1.y = absWndBounds.t_;
				arrow2.x = Mathf.Max(anchorPos.x - ARROW_SIZE, absWndBounds.l_ - 0.0001f);
				arrow2.y = absWndBounds.t_;
				borderC1 = absWndBounds.topLeft_;
				borderC2 = absWndBounds.bottomLeft_;
				borderC3 = absWndBounds.bottomRight_;
				borderC4 = absWndBounds.topRight_;
			}
			else
			{
				arrow1.x = Mathf.Max(anchorPos.x - ARROW_SIZE, absWndBounds.l_ + 0.0001f);
				arrow1.y = absWndBounds.b_;
				arrow2.x = Mathf.Min(anchorPos.x + ARROW_SIZE, absWndBounds.r_ - 0.0001f);
				arrow2.y = absWndBounds.b_;
				borderC1 = absWndBounds.bottomRight_;
				borderC2 = absWndBounds.topRight_;
				borderC3 = absWndBounds.topLeft_;
				borderC4 = absWndBounds.bottomLeft_;
			}
			
			Points[0] = arrow1;
			// The anchor itself is the tip between the two arrow base points.
			Points[1] = center;
			Points[2] = arrow2;

			Points[3] = borderC1;
			Points[4] = borderC2;
			Points[5] = borderC3;
			Points[6] = borderC4;

			VectorArt art = new VectorArt(
				Points,
				true,
				BORDER_COLOR,
				BORDER_LINE_WIDTH,
				BG_COLOR);
			art.moveTo(wndOffset);

			anchorPos += wndOffset;

			return art;
		}

		/// <summary>
		/// Plain rectangle with the same border and fill as the anchored version.
		/// </summary>
		public static VectorArt CreateWindowBgArt(AABBox wndBounds)
		{
			VectorArt art = new VectorArt(
				wndBounds.l_, wndBounds.r_, wndBounds.t_, wndBounds.b_,
				BORDER_COLOR,
				BORDER_LINE_WIDTH,
				BG_COLOR);

			return art;
		}
		#endregion
	}
}
