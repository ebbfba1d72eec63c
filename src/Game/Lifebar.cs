/*
 * Draws a player's life and shield bars as a single 16-vertex mesh of four quads: shield
 * background, life background, shield fill and life fill. Ratio setters clamp their input and
 * restart a fade timer, and each update turns that timer into an alpha and rebuilds the mesh, so
 * render draws nothing itself. The position is shifted by the type's offset and clamped into
 * display bounds that are shrunk by the type's extents, so the whole bar stays on screen.
 * LifebarType supplies the per-size width, height, extents and offset that the constructor,
 * setDisplayBounds and updateMesh all read.
 */
using UnityEngine;
using System;

using Scene;
using Math;
using Gfx;
using Util;

namespace Game
{
	/// <summary>
	/// Lifebar is used to render the lifebar responsible for displaying how much health a player has
	/// left.
	/// </summary>
	public class Lifebar : SceneObject
	{
		// Instance Variables
		private LifebarType type_;
		private Vector2 pos_;
		private Vector2 displayPos_;
		private Vector2 offset_;
		
		private float lifeRatio_;
		private float shieldRatio_;
		private float timeSinceLastChange_;

		private GameObject gameObj_;
		private Mesh mesh_;

		/// <summary>
		/// Master alpha driven by the fade timer; shieldAlpha_ copies it while there is any shield
		/// and is 0 otherwise.
		/// </summary>
		private float alpha_;
		private float shieldAlpha_;

		// Positions
		private AABBox lifebarAABB_;
		private AABBox displayBounds_;

		// Reference data:
		private Vector3[] vertices_;
		private Vector2[] uvs_;
		private Color32[] colors_;
		private int[] indices_;

		// Consts:
		private static readonly float FADE_IN_TIME = 0.25f;
		private static readonly float FADE_OUT_TIME = 0.75f;
		/// <summary>
		/// Timeline after a ratio change: alpha rises during the first 0.25 s, holds until 3 s,
		/// then falls to 0 at 3.75 s.
		/// </summary>
		private static readonly float FADE_OUT_DELAY = 3.0f;

		/// <summary>
		/// Life ratio thresholds for bar color: at least 0.6 is green, at least 0.3 is yellow,
		/// anything lower is red.
		/// </summary>
		private static readonly float HEALTHY = 0.6f;
		private static readonly float WARNING = 0.3f;

		internal static readonly float LIFEBAR_BORDER_SIZE = 0.5f;
		private static readonly Color LIFEBAR_SHIELD_COLOR = Base.SHIELD_GREEN;
		private static readonly Color LIFEBAR_HEALTHY_COLOR = ColorUtil.GREEN;
		private static readonly Color LIFEBAR_WARNING_COLOR = ColorUtil.YELLOW;
		private static readonly Color LIFEBAR_DANGER_COLOR = ColorUtil.RED;
		/// <summary>
		/// Darker variants colour the bottom edge of the life fill, giving it a vertical gradient.
		/// </summary>
		private static readonly Color LIFEBAR_HEALTHY_DARK = ColorUtil.CreatePreMultipliedColor( LIFEBAR_HEALTHY_COLOR, 0.6f );
		private static readonly Color LIFEBAR_WARNING_DARK = ColorUtil.CreatePreMultipliedColor( LIFEBAR_WARNING_COLOR, 0.6f );
		private static readonly Color LIFEBAR_DANGER_DARK = ColorUtil.CreatePreMultipliedColor( LIFEBAR_DANGER_COLOR, 0.6f );
		private static readonly Color LIFEBAR_BG_COLOR = ColorUtil.BLACK;


		//--------------------------------------------------------------
		// IMPLEMENTATION
		//--------------------------------------------------------------

