/*
 * Builds flat, vertex-coloured Unity meshes for circles, rectangles, sampled curves, two-point
 * lines and polygons, and hands the resulting GameObject to the Graphic base. Each constructor
 * funnels into one setAs* method, which only does work in game mode. That method creates a
 * GameObject with a MeshRenderer and MeshFilter, fills the mesh through a shape-specific builder,
 * and assigns the shared white material so that the vertex colours decide the look. When both a
 * border and a fill are visible, the fill goes on the parent mesh and the border on a child object
 * shifted slightly along z. Every builder ends in setMesh, and loaded definitions reach the same
 * setAs* methods through SetDefinition.
 */
using System;
using UnityEngine;

using Math;
using Util;
using Loading;

using System.Collections;
using System.Collections.Generic;

namespace Gfx
{
	/// <summary>
	/// A Graphic whose GameObject carries a generated mesh instead of a sprite; all geometry is
	/// written in the mesh's local coordinates from the values passed in.
	/// </summary>
	public class VectorArt : Graphic
	{
		/// <summary>
		/// Circle precision is the number of rim vertices and sides. Radii below 0.5 take 12, and
		/// larger radii get three sides per unit of radius plus one, never fewer than 12.
		/// </summary>
		private const float MINIMUM_CIRCLE_RADIUS = 0.5f;
		private const int MINIMUM_CIRCLE_PRECISION = 12;
		private const float CIRCLE_PRECISION_MULTIPLIER = 3;
		
		/// <summary>
		/// Curve precision is the number of straight segments. Lengths below 0.5 use 2, and longer
		/// curves get one segment per four units of length plus one.
		/// </summary>
		private const float MINIMUM_CURVE_LENGTH = 0.5f;
		private const int MINIMUM_CURVE_PRECISION = 2;
		private const float CURVE_PRECISION_MULTIPLIER = 0.25f;
		
		/// <summary>
		/// Shared by every VectorArt through sharedMaterial, so changing this material changes all
		/// of them. Its white texture under the Sprites/Default shader lets each vertex colour show
		/// as the visible colour.
		/// </summary>
		public static readonly Material WHITE_MATERIAL = CreateWhiteMaterial();

		private static Action<object, VectorArtDefinition> definitionSetter;
		
		/// <summary>
		/// Local shift given to the border child so that it does not lie in exactly the same z
		/// plane as the fill it overlaps.
		/// </summary>
		private readonly Vector3 ChildOffset = new Vector3(0, 0, -0.00001f);

		public VectorArt() : base() {}
		
		public VectorArt(Vector2 center, float radius, Color borderColor, float borderWidth) :
			this(center, radius, borderColor, borderWidth, ColorUtil.CLEAR) {}
		/// <summary>
		/// Precision grows with the radius: for a radius of 4 it is (int)(3*4+1) = 13 sides. It is
		/// never below 12.
		/// </summary>
		public VectorArt(Vector2 center, float radius,  Color borderColor, float borderWidth, Color fillColor) :
			this(center, radius, (radius < MINIMUM_CIRCLE_RADIUS ? MINIMUM_CIRCLE_PRECISION :
				Mathf.Max(MINIMUM_CIRCLE_PRECISION, (int)(CIRCLE_PRECISION_MULTIPLIER * radius + 1))), borderColor, borderWidth, fillColor) {}
		/// <summary>
		/// The given precision is used as is, with no minimum of 12 applied.
		/// </summary>
		public VectorArt(Vector2 center, float radius, int precision, Color borderColor, float borderWidth) :
			this(center, radius, precision, borderColor, borderWidth, ColorUtil.CLEAR) {}
		public VectorArt(Vector2 center, float radius, int precision, Color borderColor, float borderWidth, Color fillColor)
		{
			setAsCircle(center, radius, precision, borderColor, borderWidth, fillColor);
		}
		
