/*
 * Draws fog of war as a low-resolution alpha mask stretched over a flat quad, with light sources
 * cutting soft holes into it. Lights are kept twice: in a broadphase tree for point and shape
 * light queries, and in an intrusive circular list with a sentinel head that update and render
 * walk. setBounds must run before render, since it sizes the mask, its pixel buffer and the quad.
 * Each render refills the buffer with fog, blends in every light near the view, then uploads the
 * texture and moves the quad.
 */
using Collision;
using Math;
using Scene;
using Util;
using System;
using UnityEngine;

namespace Game
{
    public class FogMgr : SceneObject
    {
        private static Shader DEFAULT_SHADER = Shader.Find("Sprites/Default");
        /// <summary>
        /// One mask pixel covers an 8 by 8 block of world units.
        /// </summary>
        private static readonly float MASK_SCALE_FACTOR = 8f;
        public static readonly float FOG_BLUR_RADIUS = 6.0f * MASK_SCALE_FACTOR;
        /// <summary>
        /// With these constants this is 48 * 0.3 = 14.4 world units.
        /// </summary>
        public static readonly float SHADOW_WARNING_RADIUS = FOG_BLUR_RADIUS * 0.3f;

        /// <summary>
        /// Blur width in mask pixels rather than world units.
        /// </summary>
        internal int blurRadius_;

        private AABBox bounds_ = new AABBox();
        private CollisionPoly collRect_ = new CollisionPoly(0, 0, 0, 0);
        /// <summary>
        /// Sentinel heads of circular lists: the walk starts at next_ and stops on returning to the
        /// head.
        /// </summary>
        private readonly LightSource lightSourceList_ = LightSource.DUMMY;
        private readonly LightSource lightSourceLimbo_ = LightSource.DUMMY;
        private readonly Broadphase<LightSource> lightSources_ = new CollisionTree<LightSource>(false);

        /// <summary>
        /// Output channel for hasLightCheck, which can only report through a field.
        /// </summary>
        private bool hasLight_ = false;
        private bool enabled_;

        /// <summary>
        /// Reused across hasLight calls by resetting its position.
        /// </summary>
        private readonly CollisionPoint queryShape_ = new CollisionPoint(Vector2Util.ZERO);

        private Color32 fogColor_;
        /// <summary>
        /// Same RGB as the fog; DrawBlurredCircle overwrites its alpha per pixel.
        /// </summary>
        private Color32 maskColor_;

        /// <summary>
        /// CPU copy of the mask, sized by setBounds, rewritten each render and then uploaded.
        /// </summary>
        private Color32[] pixels_;
        private Texture2D mask_;

        private GameObject gameObj_;
        private MeshRenderer renderer_;
        private Mesh mesh_;

        public FogMgr(SceneType sceneType)
            : this(sceneType, ColorUtil.BLACK)
        {
        }

        public FogMgr(SceneType sceneType, Color fogColor)
            : base(sceneType, ZGroup.FOG_OF_WAR)
        {
            // Outside game mode nothing is created, so the Unity fields stay null and enabled_
            // stays false.
            if (!EditorUtilWrapper.IN_GAME_MODE)
            {
                return;
            }
            enabled_ = true;
            gameObj_ = new GameObject("FogMgr",
                typeof(MeshRenderer),
                typeof(MeshFilter));
            renderer_ = gameObj_.GetComponent<MeshRenderer>();

            // The quad is built in mask-pixel units, so this scale turns each mask pixel into 8
            // world units; a zero z scale keeps it flat.
            gameObj_.transform.localScale = new Vector3(MASK_SCALE_FACTOR, MASK_SCALE_FACTOR, 0);
            gameObj_.transform.localPosition = new Vector3(-blurRadius_, -blurRadius_, 0);
            renderer_.material = new Material(DEFAULT_SHADER);
            renderer_.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer_.receiveShadows = false;
            setGameObjRef(gameObj_);
            fogColor_ = fogColor;
            maskColor_ = fogColor;
            maskColor_.a = 0;
            // (int)(48 / 8 + 0.5) = (int)6.5 = 6 mask pixels.
            blurRadius_ = (int)(FOG_BLUR_RADIUS / MASK_SCALE_FACTOR + .5f);
        }

        public void setBounds(AABBox bounds)
        {
            setBounds(bounds, getSceneType(), null);
        }