		// Constructor
		public Lifebar (
			Vector2 pos,
			SceneType sceneType,
			AABBox displayBounds,
			LifebarType type,
			float shieldRatio)
			: base(
				sceneType,
				ZGroup.LIFEBARS,
				0)
		{
			pos_ = pos;
			offset_ = type.offset_;
			type_ = type;
			
			// type_ must be assigned first, since setDisplayBounds shrinks the bounds by
			// type_.extents_; moveTo below then clamps against the shrunk bounds.
			setDisplayBounds(displayBounds);
			lifebarAABB_.reset( Vector2Util.ZERO, type.extents_ );
			
			lifeRatio_ = 1.0f;
			shieldRatio_ = shieldRatio;
			// Starts past the end of the fade-out (4.75 s), so update clamps alpha to 0 and the
			// bar stays hidden until the first ratio change.
			timeSinceLastChange_ = FADE_OUT_DELAY + FADE_OUT_TIME + 1;

			alpha_ = 0.0f;
			shieldAlpha_ = 0.0f;
			moveTo( pos );

			// "Refer to the bottom" mesh data:
			vertices_ = new Vector3[16];
			uvs_ = new Vector2[16];
			colors_ = new Color32[16];
			
			// Note: CCW order.
			indices_ = new int[]{
				0, 1, 3, 0, 3, 2,
				4, 5, 7, 4, 7, 6,
				8, 9, 11, 8, 11, 10,
				12, 13, 15, 12, 15, 14
			};
			
			// Each quad is laid out with vertex 0 top-left, 1 top-right, 2 bottom-left and 3
			// bottom-right, which matches the index pattern above.
			uvs_[0] = uvs_[4] = uvs_[8] = uvs_[12] = Vector2Util.ZERO;
			uvs_[1] = uvs_[5] = uvs_[9] = uvs_[13] = Vector2Util.UNIT_X;
			uvs_[2] = uvs_[6] = uvs_[10] = uvs_[14] = Vector2Util.UNIT_Y;
			uvs_[3] = uvs_[7] = uvs_[11] = uvs_[15] = Vector2Util.ONE;
			
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				gameObj_ = new GameObject("LifebarGameObj", typeof(MeshRenderer), typeof(MeshFilter));
				
				MeshRenderer gameObjRenderer = gameObj_.GetComponent<MeshRenderer>();
				MeshFilter gameObjMeshFilter = gameObj_.GetComponent<MeshFilter>();
				
				gameObjRenderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
				mesh_ = gameObjMeshFilter.mesh;
				updateMesh();
				
				setGameObjRef( gameObj_ );
			}
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		private Lifebar( Lifebar o ) : base( o )
		{
			type_ = o.type_;
			lifeRatio_ = o.lifeRatio_;
			shieldRatio_ = o.shieldRatio_;
			pos_ = o.pos_;
			displayPos_ = o.displayPos_;
			offset_ = o.offset_;
			lifebarAABB_ = o.lifebarAABB_;
			displayBounds_ = o.displayBounds_;
			timeSinceLastChange_ = o.timeSinceLastChange_;
			
			alpha_ = o.alpha_;
			shieldAlpha_ = o.shieldAlpha_;
			
			// The arrays are cloned so the copy rebuilds its own vertex data without writing into
			// the original's buffers.
			vertices_ = o.vertices_.Clone() as Vector3[];
			uvs_ = o.uvs_.Clone() as Vector2[];
			colors_ = o.colors_.Clone() as Color32[];
			indices_ = o.indices_.Clone() as int[];

			gameObj_ = GameObjectUtil.CloneGameObjWithSharedMaterials( o.gameObj_ );
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				mesh_ = gameObj_.GetComponent<MeshFilter>().mesh;
			}
			setGameObjRef( gameObj_ );
		}

		/// <summary>
		/// Standard SceneObject Implementation
		/// </summary>
		public override void update (float elapsedTime)
		{	
			base.update( elapsedTime );
			
			timeSinceLastChange_ += elapsedTime;
			
			if (timeSinceLastChange_ < FADE_IN_TIME)
			{
				// Adds from the current alpha, so a change made partway through a fade-out
				// brightens the bar from where it was.
				alpha_ += elapsedTime / FADE_IN_TIME;
			}
			else if (timeSinceLastChange_ > FADE_OUT_DELAY)
			{
				float timeSinceFadeOut = timeSinceLastChange_ - FADE_OUT_DELAY;
				float ratio = timeSinceFadeOut / FADE_OUT_TIME;
				// For example, at 3.375 s the ratio is 0.5 and alpha is 0.5; past 3.75 s it goes
				// negative and the clamp below pins it to 0.
				alpha_ = 1.0f - ratio;
			}

			alpha_ = Mathf.Clamp01( alpha_ );
			shieldAlpha_ = shieldRatio_ <= 0.0f ? 0.0f : alpha_;
			
			updateMesh();
		}