		public VectorArt(AABBox dims, Color borderColor, float borderWidth) : this(dims, borderColor, borderWidth, ColorUtil.CLEAR) {} 
		public VectorArt(AABBox dims, Color borderColor, float borderWidth, Color fillColor) :
			this(dims.l_, dims.r_, dims.t_, dims.b_, borderColor, borderWidth, fillColor) {} 
		public VectorArt(float left, float right, float top, float bot, Color borderColor, float borderWidth) :
			this(left, right, top, bot, borderColor, borderWidth, ColorUtil.CLEAR) {} 
		/// <summary>
		/// In setAsRectangle the inward offset is added to top and subtracted from bot, so these
		/// coordinates expect y to grow from top to bottom, as in a box from -5 (top) to 5
		/// (bottom).
		/// </summary>
		public VectorArt(float left, float right, float top, float bot, Color borderColor, float borderWidth, Color fillColor)
		{
			setAsRectangle(left, right, top, bot, borderColor, borderWidth, fillColor);
		}
		
		/// <summary>
		/// Precision comes from the curve's approximate length through GetCurvePrecision.
		/// </summary>
		public VectorArt(Math.ICurve2D curve, Color lineColor, float lineWidth) :
			this(curve, GetCurvePrecision(curve), lineColor, lineWidth) {}
		public VectorArt(Math.ICurve2D curve, int precision, Color lineColor, float lineWidth)
		{
			setAsCurveArt(curve, precision, lineColor, lineWidth);
		}
		
		/// <summary>
		/// Vertex lists default to closed; a closed border also joins the last vertex back to the
		/// first.
		/// </summary>
		public VectorArt(IList<Vector2> vertices, Color borderColor, float borderWidth) :
			this(vertices, true, borderColor, borderWidth) {}
		public VectorArt(IList<Vector2> vertices, bool closed, Color borderColor, float borderWidth) :
			this(vertices, closed, borderColor, borderWidth, ColorUtil.CLEAR) {}
		public VectorArt(IList<Vector2> vertices, Color borderColor, float borderWidth, Color fillColor) :
			this(vertices, true, borderColor, borderWidth, fillColor) {}
		/// <summary>
		/// Runs the parameterless constructor first, then builds the mesh from the list.
		/// </summary>
		public VectorArt(IList<Vector2> vertices, bool closed, Color borderColor, float borderWidth, Color fillColor) :
			this()
		{
			setAsVectorArt(vertices, closed, borderColor, borderWidth, fillColor);
		}
		
		/// <summary>
		/// Copying is left entirely to the Graphic copy constructor; no mesh is rebuilt here.
		/// </summary>
		public VectorArt(VectorArt o) : base(o) {}
		
		/// <summary>
		/// Runs once while WHITE_MATERIAL is initialised; Shader.Find returns null if the
		/// Sprites/Default shader is not included in a build.
		/// </summary>
		private static Material CreateWhiteMaterial()
		{
			Shader shader = Shader.Find("Sprites/Default");
			Material material = new Material(shader);
			
			material.mainTexture = ColorUtil.GetColorTexture(ColorUtil.WHITE);
			material.mainTexture.filterMode = FilterMode.Bilinear;
			
			return material;
		}
		
		/// <summary>
		/// Uses the same formula as the five-argument circle constructor. A radius of 10 gives
		/// max(12, (int)(3*10+1)) = 31, while any radius below 4 gives 12.
		/// </summary>
		public static int GetCirclePrecision(float radius)
		{
			return (radius < MINIMUM_CIRCLE_RADIUS ? MINIMUM_CIRCLE_PRECISION :
				Mathf.Max(MINIMUM_CIRCLE_PRECISION, (int)(CIRCLE_PRECISION_MULTIPLIER * radius + 1)));
		}