        public void setBounds(AABBox bounds, SceneType sceneType)
        {
            setBounds(bounds, sceneType, null);
        }

        public void setBounds(AABBox bounds, SceneType sceneType, ZGroup zGroup)
        {
            setSceneType(sceneType);
            // Registers with the scene manager only once, however often bounds change.
            if (!inScene())
            {
                SceneMgr.Instance.addSceneObject(this);
            }

    		if (zGroup == null) {
    		    setZGroup(ZGroup.FOG_OF_WAR);
    		} else {
    		    setZGroup(zGroup);
    		}

            bounds_ = bounds;

            // For example a width of 100 gives ceil(12.5 + 0.5) = 13, plus 1, so 14 pixels.
            int maskWidth = 1 + Mathf.CeilToInt(bounds.width_ / MASK_SCALE_FACTOR + .5f);
            int maskHeight = 1 + Mathf.CeilToInt(bounds.height_ / MASK_SCALE_FACTOR + .5f);

            mask_ = new Texture2D(maskWidth, maskHeight, TextureFormat.ARGB32, false);
            pixels_ = mask_.GetPixels32();
            ListUtil.Reset(pixels_, ColorUtil.BLACK);
            mask_.SetPixels32(pixels_);
            mask_.Apply();

            // The mesh is fetched once; later setBounds calls overwrite its arrays in place.
            if (mesh_ == null) {
                MeshFilter filter = gameObj_.GetComponent<MeshFilter>();
                mesh_ = filter.mesh;
            }

            // Corners run from -1 to the mask size in mask pixels, and the UVs below stretch the
            // whole texture across them.
            Vector3[] vertices3 = new Vector3[] {
                new Vector3(-1, -1, 0),
                new Vector3(maskWidth, -1, 0),
                new Vector3(-1, maskHeight, 0),
                new Vector3(maskWidth, maskHeight, 0)
            };

			// Vertices are set before triangles so the new indices never point past the vertex
			// array.
			mesh_.vertices = vertices3;

			int[] tri = new int[] {
			    0,1,2,
			    2,1,3
			};
			mesh_.triangles = tri;

			Vector2[] uv = new Vector2[] {
			    Vector2Util.ZERO,
			    Vector2Util.UNIT_X,
			    Vector2Util.UNIT_Y,
			    Vector2Util.ONE
			};
			mesh_.uv = uv;
        }

        public override void update(float elapsedTime)
        {
            base.update(elapsedTime);
            for (LightSource light = lightSourceList_.next_; light != lightSourceList_; light = light.next_)
            {
                light.update(elapsedTime);
            }
        }

        public LightSource createLightSource(Vector2 pos, float radius)
        {
            LightSource lSrc = new LightSource(pos, radius, this);
            lightSources_.addObject(lSrc);
            // Inserting before the sentinel appends the light at the tail of the list.
            lightSourceList_.addBefore(lSrc);

            return lSrc;
        }

        public void toggle()
        {
            enabled_ = !enabled_;
            setVisible(enabled_);
        }

        public void setEnabled(bool enabled)
        {
            enabled_ = enabled;
            setVisible(enabled_);
        }

        public bool hasLight(Vector2 pos)
        {
            // The callback only ever sets the flag, so it must be cleared before each query.
            hasLight_ = false;
            queryShape_.reset(pos);
            lightSources_.onCondCollisions(queryShape_, hasLightCheck);
            return hasLight_;
        }

        public bool hasLight(CollisionShape queryShape)
        {
            hasLight_ = false;
            lightSources_.onCondCollisions(queryShape, hasLightCheck);
            return hasLight_;
        }

        private bool hasLightCheck(LightSource lSrc)
        {
            // A single overlapping light is enough to count the query as lit.
            hasLight_ = true;
            return false;
        }