		public void setDisplayBounds( AABBox bounds )
		{
			displayBounds_ = bounds;
			// Insets each side by the extents so that a clamped centre keeps the whole bar inside.
			// Positive Y points down, because t_ grows and b_ shrinks. With TINY (extents 5,4),
			// bounds 0..100 wide become 5..95.
			displayBounds_.reset
			( 
				displayBounds_.l_ + type_.extents_.x,
				displayBounds_.r_ - type_.extents_.x,
				displayBounds_.t_ + type_.extents_.y,
				displayBounds_.b_ - type_.extents_.y
			);
			displayBounds_.clampPos( ref displayPos_ );
		}

		public void move( Vector2 dist )
		{
			pos_ += dist;
			displayPos_ = pos_ + offset_;
			displayBounds_.clampPos(ref displayPos_);

			// The box follows the clamped position, and updateMesh takes its corners from this
			// box.
			lifebarAABB_.moveTo( displayPos_ );
		}

		public void moveTo( Vector2 pos )
		{
			pos_ = pos;
			displayPos_ = pos_ + offset_;
			displayBounds_.clampPos(ref displayPos_);

			lifebarAABB_.moveTo( displayPos_ );
		}

		public void setLifebarRatio( float ratio )
		{
			ratio = Mathf.Clamp01( ratio );

			// Only a real change restarts the fade, so setting the same value every frame does not
			// keep the bar visible.
			if (lifeRatio_ != ratio)
			{
				lifeRatio_ = ratio;
				timeSinceLastChange_ = 0.0f;
			}
		}

		public void setShieldbarRatio( float ratio )
		{
			ratio = Mathf.Clamp01( ratio );
			
			if (shieldRatio_ != ratio)
			{
				shieldRatio_ = ratio;
				timeSinceLastChange_ = 0.0f;
			}
		}

		public float getLifebarRatio()
		{
			return lifeRatio_;
		}
		
		public override void render (int offsetX, int offsetY)
		{
			// Not rendered this way, the mesh is rebuilt in updateMesh.
		}

		private void updateMesh()
		{
			// For a height-2 type: the shield band is 1.5 tall and the life band below it is 3
			// tall.
			Vector3 adjustDown = Vector3Util.UNIT_Y * (type_.height_ - 1 + LIFEBAR_BORDER_SIZE);
			Vector3 doubleAdjustDown = Vector3Util.UNIT_Y * (type_.height_ + 2 * LIFEBAR_BORDER_SIZE);
			Vector3 adjustDiagonal = new Vector3( 1, 1, 0 ) * LIFEBAR_BORDER_SIZE;
			Vector3 adjustX = new Vector3( -1, 1, 0 ) * LIFEBAR_BORDER_SIZE;
			Vector3 adjustAsX = new Vector3( 1, 0, 0 ) * LIFEBAR_BORDER_SIZE;
			
			vertices_[0] = lifebarAABB_.topLeft_;
			vertices_[1] = lifebarAABB_.topRight_;
			vertices_[2] = vertices_[0] + adjustDown;
			vertices_[3] = vertices_[1] + adjustDown;
			vertices_[4] = vertices_[2];
			vertices_[5] = vertices_[3];
			vertices_[6] = vertices_[4] + doubleAdjustDown;
			vertices_[7] = vertices_[5] + doubleAdjustDown;
			// Each fill quad is inset by the 0.5 border. Its right edge is interpolated toward the
			// inset right side by the ratio, so a ratio of 0 collapses it to zero width and 1
			// fills the band.
			vertices_[8] = vertices_[0] + adjustDiagonal;
			vertices_[9] = Vector3.Lerp( vertices_[8], vertices_[1] + adjustX, shieldRatio_ );
			vertices_[10] = vertices_[2] + adjustAsX;
			vertices_[11] = Vector3.Lerp( vertices_[10], vertices_[3] - adjustAsX, shieldRatio_ );
			vertices_[12] = vertices_[4] + adjustDiagonal;
			vertices_[13] = Vector3.Lerp( vertices_[12], vertices_[5] + adjustX, lifeRatio_ );
			vertices_[14] = vertices_[6] - adjustX;
			vertices_[15] = Vector3.Lerp( vertices_[14], vertices_[7] - adjustDiagonal, lifeRatio_ );
			
			// The shield background uses shieldAlpha_, so it disappears along with the shield fill
			// when the shield ratio is 0.
			colors_[0] = colors_[1] = colors_[2] = colors_[3] = shieldBgColor_;
			colors_[4] = colors_[5] = colors_[6] = colors_[7] = bgColor_;
			colors_[8] = colors_[9] = colors_[10] = colors_[11] = shieldColor_;
			colors_[12] = colors_[13] = barColor_;
			colors_[14] = colors_[15] = barDarkColor_;
			
			mesh_.Clear();
			mesh_.vertices = vertices_;
			mesh_.colors32 = colors_;
			mesh_.triangles = indices_;
			mesh_.uv = uvs_;
		}