		/// <summary>
		/// A length of 20 gives (int)(0.25*20+1) = 6 segments. Lengths from 0.5 up to just under 4
		/// give 1 segment, because the floor of 2 applies only below 0.5.
		/// </summary>
		public static int GetCurvePrecision(Math.ICurve2D curve)
		{
			float len = curve.getApproxLength();

			int precision = (len < MINIMUM_CURVE_LENGTH ? MINIMUM_CURVE_PRECISION :
				(int) (CURVE_PRECISION_MULTIPLIER * len + 1));

			return precision;
		}
		
		/// <summary>
		/// Declares the single loadable parameter, Definition, whose loaded value is passed to
		/// SetDefinition.
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> ret = new List<Loadable>();
			
			ret.Add(LoadableObject.CreateInstance<VectorArtDefinition>("Definition", SetDefinition));
			
			return ret;
		}
		
		/// <summary>
		/// Outside game mode the loaded definition is ignored. In game mode the definition types
		/// shown call back into setAsRectangle or setAsVectorArt on the target.
		/// </summary>
		private static void SetDefinition(object target, VectorArtDefinition val)
		{
			if(EditorUtilWrapper.IN_GAME_MODE)
			{
				VectorArt va = target as VectorArt;
				val.define(va);
			}
		}
		
		internal void setAsCircle(Vector2 center, float radius, int precision, Color32 borderColor, float borderWidth, Color32 fillColor)
		{
			if(EditorUtilWrapper.IN_GAME_MODE)
			{
				GameObject gameObj = new GameObject("CircleVArt", typeof(MeshRenderer), typeof(MeshFilter));
				Renderer renderer = gameObj.GetComponent<MeshRenderer>();
				MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();
				
				// With both parts visible, the fill is built with the border width so that
				// setCircleFill shrinks it by half the widened border, meeting the inner edge of
				// the ring. If neither part is visible, no branch runs and the object is handed
				// over with an empty mesh and no material.
				if(borderColor.a > 0 && borderWidth > 0 && fillColor.a > 0)
				{
					setCircleFill(center, radius, precision, borderWidth, fillColor, meshFilter.mesh);
					
					renderer.sharedMaterial = WHITE_MATERIAL;
					
					GameObject childObj = new GameObject("CircleVArtChild", typeof(MeshRenderer), typeof(MeshFilter));
					Renderer childRenderer = childObj.GetComponent<MeshRenderer>();
					childObj.transform.parent = gameObj.transform;
					childObj.transform.Translate(ChildOffset);
					
					// meshFilter is reassigned to the child's filter, so from here on the border
					// writes into the child's mesh, not the parent's.
					meshFilter = childObj.GetComponent<MeshFilter>();
					setCircleBorder(center, radius, precision, borderWidth, borderColor, meshFilter.mesh);
					childRenderer.sharedMaterial = WHITE_MATERIAL;
				}
				else if(borderColor.a > 0 && borderWidth > 0)
				{
					setCircleBorder(center, radius, precision, borderWidth, borderColor, meshFilter.mesh);
					renderer.sharedMaterial = WHITE_MATERIAL;
				}
				else if(fillColor.a > 0)
				{
					// Passing 0 as the width keeps the fill at the full radius.
					setCircleFill(center, radius, precision, 0, fillColor, meshFilter.mesh);
					renderer.sharedMaterial = WHITE_MATERIAL;
				}
				
				setGameObject(gameObj);
			}
		}
		internal void setAsRectangle(
			float left, float right, float top, float bot,
			Color32 borderColor, float borderWidth, Color32 fillColor)
		{
			if(EditorUtilWrapper.IN_GAME_MODE)
			{
				GameObject gameObj = new GameObject("RectVArt", typeof(MeshRenderer), typeof(MeshFilter));
				Renderer renderer = gameObj.GetComponent<MeshRenderer>();
				MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();
				
				// The fill is inset by half the border on every side. With left -5, right 5, top
				// -5, bottom 5 and a width of 1, the fill spans -4.5 to 4.5, which is the inner
				// edge of the border that setRectBorder centres on the outline.
				if(borderColor.a > 0 && borderWidth > 0 && fillColor.a > 0)
				{
					float halfWidth = borderWidth * 0.5f;
					float innerLeft = left + halfWidth;
					float innerRight = right - halfWidth;
					float innerTop = top + halfWidth;
					float innerBot = bot - halfWidth;
					setRectFill(innerLeft, innerRight, innerTop, innerBot, fillColor, meshFilter.mesh);
					
					renderer.sharedMaterial = WHITE_MATERIAL;
					
					GameObject childObj = new GameObject("RectVArtChild", typeof(MeshRenderer), typeof(MeshFilter));
					Renderer childRenderer = childObj.GetComponent<Renderer>();
					childObj.transform.parent = gameObj.transform;
					childObj.transform.Translate(ChildOffset);
					
					meshFilter = childObj.GetComponent<MeshFilter>();
					setRectBorder(left, right, top, bot, borderWidth, borderColor, meshFilter.mesh);
					childRenderer.sharedMaterial = WHITE_MATERIAL;
				}
				else if(borderColor.a > 0 && borderWidth > 0)
				{
					setRectBorder(left, right, top, bot, borderWidth, borderColor, meshFilter.mesh);
					renderer.sharedMaterial = WHITE_MATERIAL;
				}
				else if(fillColor.a > 0)
				{
					setRectFill(left, right, top, bot, fillColor, meshFilter.mesh);
					renderer.sharedMaterial = WHITE_MATERIAL;
				}
				else
				{
					// A rectangle with nothing visible throws here, before setGameObject runs.
					throw new Exception("Cannot create a fully transparent VectorArt");
				}
				
				setGameObject(gameObj);
			}
		}
		
