/*
 * Manages a shield made of three stacked scene graphics (a grey base, a coloured fill and a
 * pulsing halo), plus a collision polygon, an optional ragdoll obstacle and a particle burst type.
 * A shield is built either from an arbitrary outline, with its graphics created for that shield,
 * or from a square half-size, with its graphics shared through a static cache. Each call to update
 * moves the fade multipliers toward full strength or toward zero depending on active_, and drives
 * the halo's periodic fade and growth. activate and deactivate flip that flag, rebuild or drop the
 * ragdoll obstacle and apply a ragdoll force push. free releases everything the shield holds.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Collision;
using Gfx;
using Limbo;
using Math;
using Ragdoll;
using Scene;
using Util;
using Range = Math.Range;

namespace Game {

/// <summary>
/// update must run every frame for fades and the halo pulse to progress. move, moveTo and setScale
/// keep the collision shape, all three graphics and any ragdoll obstacle in step, while
/// setOrientation leaves the obstacle untouched.
/// </summary>
public class Shield : IFreeable {
	/// <summary>
	/// Fade rates are per second of full range: fading in from 0 to 1 takes 0.75 s, and fading out
	/// from 1 to 0 takes 0.25 s.
	/// </summary>
	private static readonly float FADE_IN_TIME = 0.75f;
	private static readonly float FADE_OUT_TIME = 0.25f;
	private static readonly float HALO_MAX_ALPHA = 0.65f;
	/// <summary>
	/// This is the combined opacity of two stacked layers at HALO_MAX_ALPHA: 1 - 0.35*0.35 =
	/// 0.8775. It is used when there is no halo.
	/// </summary>
	private static readonly float NO_HALO_MAX_ALPHA = 1 - (1 - HALO_MAX_ALPHA)*(1 - HALO_MAX_ALPHA);
	private static readonly Range PARTICLE_SPD = new Range(25, 35);
	private static readonly Range PARTICLE_ACCEL = new Range(-25, -25);
	private static readonly Range PARTICLE_LIFE = new Range(1, 1.3f);
	/// <summary>
	/// Baked into the halo graphic's colour, separately from the fade multipliers that update
	/// applies on top.
	/// </summary>
	private const float HALO_ALPHA = 0.75f;

	public static readonly Color DEAD_SHIELD_COLOR = ColorUtil.DARK_GREY;
	/// <summary>
	/// Both shift factors feed the cache key in GetShieldImgs, scaling colour and thickness
	/// relative to the plain size term.
	/// </summary>
	private static readonly double SHIELD_COLOR_SHIFT = 8096;
	private static readonly double SHIELD_THICKNESS_SHIFT = SHIELD_COLOR_SHIFT*4.294967295E9d;
	/// <summary>
	/// Maps a key from size, thickness and colour to a list of four graphics in a fixed order:
	/// base, fill, halo, particle.
	/// </summary>
	private static readonly Dictionary<double, List<VectorArt>> SHIELD_IMGS = new Dictionary<double, List<VectorArt>>();

	/// <summary>
	/// Every HALO_PERIOD seconds the halo waits HALO_WAIT_TIME seconds at full alpha and base
	/// scale, then fades and grows.
	/// </summary>
	public static readonly float HALO_PERIOD = 5;
	public static readonly float HALO_WAIT_TIME = 3.33f;

	/// <summary>
	/// For square shields this is the half-width. For outline shields it is the collision radius
	/// truncated to an int.
	/// </summary>
	private int size_;
	private float thickness_;
	private float maxAlpha_;

	private GraphicSceneObject deadShieldObj_;
	private GraphicSceneObject shieldObj_;
	private GraphicSceneObject haloObj_;

	private SceneType sceneType_;
	private LimboMgr limboMgr_;

	private float currTime_;
	private float timeOffset_;
	/// <summary>
	/// Kept between 0 and alpha_. It scales the fill's alpha.
	/// </summary>
	private float alphaMultiplyer_;
	/// <summary>
	/// Kept between -1 and alpha_. Starting at -1 makes the halo lag the fill by one full fade-in
	/// (0.75 s) before it turns positive.
	/// </summary>
	private float haloAlphaMult_;
	private float alpha_;

	/// <summary>
	/// True while the shield is up; activate and deactivate change it only on a real transition.
	/// </summary>
	internal bool active_;
	private bool hasParticles_;

	internal CollisionPoly shape_;
	internal ParticleType hitParticleFx_;

	private RagdollObstacle ragdollObject_;
	private bool ragdollObstacle_;
	private float haloScaleRatio_;
	private bool zOrient_;
	/// <summary>
	/// Only the outline constructor sets this. setColor uses a null value to recognise square
	/// shields.
	/// </summary>
	private List<Vector2> points_;

	/// <summary>
	/// The outline overloads fill in thickness 2, active true, Base.SHIELD_GREEN and no fake
	/// anti-aliasing.
	/// </summary>
	public Shield (Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio) : this(pos, shapePoints, timeOffset, sceneType,
					limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, 2,
					true, Base.SHIELD_GREEN, false) {
		// Intentionally left blank
	}

	public Shield (Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness) : this(pos, shapePoints, timeOffset,
					sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle,
					haloScaleRatio, thickness, true, Base.SHIELD_GREEN, false) {
		// Intentionally left blank
	}

	public Shield (Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness, bool active) : this(pos, shapePoints, timeOffset,
					sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle,
					haloScaleRatio, thickness, active, Base.SHIELD_GREEN, false) {
		// Intentionally left blank
	}

	public Shield (Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color) : this(pos, shapePoints,
					timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle,
					haloScaleRatio, thickness, active, color, false) {
		// Intentionally left blank
	}

	/// <summary>
	/// tempPos_ is reusable scratch space for positions. scale_ is the base scale that update
	/// multiplies by the halo pulse.
	/// </summary>
	private Vector2 tempPos_ = new Vector2();
	private float scale_ = 1f;

	public Shield (Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color,
					bool useFakeAA) {
		// The list is copied so later changes by the caller do not alter the outline used by
		// setColor's emitter.
		points_ = new List<Vector2>(shapePoints);
		ragdollObstacle_ = ragdollObstacle;
		active_ = active;
		sceneType_ = sceneType;
		limboMgr_ = limboMgr;
		haloScaleRatio_ = haloScaleRatio;
		// Outline shields use a fixed z index of 0 instead of sorting by y.
		zOrient_ = false;
		thickness_ = thickness;
		timeOffset_ = timeOffset;
		currTime_ = timeOffset;
		alphaMultiplyer_ = 0f;
		// The fill starts fully faded out, and the halo starts one fade-in behind it.
		haloAlphaMult_ = -1f;
		alpha_ = 1f;

		Graphic deadShield, shield, halo;
		// Chooses tiled fake-AA graphics or plain vector outlines. Both are built from the same
		// points.
		if (useFakeAA) {
			deadShield = new TiledGraphic(shapePoints, TiledGraphic.FAKE_AA_MATERIAL, thickness, DEAD_SHIELD_COLOR);
			shield = new TiledGraphic(shapePoints, TiledGraphic.FAKE_AA_MATERIAL, thickness, color);
			halo = new TiledGraphic(shapePoints, TiledGraphic.FAKE_AA_MATERIAL, thickness, ColorUtil.CreateColor(color, HALO_ALPHA));
		} else {
			deadShield = new VectorArt(shapePoints, true, DEAD_SHIELD_COLOR, thickness);
			shield = new VectorArt(shapePoints, true, color, thickness);
			halo = new VectorArt(shapePoints, true, ColorUtil.CreateColor(color, HALO_ALPHA), thickness);
		}
		deadShieldObj_ = new GraphicSceneObject(deadShield, sceneType_, pos, shieldZoffset);
		shieldObj_ = new GraphicSceneObject(shield, sceneType_, pos, shieldZoffset);
		haloObj_ = new GraphicSceneObject(halo, sceneType_, pos, haloZOffset);
		shape_ = new CollisionPoly(shapePoints);
		shape_.moveTo(pos);
		// Truncation example: a radius of 7.8 gives a size_ of 7, which then scales the push and
		// particle counts.
		size_ = (int)shape_.getRadius();

		// The fill and halo start invisible, and update fades them in while active_ is true.
		shieldObj_.setAlpha(0f);
		haloObj_.setAlpha(0f);

		if (ragdollObstacle) {
			ragdollObject_ = RagdollMgr.Instance.createRagdollObstacle(shape_);
		}

		// A ragdoll force push on the new shape. Its strength scales with size_.
		float pushMultiplier = (float)size_;
		RagdollMgr.Instance.applyForcePush(shape_, pushMultiplier);

		// Without a halo, the halo object is hidden and never added to the scene, and the fill may
		// reach the brighter combined alpha.
		if (!haloFx) {
			haloObj_.setVisible(false);
			maxAlpha_ = NO_HALO_MAX_ALPHA;
		} else {
			SceneMgr.Instance.addSceneObject(haloObj_);
			maxAlpha_ = HALO_MAX_ALPHA;
		}

		if (!shieldBase) {
			deadShieldObj_.setVisible(false);
		}

		// The base is always added to the scene, hidden or not. The fill is added only if the
		// shield starts active, and otherwise activate adds it later.
		SceneMgr.Instance.addSceneObject(deadShieldObj_);

		if (active) {
			SceneMgr.Instance.addSceneObject(shieldObj_);
		}

		// Outline shields build their own particle art each time, unlike square shields, which
		// reuse cached art.
		Graphic particleArt = CreateParticleArt(color, thickness);

		Range numParticles = new Range(size_*12, size_*20);
		ParticleEmitterOuterShape emitter = new ParticleEmitterOuterShape(points_, false, Vector2Util.ZERO,
				PARTICLE_SPD, PARTICLE_ACCEL);
		hitParticleFx_ = new ParticleType(emitter,
				Range.SHRINK, false, 0.1f, 2*size_*10, numParticles, PARTICLE_LIFE, particleArt);

		// These wrappers are released once the scene objects and particle type have been built
		// from them, matching the pattern used for the emitter.
		particleArt.free();
		emitter.free();
		deadShield.free();
		shield.free();
		halo.free();
	}

	/// <summary>
	/// The square overloads fill in thickness 2, active true, Base.SHIELD_GREEN and particles on
	/// deactivation.
	/// </summary>
	public Shield (Vector2 pos, int size, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio)
					: this(pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx,
					shieldBase, ragdollObstacle, haloScaleRatio, 2, true, Base.SHIELD_GREEN) {
		// Intentionally left blank
	}

	public Shield (Vector2 pos, int size, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness)
		: this(pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx,
					shieldBase, ragdollObstacle, haloScaleRatio, thickness, true, Base.SHIELD_GREEN) {
		// Intentionally left blank
	}

	public Shield (Vector2 pos, int size, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness, bool active)
		: this(pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx,
					shieldBase, ragdollObstacle, haloScaleRatio, thickness, active, Base.SHIELD_GREEN) {
		// Intentionally left blank
	}

	public Shield (Vector2 pos, int size, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color)
		: this(pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx,
					shieldBase, ragdollObstacle, haloScaleRatio, thickness, active, color, true) {
		// Intentionally left blank
	}

	public Shield (Vector2 pos, int size, float timeOffset, SceneType sceneType,
					LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase,
					bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color,
					bool particlesOnDeactivation) {
		size_ = size;
		ragdollObstacle_ = ragdollObstacle;
		active_ = active;
		sceneType_ = sceneType;
		limboMgr_ = limboMgr;
		haloScaleRatio_ = haloScaleRatio;
		// Square shields sort by y so that overlapping shields layer by screen height.
		zOrient_ = true;
		thickness_ = thickness;
		// Only this constructor sets the flag. Outline shields keep false and never spawn a burst
		// on deactivate.
		hasParticles_ = particlesOnDeactivation;
		currTime_ = timeOffset;
		timeOffset_ = timeOffset;
		alphaMultiplyer_ = 0f;
		haloAlphaMult_ = -1f;
		alpha_ = 1f;

		// Shields with the same size, thickness and colour share these graphics from the static
		// cache, so they are not freed here.
		List<VectorArt> imgs = GetShieldImgs(size, thickness, color);
		VectorArt deadShield = imgs[0];
		VectorArt shield = imgs[1];
		VectorArt halo = imgs[2];
		VectorArt particleArt = imgs[3];

		// The base sits one z step below the fill and halo at the same y, so it always layers
		// separately from them.
		deadShieldObj_ = new GraphicSceneObject(deadShield, sceneType_, pos, shieldZoffset, pos.y - 2);
		shieldObj_ = new GraphicSceneObject(shield, sceneType_, pos, shieldZoffset, pos.y - 1);
		haloObj_ = new GraphicSceneObject(halo, sceneType_, pos, haloZOffset, pos.y - 1);
		// Axis-aligned square of half-size size centred on pos, matching the cached art's
		// -size..size extents.
		shape_ = new CollisionPoly(pos.x - size, pos.x + size, pos.y - size, pos.y + size);

		shieldObj_.setAlpha(0f);
		haloObj_.setAlpha(0f);

		if (!haloFx) {
			haloObj_.setVisible(false);
			maxAlpha_ = NO_HALO_MAX_ALPHA;
		} else {
			SceneMgr.Instance.addSceneObject(haloObj_);
			maxAlpha_ = HALO_MAX_ALPHA;
		}

		if (!shieldBase) {
			deadShieldObj_.setVisible(false);
		}

		if (ragdollObstacle) {
			// The obstacle extends by the stroke thickness. For example, size 10 and thickness 2
			// give a box from pos.x-12 to pos.x+12.
			float buffer = (size + thickness);
			AABBox bounds = new AABBox(
					pos.x - buffer,
					pos.x + buffer,
					pos.y - buffer,
					pos.y + buffer);
			ragdollObject_ = RagdollMgr.Instance.createRagdollObstacle(bounds);
		}

		// The push is twice the size, unlike the outline constructor, which uses the size itself.
		float pushMultiplier = size*2;
		RagdollMgr.Instance.applyForcePush(shape_, pushMultiplier);

		SceneMgr.Instance.addSceneObject(deadShieldObj_);

		if (active) {
			SceneMgr.Instance.addSceneObject(shieldObj_);
		}

		// For size 5, this gives 60 to 100 particles from a 10-by-10 rectangle matching the shield
		// outline.
		Range numParticles = new Range(size*12, size*20);
		float particleDimens = 2*size;
		ParticleEmitterOuterRectangle emitter = new ParticleEmitterOuterRectangle(particleDimens,
				particleDimens, false, Vector2Util.ZERO, PARTICLE_SPD, PARTICLE_ACCEL);
		hitParticleFx_ = new ParticleType(emitter, Range.SHRINK, false,
				0.1f, 2*size*10, numParticles, PARTICLE_LIFE, particleArt);
		emitter.free();
	}

	/// <summary>
	/// Builds a diamond with vertices at distance hwidth on each axis. Each edge is then hwidth*√2
	/// = width long; for width 2, hwidth ≈ 1.414.
	/// </summary>
	private static VectorArt CreateParticleArt (Color color, float width) {
		float hwidth = width/2 * MathUtil.SQRT_2;
		List<Vector2> points = ListUtil.Create(
				Vector2Util.UNIT_Y*(hwidth),
				Vector2Util.UNIT_X*(hwidth),
				Vector2Util.NEG_UNIT_Y*(hwidth),
				Vector2Util.NEG_UNIT_X*(hwidth));

		VectorArt particleArt = new VectorArt(points, ColorUtil.CLEAR, 0, color);
		return particleArt;
	}

	private static List<VectorArt> GetShieldImgs (int size, float thickness, Color color) {
		// Equal size, thickness and colour always give the same key, so such shields reuse one
		// list rather than building new art.
		double hash = thickness*SHIELD_THICKNESS_SHIFT + ColorUtil.ToARGB(color)*SHIELD_COLOR_SHIFT + size;
		bool hasImgs = SHIELD_IMGS.ContainsKey(hash);
		List<VectorArt> imgs;
		if (hasImgs) {
			imgs = SHIELD_IMGS[hash];
		} else {
			// The art is in local coordinates around the origin. Each GraphicSceneObject places it
			// at its own position.
			VectorArt deadShield = new VectorArt(-size, size, -size, size, DEAD_SHIELD_COLOR, thickness);
			VectorArt shield = new VectorArt(-size, size, -size, size, color, thickness);
			VectorArt halo = new VectorArt(-size, size, -size, size,
					ColorUtil.CreateColor(color, HALO_ALPHA), thickness);
			VectorArt particleArt = CreateParticleArt(color, thickness);

			imgs = new List<VectorArt>();
			imgs.Add(deadShield);
			imgs.Add(shield);
			imgs.Add(halo);
			imgs.Add(particleArt);

			// Do this so that a memory leak doesn't happen.
			SHIELD_IMGS.Add(hash, imgs);
		}
		return imgs;
	}

	private static List<VectorArt> GetShieldImgs (List<Vector2> points, float thickness, Color color) {
		// Outline art is built fresh on every call and is not cached.
		VectorArt deadShield = new VectorArt(points, DEAD_SHIELD_COLOR, thickness);
		VectorArt shield = new VectorArt(points, color, thickness);
		VectorArt halo = new VectorArt(points, ColorUtil.CreateColor(color, HALO_ALPHA), thickness);
		VectorArt particleArt = CreateParticleArt(color, thickness);

		List<VectorArt> imgs = new List<VectorArt>();
		imgs.Add(deadShield);
		imgs.Add(shield);
		imgs.Add(halo);
		imgs.Add(particleArt);

		return imgs;
	}

	// The elapsed time should be in seconds.
	public void update (float elapsedTime) {
		// Fades rise while active_ is true and fall while it is false. The floors apply only when
		// fading out, and the cap against alpha_ applies in both cases.
		currTime_ += elapsedTime;

		if (active_) {
			alphaMultiplyer_ += elapsedTime/FADE_IN_TIME;
			haloAlphaMult_ += elapsedTime/FADE_IN_TIME;
		} else {
			alphaMultiplyer_ -= elapsedTime/FADE_OUT_TIME;
			haloAlphaMult_ -= elapsedTime/FADE_OUT_TIME;
			// Floors stop the multipliers drifting further negative, so a later activate fades in
			// from the same starting point.
			if (alphaMultiplyer_ < 0f) {
				alphaMultiplyer_ = 0f;
			}
			if (haloAlphaMult_ < -1f) {
				haloAlphaMult_ = -1f;
			}
		}

		// Capping at alpha_ lets setAlpha dim the whole shield. For example, with alpha_ 0.5 and a
		// halo, the fill peaks at 0.5*0.65 = 0.325.
		if (alphaMultiplyer_ > alpha_) {
			alphaMultiplyer_ = alpha_;
		}

		if (haloAlphaMult_ > alpha_) {
			haloAlphaMult_ = alpha_;
		}

		// Example: at currTime_ 4.0, haloDeg = 4.0 - 3.33 = 0.67, so haloAlpha is 0.33 and scale
		// is (1 + 0.67*ratio)*scale_. From 4.33 to 5 the alpha stays 0, and then the cycle
		// restarts.
		float haloDeg = currTime_%HALO_PERIOD;
		haloDeg -= HALO_WAIT_TIME;
		haloDeg = Mathf.Max(0, haloDeg);
		float haloAlpha = Mathf.Clamp01(1 - haloDeg);

		shieldObj_.setAlpha(alphaMultiplyer_ * maxAlpha_);

		haloObj_.setAlpha(haloAlpha*haloAlphaMult_*maxAlpha_);
		// This overwrites the halo scale set by setScale, keeping scale_ as the base.
		haloObj_.setScale((1 + haloDeg*haloScaleRatio_)*scale_);
	}

	public void move (Vector2 dist) {
		shape_.move(dist);
		haloObj_.move(dist);
		shieldObj_.move(dist);
		deadShieldObj_.move(dist);

		if (ragdollObject_ != null) {
			ragdollObject_.move(dist);
		}

		tempPos_ = shieldObj_.getPosition();
		tempPos_ += dist;
		// Square shields re-sort by y after moving, with the same -2/-1 offsets as the
		// constructor. Outline shields stay at 0.
		if (zOrient_) {
			deadShieldObj_.setZIndex(tempPos_.y - 2);
			shieldObj_.setZIndex(tempPos_.y - 1);
			haloObj_.setZIndex(tempPos_.y - 1);
		} else {
			deadShieldObj_.setZIndex(0);
			shieldObj_.setZIndex(0);
			haloObj_.setZIndex(0);
		}
	}

	public void moveTo (Vector2 pos) {
		shape_.moveTo(pos);
		haloObj_.moveTo(pos);
		shieldObj_.moveTo(pos);
		deadShieldObj_.moveTo(pos);
		if (ragdollObject_ != null) {
			ragdollObject_.moveTo(pos);
		}
		// Unlike move, the z sort uses the target position directly.
		tempPos_ = pos;
		if (zOrient_) {
			deadShieldObj_.setZIndex(tempPos_.y - 2);
			shieldObj_.setZIndex(tempPos_.y - 1);
			haloObj_.setZIndex(tempPos_.y - 1);
		} else {
			deadShieldObj_.setZIndex(0);
			shieldObj_.setZIndex(0);
			haloObj_.setZIndex(0);
		}
	}

	/// <summary>
	/// The halo's scale here lasts only until the next update reapplies the pulse factor on top of
	/// scale_.
	/// </summary>
	public void setScale (float scale) {
		scale_ = scale;
		shape_.setScale(scale);
		haloObj_.setScale(scale);
		shieldObj_.setScale(scale);
		deadShieldObj_.setScale(scale);
		if (ragdollObject_ != null) {
			ragdollObject_.setScale(scale);
		}
	}

	public Vector2 getPosition () {
		return shieldObj_.getPosition();
	}

	public AABBox getBounds () {
		return shape_.getBounds();
	}

	public void setAlpha (float alpha) {
		// Clamped to 0..1. It sets the base directly, while the fill and halo pick it up through
		// the caps in update.
		alpha_ = Mathf.Clamp01(alpha);
		deadShieldObj_.setAlpha(alpha_);
	}

	public float getAlpha () {
		return alpha_;
	}

	public void setColor (Color color) {
		// Preserve existing alphas on set color
		Color shieldColor = color;
		// The current alphas are read back from the objects so the recolour does not snap a fading
		// shield to full opacity.
		shieldColor.a = shieldObj_.getAlpha();
		shieldObj_.setColor(shieldColor);
		Color haloColor = color;
		haloColor.a = haloObj_.getAlpha();
		haloObj_.setColor(haloColor);

		// Square shields take cached art for the new colour, and outline shields get freshly built
		// art.
		List<VectorArt> imgs = points_ == null ? GetShieldImgs(size_, thickness_, color)
				: GetShieldImgs(points_, thickness_, color);
		VectorArt deadShield = imgs[0];
		VectorArt shield = imgs[1];
		VectorArt halo = imgs[2];
		VectorArt particleArt = imgs[3];

		deadShieldObj_.setGraphic(deadShield);
		shieldObj_.setGraphic(shield);
		haloObj_.setGraphic(halo);

		Range numParticles = new Range(size_*12, size_*20);
		ParticleEmitter emitter;
		// The emitter shape matches the shield: a 2*size_ square, or the stored outline.
		if (points_ == null) {
			float particleDimens = 2*size_;
			emitter = new ParticleEmitterOuterRectangle(particleDimens, particleDimens, false,
					Vector2Util.ZERO, PARTICLE_SPD, PARTICLE_ACCEL);
		} else {
			emitter = new ParticleEmitterOuterShape(points_, false, Vector2Util.ZERO, PARTICLE_SPD,
					PARTICLE_ACCEL);
		}
		hitParticleFx_ = new ParticleType(emitter, Range.SHRINK, false,
				0.1f, 2*size_*10, numParticles, PARTICLE_LIFE, particleArt);
		emitter.free();
	}

	/// <summary>
	/// The ragdoll obstacle is not rotated with the shape.
	/// </summary>
	public void setOrientation (float orientation) {
		shape_.setOrientation(orientation);
		haloObj_.setOrientation(orientation);
		shieldObj_.setOrientation(orientation);
		deadShieldObj_.setOrientation(orientation);
	}

	public float getOrientation () {
		float orientation = shieldObj_.getOrientation();
		return orientation;
	}

	/// <summary>
	/// The test runs from the other object's side against this shield's collision polygon.
	/// </summary>
	public bool collidesWith<T> (T obj) where T : CollidableObject<T> {
		bool collides = obj.collidesWithPoly(shape_);
		return collides;
	}

	public bool collidesWithShape (CollisionShape shape) {
		bool collides = shape_.collidesWith(shape);
		return collides;
	}

	public void pushParticles () {
		// A stronger push (3 × size) than the one applied on activate and deactivate (2 × size).
		float pushMultiplier = size_*3;
		RagdollMgr.Instance.applyForcePush(shape_, pushMultiplier);
	}

	public bool isActive () {
		return active_;
	}

	public void activate () {
		if (!active_) {
			active_ = true;
			// The fill may never have been added if the shield was built inactive.
			if (!shieldObj_.inScene()) {
				SceneMgr.Instance.addSceneObject(shieldObj_);
			}
			if (ragdollObstacle_) {
				float pushMultiplier = size_*2;
				tempPos_ = shape_.getPosition();
				RagdollMgr.Instance.applyForcePush(tempPos_, pushMultiplier, pushMultiplier);
				if (ragdollObject_ != null) {
					ragdollObject_.free();
				}
				// The obstacle is rebuilt from the collision shape. For square shields this drops
				// the thickness margin the constructor added.
				ragdollObject_ = RagdollMgr.Instance.createRagdollObstacle(shape_);
			}
		}
	}

	public void deactivate () {
		if (active_) {
			active_ = false;
			// The fill stays in the scene, and update fades it to zero over FADE_OUT_TIME.
			tempPos_ = shieldObj_.getPosition();
			if (hasParticles_) {
				// A one-off burst at the shield's position. The limbo manager takes it so it can
				// be dealt with once the burst finishes.
				Gfx.ParticleSystem particles = new Gfx.ParticleSystem(hitParticleFx_);
				GraphicSceneObject particlesObj = new GraphicSceneObject(particles, sceneType_, tempPos_,
						ZGroup.PARTICLES, zOrient_ ? tempPos_.y : 0f);
				SceneMgr.Instance.addSceneObject(particlesObj);
				limboMgr_.sendFinishableObj(particlesObj);
				particles.free();
			}
			if (ragdollObject_ != null) {
				ragdollObject_.free();
				ragdollObject_ = null;
			}
			float pushMultiplier = size_*2;
			// This push happens whether or not the shield was a ragdoll obstacle, unlike activate.
			RagdollMgr.Instance.applyForcePush(tempPos_, pushMultiplier, pushMultiplier);
		}
	}

	public void resetHaloTime () {
		// Moves the halo clock to the end of its wait, shifted by the constructor's offset. With
		// offset 0, the next update starts the pulse at full alpha and base scale.
		currTime_ = HALO_WAIT_TIME + timeOffset_;
	}

	/// <summary>
	/// Releases the three scene objects, the particle type and any ragdoll obstacle. The cached
	/// square art in SHIELD_IMGS is left in place.
	/// </summary>
	public void free () {
		deadShieldObj_.free();
		shieldObj_.free();
		haloObj_.free();
		hitParticleFx_.free();
		if (ragdollObject_ != null) {
			ragdollObject_.free();
			ragdollObject_ = null;
		}
	}
}

}
