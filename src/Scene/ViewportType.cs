/*
 * Enumerates viewport types. Each has a base screen rectangle, a scene type, camera bounds, a
 * background colour and a scaling flag. Building a type registers it with its SceneType and
 * computes its rectangle at once from the current screen size via SceneMgr. updateDims, rerun on
 * each stage resize, stretches a scalable rectangle along whichever axis the screen has extra
 * room, recentres it, rounds it outward and notifies resize listeners. SIZE marks the count of
 * viewport types that SceneMgr builds Viewports for; COVER comes after it and is handled
 * separately.
 */
using System;
using Util;
using Math;
using UnityEngine;
using Glitch;

namespace Scene
{
	public sealed class ViewportType : CustomEnum<ViewportType>
	{
		// UPDATE SIZE AT BOTTOM
		public static readonly AABBox DEFAULT_DIMS = EngineConstants.Instance.DEFAULT_SCREEN_DIMS;

		// viewport types
		public static readonly ViewportType COMBAT_AREA       = new ViewportType("COMBAT",
		                                                                         new AABBox(0f, 480f, 0f, 320f),
		                                                                         SceneType.COMBAT,
		                                                                         AABBox.UNLIMITED,
		                                                                         ColorUtil.VERY_DARK_GREY,
		                                                                         true);
		public static readonly ViewportType MENU              = new ViewportType("MENU",
		                                                                         new AABBox(0f, 480f, 0f, 320f),
		                                                                         SceneType.MENU,
		                                                                         AABBox.UNLIMITED,
		                                                                         ColorUtil.BLACK,
		                                                                         true);
		public static readonly ViewportType WORLD_MAP         = new ViewportType("WORLD_MAP",
		                                                                         new AABBox(0f, 480f, 0f, 320f),
		                                                                         SceneType.WORLD_MAP,
		                                                                         AABBox.UNLIMITED,
		                                                                         ColorUtil.CreateColor(0xff1b1b1b),
		                                                                         true);
		public static readonly ViewportType WORLD_MAP_HUD     = new ViewportType("WORLD_MAP_HUD",
		                                                                         new AABBox(0f, 480f, 0f, 320f),
		                                                                         SceneType.WORLD_MAP_HUD,
		                                                                         AABBox.UNLIMITED,
		                                                                         ColorUtil.CLEAR,
		                                                                         true);
		public static readonly ViewportType OVERLAY        = new ViewportType("OVERLAY",
		                                                                      new AABBox(0f, 480f, 0f, 320f),
		                                                                      SceneType.OVERLAY,
		                                                                      AABBox.UNLIMITED,
		                                                                      ColorUtil.CLEAR,
		                                                                      true);
		public static readonly ViewportType WINDOWS        = new ViewportType("WINDOWS",
		                                                                      new AABBox(0f, 480f, 0f, 320f),
		                                                                      SceneType.WINDOWS,
		                                                                      AABBox.UNLIMITED,
		                                                                      ColorUtil.CLEAR,
		                                                                      true);

		public static readonly ViewportType SIZE               = new ViewportType();

		// Special viewport only for the cover
		internal static readonly ViewportType COVER            = new ViewportType("COVER",
		                                                                          new AABBox(0f, 480f, 0f, 320f),
		                                                                          SceneType.COVER,
		                                                                          AABBox.UNLIMITED,
		                                                                          ColorUtil.CLEAR,
		                                                                          true);

		private EventDispatcher<AABBox> resizeDispatcher_ = new EventDispatcher<AABBox>();

		private bool scalable_;
		private AABBox originalDims_;
		internal AABBox dims_;
		internal AABBox bounds_;
		internal Color bgColor_;
		internal SceneType sceneType_;

		/// <summary>
		/// SIZE uses this constructor and is left with default fields.
		/// </summary>
		private ViewportType() : base(null)
		{
		}

		private ViewportType(string name, AABBox dims, SceneType sceneType, AABBox bounds, Color bgColor, bool scale) : base(name)
		{
			if (name != null)
			{
				scalable_ = scale;
				dims_ = dims;
				originalDims_ = dims;
				sceneType_ = sceneType;
				bounds_ = bounds;
				bgColor_ = bgColor;
				// Registration happens before updateDims, so the type is already listed on its
				// SceneType when the first resize event fires.
				sceneType_.registerViewportType(this);

				updateDims();
			}
		}

		// this is called whenever the stage resizes
		internal void updateDims()
		{
			// Each call starts again from originalDims_, so repeated resizes never compound.
			dims_ = originalDims_;
			if (scalable_)
			{
				AABBox stage = SceneMgr.Instance.getStageDims();
				float stageRatio = stage.width_ / stage.height_;
				float dimbRatio = DEFAULT_DIMS.width_ / DEFAULT_DIMS.height_;

				// The wider ratio wins: a wider screen stretches horizontally, and a taller one
				// stretches vertically.
				if (stageRatio > dimbRatio)
				{
					// increase width
					float scaledBy = stageRatio / dimbRatio;
					dims_.l_ *= scaledBy;
					dims_.r_ *= scaledBy;
					// Shifting by half the growth keeps the rectangle centred. For a 480x320
					// default on a 1920x1080 stage, scaledBy is about 1.185, r_ goes from 480 to
					// 568.9, and shift is about 44.4. That leaves l_ at -44.4 and r_ at 524.4,
					// which round outward to -45 and 525.
					float shift = (scaledBy - 1.0f) * DEFAULT_DIMS.width_ * 0.5f;
					dims_.l_ -= shift;
					dims_.r_ -= shift;
				}
				else
				{
					// increase height
					float scaledBy = dimbRatio / stageRatio;
					dims_.t_ *= scaledBy;
					dims_.b_ *= scaledBy;
					float shift = (scaledBy - 1.0f) * DEFAULT_DIMS.height_ * 0.5f;
					dims_.t_ -= shift;
					dims_.b_ -= shift;
				}
			}

			// floor / ceiling
			dims_.reset(Mathf.Floor(dims_.l_), Mathf.Ceil(dims_.r_),
			            Mathf.Floor(dims_.t_), Mathf.Ceil(dims_.b_));
			bounds_.reset(Mathf.Floor(bounds_.l_), Mathf.Ceil(bounds_.r_),
			              Mathf.Floor(bounds_.t_), Mathf.Ceil(bounds_.b_));

			resizeDispatcher_.dispatch(dims_);
		}

		public AABBox getDims()
		{
			return dims_;
		}

		public void addResizeListener(Action<AABBox, bool> listener)
		{
			resizeDispatcher_.addEventListener(listener);
		}

		public void removeResizeListener(Action<AABBox, bool> listener)
		{
			resizeDispatcher_.removeEventListener(listener);
		}

		public SceneType getSceneType()
		{
			return sceneType_;
		}

		public Color getBackgroundColor()
		{
			return bgColor_;
		}
	}
}