		/// <summary>
		/// Curves draw only a line of lineWidth in lineColor, with no fill and no child object.
		/// </summary>
		internal void setAsCurveArt(Math.ICurve2D curve, int precision, Color32 lineColor, float lineWidth)
		{
			if(EditorUtilWrapper.IN_GAME_MODE)
			{
				GameObject gameObj = new GameObject("CurveVArt", typeof(MeshRenderer), typeof(MeshFilter));
				Renderer renderer = gameObj.GetComponent<Renderer>();
				MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();
				
				setCurve(curve, precision, lineWidth, lineColor, meshFilter.mesh);
				renderer.sharedMaterial = WHITE_MATERIAL;
				setGameObject(gameObj);
			}
		}
		
		internal void setAsVectorArt(IList<Vector2> vertices, bool closed, Color32 borderColor, float borderWidth, Color32 fillColor)
		{
			if(EditorUtilWrapper.IN_GAME_MODE)
			{
				GameObject gameObj = new GameObject("VArt", typeof(MeshRenderer), typeof(MeshFilter));
				Renderer renderer = gameObj.GetComponent<MeshRenderer>();
				MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();
				
				if(vertices.Count >= 3)
				{
					// With both parts visible, the triangulation of the original list is reused
					// for a fill built from the border vertices, and the border goes on a child.
					// If three or more vertices have nothing visible, no branch runs and the mesh
					// stays empty.
					if(borderColor.a > 0 && borderWidth > 0 && fillColor.a > 0)
					{
						int[] indices = PolygonUtil.Triangulate(vertices);
						Vector2[] borderVertices = PolygonUtil.GetBorderVertices(vertices, borderWidth, closed);
						
						setShapeFill(borderVertices, indices, fillColor, meshFilter.mesh);
						renderer.sharedMaterial = WHITE_MATERIAL;
						
						GameObject childObj = new GameObject("VArtChild", typeof(MeshRenderer), typeof(MeshFilter));
						Renderer childRenderer = childObj.GetComponent<Renderer>();
						childObj.transform.parent = gameObj.transform;
						childObj.transform.Translate(ChildOffset);
						
						meshFilter = childObj.GetComponent<MeshFilter>();
						setShapeBorder(borderVertices, borderWidth, closed, borderColor, meshFilter.mesh);
						childRenderer.sharedMaterial = WHITE_MATERIAL;
					}
					else if(fillColor.a > 0)
					{
						int[] indices = PolygonUtil.Triangulate(vertices);

						setMesh(vertices, indices, fillColor, meshFilter.mesh);
						renderer.sharedMaterial = WHITE_MATERIAL;
					}
					else if(borderColor.a > 0 && borderWidth > 0)
					{
						Vector2[] borderVertices = PolygonUtil.GetBorderVertices(vertices, borderWidth, closed);
						
						setShapeBorder(borderVertices, borderWidth, closed, borderColor, meshFilter.mesh);
						renderer.sharedMaterial = WHITE_MATERIAL;
					}
				}
				else if(vertices.Count == 2)
				{
					setLine(vertices[0], vertices[1], borderWidth, borderColor, meshFilter.mesh);
					renderer.sharedMaterial = WHITE_MATERIAL;
				}
				else
				{
					// Zero or one vertex throws, before setGameObject runs.
					throw new Exception("Cannot create VectorArt from a single point");
				}
				
				setGameObject(gameObj);
			}
		}
		