        public override void render(int offsetX, int offsetY)
        {
            if (!enabled_)
            {
                return;
            }
            Vector2 off = new Vector2(offsetX, offsetY);
            // Starts from full fog every frame; lights only lower alpha from here.
            ListUtil.Reset(pixels_, fogColor_);
            // View area in light coordinates, padded by the blur radius so lights just outside
            // still draw their fading edge.
            collRect_.reset(-offsetX - FOG_BLUR_RADIUS,
                            -offsetX + bounds_.width_ + FOG_BLUR_RADIUS,
                            -offsetY - FOG_BLUR_RADIUS,
                            -offsetY + bounds_.height_ + FOG_BLUR_RADIUS);

            for (LightSource light = lightSourceList_.next_; light != lightSourceList_; light = light.next_)
            {
                bool collides = light.collidesWithPoly(collRect_);
                if (collides)
                {
                    // Adding the offset and dividing by 8 converts a world position into mask
                    // pixels.
                    DrawBlurredCircle(pixels_, (light.pos_ + off) / MASK_SCALE_FACTOR,
                        light.renderRadius_ / MASK_SCALE_FACTOR, blurRadius_,
                        maskColor_,
                        mask_.width, mask_.height);
                }
            }

            // Lights in the limbo list are drawn in exactly the same way as active ones.
            for (LightSource light = lightSourceLimbo_.next_; light != lightSourceLimbo_; light = light.next_)
            {
                bool collides = light.collidesWithPoly(collRect_);
                if (collides)
                {
                    DrawBlurredCircle(pixels_, (light.pos_ + off) / MASK_SCALE_FACTOR,
                        light.renderRadius_ / MASK_SCALE_FACTOR, blurRadius_,
                        maskColor_,
                        mask_.width, mask_.height);
                }
            }

            mask_.SetPixels32(pixels_);
            mask_.Apply();
            renderer_.material.mainTexture = mask_;
            // Placing the quad at -off undoes the offset added to the light positions, so each
            // hole lands back on its light.
            gameObj_.transform.localPosition = -off;
        }

        public static void DrawBlurredCircle(Color32[] pixels, Vector2 center, float radius,
                                             float blurRadius, Color32 color,
                                             int texWidth, int texHeight)
        {
            // The ceiling of the outer radius bounds which pixels on each row are visited.
            float squareRadius = MathUtil.Square(Mathf.Ceil(radius + blurRadius));
            float blurDist = 2 * blurRadius;

            int centerY = (int) center.y;
            int centerX = (int) center.x;

            // Rows are clamped to the texture; if the circle lies wholly above or below it, the
            // loop runs zero times.
            int startY = Mathf.FloorToInt(Mathf.Max(0, centerY - radius - blurRadius));
            int endY = Mathf.CeilToInt(Mathf.Min(centerY + radius + blurRadius, texHeight - 1));
            int endX = texWidth - 1;
            float maxRad = radius + blurRadius;
            for (int y = startY; y <= endY; ++y)
            {
                int relY = centerY - y;
                float relYsquared = relY * relY;

                // Half-width of the circle on this row, used to clamp the column range.
                float extra = Mathf.Sqrt(Mathf.Max(0, squareRadius - relY * relY));

                int rowStart = texWidth * y;

                int startX = Mathf.FloorToInt(Mathf.Max(0, centerX - extra));
                int endXtemp = Mathf.CeilToInt(Mathf.Min(centerX + extra, endX));

                for (int x = startX; x <= endXtemp; ++x)
                {
                    // extra is reused here as the pixel's x distance from the centre.
                    extra = x - centerX;
                    float dist = Mathf.Sqrt(extra * extra + relYsquared);

                    // With radius 10 and blur 6 alpha is 0 up to distance 4, 0.5 at 10 and 1 at 16
                    // or beyond.
                    float alpha = 1 - (maxRad - dist) / blurDist;
                    alpha = Mathf.Clamp01(alpha);

                    Color32 current = pixels[rowStart + x];

                    // Multiplying by the existing alpha makes overlapping lights combine, e.g. two
                    // 0.5 edges give 0.25.
                    float fogAlpha = current.a;

                    // multiply to blend with fog
                    color.a = (byte) (alpha * fogAlpha);
                    pixels[rowStart + x] = color;
                }
            }
        }

        public override object Clone()
        {
            // Cloning always fails because each instance owns its mask texture and mesh.
            throw new System.Exception("Can't clone the fog, it owns its mask and mesh");
        }

        public override void free()
        {
            base.free();
            if (mesh_ != null) {
                // The mesh taken from MeshFilter.mesh is an instance owned here, so it is
                // destroyed with the object.
                UnityEngine.Object.Destroy(mesh_);
            }
            UnityEngine.Object.Destroy(gameObj_);

            var lSrc = lightSourceLimbo_.next_;
            // The cursor moves on before freeing the previous light, so a light unlinking itself
            // does not break the walk.
            while (lSrc != lightSourceLimbo_) {
                lSrc = lSrc.next_;
                lSrc.prev_.free();
            }
        }
    }
}