		#region Private Compute Colors
		private Color32 bgColor_
		{
			get
			{
				Color32 color = LIFEBAR_BG_COLOR;
				// alpha_ is already clamped to 0..1, so the byte cast stays within 0..255.
				color.a = (byte) (alpha_ * 255); 
				return color;
			}
		}

		private Color32 shieldBgColor_
		{
			get
			{
				Color32 color = LIFEBAR_BG_COLOR;
				color.a = (byte) (shieldAlpha_ * 255);
				return color;
			}
		}
		
		private Color32 shieldColor_
		{
			get
			{
				Color32 color = LIFEBAR_SHIELD_COLOR;
				color.a = (byte) (shieldAlpha_ * 255);
				return color;
			}
		}

		private Color32 barColor_
		{
			get
			{
				Color32 color = LIFEBAR_DANGER_COLOR;

				// For example, lifeRatio_ 0.45 fails the 0.6 check and passes the 0.3 check, so
				// the bar is yellow.
				if (lifeRatio_ >= HEALTHY)
				{
					color = LIFEBAR_HEALTHY_COLOR;
				}
				else if (lifeRatio_ >= WARNING)
				{
					color = LIFEBAR_WARNING_COLOR;
				}
				
				color.a = (byte) (alpha_ * 255);
				return color;
			}
		}

		private Color32 barDarkColor_
		{
			get
			{
				Color32 color = LIFEBAR_DANGER_DARK;

				if (lifeRatio_ >= HEALTHY)
				{
					color = LIFEBAR_HEALTHY_DARK;
				}
				else if (lifeRatio_ >= WARNING)
				{
					color = LIFEBAR_WARNING_DARK;
				}
				
				color.a = (byte) (alpha_ * 255);
				return color;
			}
		}
		#endregion

		public override object Clone ()
		{
			return new Lifebar( this );
		}

		/// <summary>
		/// In game mode the mesh and GameObject are destroyed after the base class frees itself,
		/// and the reference is then cleared.
		/// </summary>
		public override void free ()
		{
			base.free ();

			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				UnityEngine.Object.Destroy( mesh_ );
				UnityEngine.Object.Destroy( gameObj_ );
				gameObj_ = null;
			}
		}
	}


	/// <summary>
	/// Standard lifebar type. Represents the different sizes of the lifebars:
	/// TINY, SMALL, MEDIUM, LARGE
	/// </summary>
	public class LifebarType : CustomEnum<LifebarType>
	{
		// Public constructors:
		public static readonly LifebarType TINY = new LifebarType( "Tiny", 10, 2, 0, 8 );
		public static readonly LifebarType SMALL = new LifebarType( "Small", 16, 2, 0, 10 );
		public static readonly LifebarType MEDIUM = new LifebarType( "Medium", 20, 2, 0, 12 );
		public static readonly LifebarType LARGE = new LifebarType( "Large", 30, 3, 0, 15 );
		
		// Instance Variables
		internal int width_;
		internal int height_;
		internal int lastIndex_;
		
		internal Vector2 extents_ = new Vector2();
		internal Vector2 offset_ = new Vector2();

		// Constructor
		public LifebarType( string name, int width, int height, float offsetX, float offsetY ) : base( name )
		{
			// A null name leaves every size field at zero.
			if (name != null)
			{
				width_ = width;
				height_ = height;
				lastIndex_ = width;
				// Extents are floored half-sizes including the border. MEDIUM (20, 2) gives x =
				// floor(10.5) = 10 and y = floor(3 + 1) = 4; LARGE (30, 3) gives 15 and 5.
				extents_.x = Mathf.Floor( width * 0.5f + Lifebar.LIFEBAR_BORDER_SIZE );
				extents_.y = Mathf.Floor( height * 1.5f + Lifebar.LIFEBAR_BORDER_SIZE * 2 );
				offset_.x = offsetX;
				// A positive Y offset places the bar below pos_, because Y grows downward.
				offset_.y = offsetY; 
			}
		}

		public Vector2 getOffset()
		{
			return offset_;
		}
	}
}