		/// <summary>
		/// Takes the even-indexed entry of each border pair as a polygon corner. The indices come
		/// from triangulating the original list, so they only line up if GetBorderVertices returns
		/// two entries per input vertex, in input order.
		/// </summary>
		private void setShapeFill(Vector2[] borderVertices, int[] indices, Color32 color, Mesh target)
		{
			int n = borderVertices.Length / 2;
			
			Vector2[] vertices = new Vector2[n];
			Color32[] colors = new Color32[n];
			
			for(int i = 0; i < n; i++)
			{
				vertices[i] = borderVertices[i * 2];
				colors[i] = color;
			}
			
			setMesh(vertices, indices, colors, target);
		}
		
		/// <summary>
		/// Treats the list as n pairs, where pair i is entries 2i and 2i+1, and joins neighbouring
		/// pairs with two triangles each, giving 6n index slots.
		/// </summary>
		private void setShapeBorder(IList<Vector2> borderVertices, float borderWidth, bool closed, Color32 color, Mesh target)
		{
			int n = borderVertices.Count / 2;
			
			Color32[] colors = new Color32[borderVertices.Count];
			int[] indices = new int[6 * n];
			
			int indicesPos = -1;
			int verticesPos = borderVertices.Count - 1;
			
			// Pair 0 is coloured here because the loop starts at pair 1.
			colors[0] = color;
			colors[1] = color;
			
			// The closing quad joins pair 0 with the last pair (Count-2, Count-1). When the shape
			// is open, this block is skipped and the last six index slots stay 0, forming
			// triangles with no area.
			if(closed)
			{
				indices[++indicesPos] = 0;
				indices[++indicesPos] = verticesPos;
				indices[++indicesPos] = 1;
				indices[++indicesPos] = 0;
				indices[++indicesPos] = verticesPos - 1;
				indices[++indicesPos] = verticesPos;
			}

			// For pair i the triangles are (2i, 2i-1, 2i+1) and (2i, 2i-2, 2i-1), covering the
			// quad between pair i-1 and pair i. For i=1 these are (2,1,3) and (2,0,1).
			for(int i = 1; i < n; i++)
			{
				int iTimes2 = i * 2;
				
				colors[iTimes2] = color;
				colors[iTimes2 + 1] = color;
				
				indices[++indicesPos] = iTimes2;
				indices[++indicesPos] = iTimes2 - 1;
				indices[++indicesPos] = iTimes2 + 1;
				indices[++indicesPos] = iTimes2;
				indices[++indicesPos] = iTimes2 - 2;
				indices[++indicesPos] = iTimes2 - 1;
			}
			
			setMesh(borderVertices, indices, colors, target);
		}
		
		/// <summary>
		/// Offsets both ends by half the width along the perpendicular of the line's direction. A
		/// start of (0,0), an end of (4,0) and a width of 2 give a 4 by 2 quad whose corners lie
		/// one unit either side of the line.
		/// </summary>
		private void setLine(Vector2 start, Vector2 end, float borderWidth, Color32 color, Mesh target)
		{
			Vector2 forward = end - start;
			forward.Normalize();
			
			Vector2 perpForward = forward.PerpCopy();
			perpForward *= 0.5f * borderWidth;
			
			Vector2[] vertices = new Vector2[4] { start - perpForward, start + perpForward, end - perpForward, end + perpForward };
			int[] indices = new int[6] { 0, 1, 3, 0, 2, 3 };
			Color32[] colors = new Color32[4] { color, color, color, color };
			
			setMesh(vertices, indices, colors, target);
		}
		
		/// <summary>
		/// Samples the curve at t = 0, 1/precision, and so on up to 1, which gives precision+1
		/// points with two vertices each. Each point's pair is stitched to the next pair with two
		/// triangles.
		/// </summary>
		private void setCurve(Math.ICurve2D curve, int precision, float borderWidth, Color32 color, Mesh target)
		{
			float halfWidth = 0.5f * borderWidth;

			int verticesPos = -1;
			int indicesPos = -1;

			float dt = 1.0f / precision;

			int[] indices = new int[6 * precision];
			Vector2[] vertices = new Vector2[2 * precision + 2];
			Color32[] colors = new Color32[2 * precision + 2];

			Vector2 prevDir = new Vector2();
			Vector2 point = curve.getValue(0);
			
			for(int i = 0; i < precision; i++)
			{
				Vector2 nextPoint = curve.getValue((i + 1) * dt);
				Vector2 curDir = nextPoint - point;
				curDir.Normalize();
				// The offset at a joint comes from the bisector of the previous and current
				// directions. At the first point prevDir is zero, so the bisector is just the
				// segment direction.
				Vector2 perpDir = curDir + prevDir;
				perpDir.Normalize();
				
				// Dividing half the width by the cosine between the segment and the bisector keeps
				// the strip halfWidth away from each segment at a bend. At a 90 degree turn the
				// cosine is about 0.707, so the offset grows to about 1.41 times halfWidth. If the
				// two directions cancel, Unity's Normalize leaves a zero vector, the dot is 0, and
				// both vertices land on the point.
				float prevDirDot = Vector2Util.Dot(curDir, perpDir);
				
				if(prevDirDot > 0)
				{
					perpDir *= halfWidth / prevDirDot;
				}
				else if(prevDirDot < 0)
				{
					perpDir *= halfWidth / -prevDirDot;
				}
				else
				{
					perpDir *= halfWidth;
				}
				
				perpDir = perpDir.PerpCopy();
				
				vertices[++verticesPos] = point - perpDir;
				colors[verticesPos] = color;

				vertices[++verticesPos] = point + perpDir;
				colors[verticesPos] = color;

				prevDir = curDir;
				point = nextPoint;
				
				// These triangles refer to the next pair, which the next iteration or the closing
				// pair after the loop writes. For the first point the indices are (0,2,3) and
				// (0,3,1).
				indices[++indicesPos] = verticesPos - 1;
				indices[++indicesPos] = verticesPos + 1;
				indices[++indicesPos] = verticesPos + 2;
				indices[++indicesPos] = verticesPos - 1;
				indices[++indicesPos] = verticesPos + 2;
				indices[++indicesPos] = verticesPos;
			}
			// The last point has no following segment, so its pair uses the final segment's
			// direction at plain half width.
			prevDir *= 0.5f * borderWidth;
			prevDir = prevDir.PerpCopy();

			vertices[++verticesPos] = point - prevDir;
			colors[verticesPos] = color;

			vertices[++verticesPos] = point + prevDir;
			colors[verticesPos] = color;

			setMesh(vertices, indices, colors, target);
		}
		
		/// <summary>
		/// Corners run top-left, top-right, bottom-right, bottom-left, and the quad is split along
		/// the top-left to bottom-right diagonal.
		/// </summary>
		private void setRectFill(float left, float right, float top, float bot, Color32 color, Mesh target)
		{
			Vector2[] vertices = new Vector2[]
			{
				new Vector2(left, top),
				new Vector2(right, top),
				new Vector2(right, bot),
				new Vector2(left, bot)
			};
			Color32[] colors = new Color32[] { color, color, color, color };
			
			int[] indices = new int[] { 0, 1, 2, 0, 2, 3 };

			setMesh(vertices, indices, colors, target);
		}
		
		/// <summary>
		/// Each corner gets an outer vertex (even index) and an inner vertex (odd index), half the
		/// width either side of the outline, in the order top-left, top-right, bottom-right,
		/// bottom-left. Each side is the quad between two neighbouring corner pairs, and the left
		/// side wraps back to pair 0.
		/// </summary>
		private void setRectBorder(float left, float right, float top, float bot, float borderWidth, Color32 color, Mesh target)
		{
			float halfWidth = borderWidth * 0.5f;
			Vector2[] vertices = new Vector2[]
			{
				new Vector2(left - halfWidth, top - halfWidth), new Vector2(left + halfWidth, top + halfWidth),
				new Vector2(right + halfWidth, top - halfWidth), new Vector2(right - halfWidth, top + halfWidth),
				new Vector2(right + halfWidth, bot + halfWidth), new Vector2(right - halfWidth, bot - halfWidth),
				new Vector2(left - halfWidth, bot + halfWidth), new Vector2(left + halfWidth, bot - halfWidth)
			};
			
			Color32[] colors = new Color32[] { color, color, color, color, color, color, color, color };
			
			int[] indices = new int[]
			{
				1, 0, 2, 1, 2, 3, // top
				3, 2, 4, 3, 4, 5, // right
				5, 4, 6, 5, 6, 7, // bot
				7, 6, 0, 7, 0, 1  // left
			};

			setMesh(vertices, indices, colors, target);
		}
		
		/// <summary>
		/// Applies the same widening as setCircleBorder, so the fill's edge meets the ring's inner
		/// edge. With 12 sides, cos 30 degrees is about 0.866, so a width of 2 becomes about 2.15
		/// and the fill radius drops by about 1.08.
		/// </summary>
		private void setCircleFill(Vector2 center, float radius, int precision, float borderWidth,
			Color32 color, Mesh target)
		{
			const float TAU = Mathf.PI * 2;
			
			float deltaAngle = TAU / precision;
			float cos = Mathf.Cos(deltaAngle);
			
			if(cos > 0)
			{
				borderWidth += (borderWidth / cos - borderWidth) * 0.5f;
			}
			
			radius -= borderWidth * 0.5f;

			int[] indices = new int[3 * precision];
			// Rim vertex i sits at (i+1) times the step angle, so the last rim vertex lands on a
			// full turn. The centre is stored after the rim vertices, at index precision.
			Vector2[] vertices = new Vector2[precision + 1];
			Color32[] colors = new Color32[precision + 1];

			vertices[precision] = center;
			colors[precision] = color;

			for(int i = 0; i < precision; i++)
			{
				float angle = deltaAngle * (i + 1);
				float cosAngle = Mathf.Cos(angle);
				float sinAngle = Mathf.Sin(angle);

				vertices[i] = new Vector2(center.x + cosAngle * radius,
							center.y + sinAngle * radius);
				colors[i] = color;

				int indicesIndex = i * 3;
				indices[indicesIndex] = precision;
				indices[indicesIndex + 1] = i + 1;
				indices[indicesIndex + 2] = i;
			}
			// Entry 3*precision-2 is the i+1 slot of the final triangle. Setting it to 0 closes
			// the fan on the first rim vertex instead of the centre.
			indices[precision * 3 - 2] = 0;

			setMesh(vertices, indices, colors, target);
		}
		
		/// <summary>
		/// Builds a ring of precision quads. Vertex 2i lies on the inner radius and vertex 2i+1 on
		/// the outer radius, both at i times the step angle, so a radius of 10 with a widened width
		/// of 2 puts them at 9 and 11.
		/// </summary>
		private void setCircleBorder(Vector2 center, float radius, int precision, float borderWidth,
			Color32 color, Mesh target)
		{
			const float TAU = Mathf.PI * 2;
			
			float deltaAngle = TAU / precision;
			float cos = Mathf.Cos(deltaAngle);
			
			if(cos > 0)
			{
				borderWidth += (borderWidth / cos - borderWidth) * 0.5f;
			}
			
			float innerRadius = radius - borderWidth * 0.5f;
			float outerRadius = radius + borderWidth * 0.5f;

			int[] indices = new int[6 * precision];
			Vector2[] vertices = new Vector2[2 * precision];
			Color32[] colors = new Color32[2 * precision];

			int end = 2 * precision - 1;

			vertices[0] = new Vector2(center.x + innerRadius, center.y);
			vertices[1] = new Vector2(center.x + outerRadius, center.y);
			colors[0] = color;
			colors[1] = color;

			// These six entries form the closing quad between the last pair (end-1, end) and pair
			// 0. The loop fills the remaining quads from slot i*6 onward.
			indices[0] = 0;
			indices[1] = end;
			indices[2] = 1;
			indices[3] = 0;
			indices[4] = end - 1;
			indices[5] = end;

			for(int i = 1; i < precision; i++)
			{
				float angle = deltaAngle * i;
				float cosAngle = Mathf.Cos(angle);
				float sinAngle = Mathf.Sin(angle);

				int indicesIndex = i * 2;
				vertices[indicesIndex] = new Vector2(center.x + cosAngle * innerRadius,
							center.y + sinAngle * innerRadius);
				vertices[indicesIndex + 1] = new Vector2(center.x + cosAngle * outerRadius,
							center.y + sinAngle * outerRadius);
				colors[indicesIndex] = color;
				colors[indicesIndex + 1] = color;
				
				int colorIndex = i * 6;
				indices[colorIndex] = indicesIndex;
				indices[colorIndex + 1] = indicesIndex - 1;
				indices[colorIndex + 2] = indicesIndex + 1;
				indices[colorIndex + 3] = indicesIndex;
				indices[colorIndex + 4] = indicesIndex - 2;
				indices[colorIndex + 5] = indicesIndex - 1;
			}

			setMesh(vertices, indices, colors, target);
		}
		
		
		/// <summary>
		/// Gives every vertex the same colour, then hands over to the array overload.
		/// </summary>
		private void setMesh(IList<Vector2> vertices, int[] indices, Color32 color, Mesh target)
		{
			int n = vertices.Count;
			Color32[] colors = new Color32[n];
			for(int i = 0; i < n; i++)
			{
				colors[i] = color;
			}
			
			setMesh(vertices, indices, colors, target);
		}
		
		/// <summary>
		/// The mesh is cleared before vertices and triangles are assigned, because Unity checks
		/// triangle indices against the current vertex count. The UVs reuse the raw 2D positions,
		/// which on the plain white texture has no visible effect.
		/// </summary>
		private void setMesh(IList<Vector2> vertices, int[] indices, Color32[] colors, Mesh target)
		{
			Vector3[] vertices3d = PolygonUtil.To3D(vertices);

			target.Clear();	
			target.vertices = vertices3d;
			target.triangles = indices;
			target.colors32 = colors;
			target.uv = ListUtil.ToArray(vertices);
			target.RecalculateNormals();	
			target.RecalculateBounds();
		}

		public override object Clone()
		{
			return new VectorArt(this);
		}
	}
}
