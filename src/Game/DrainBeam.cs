using UnityEngine;
using System;
using System.Collections.Generic;

using Scene;
using Math;
using Gfx;
using Util;
using Range = Math.Range;

namespace Game
{ 
	/// <summary>
	/// The drain beam shows the suction of a couple's energies to each other.
	/// </summary>
	public class DrainBeam : SceneObject, Limbo.IFinishableObject, Limbo.IFadableObject, IUpdatedConditional
	{
		// Instance vars:
		private float emissionRate_;
		private float minRate_;
		private float maxRate_;
		private float rateDiff_;
		private float scaleTime_;

		private Color beamColor_;
		private float alpha_;
		
		private Vector2 startPos_;
		private Vector2 endPos_;
		private Vector2 prevDrawPos_;
		private Vector2 particleDist_;

		// Timing data: (used to adjust emission rate)
		private bool finished_;
		private float currTime_;
		private float lastEmit_;

		// Special fields for 2D gameObjects
		private GameObject gameObj_;
		private Mesh mesh_;
		
		// Linked list:
		private DrainBeamParticle particles_ = new DrainBeamParticle();
		
		// Render data:
		private List<Vector2> vertPositions_ = new List<Vector2>();
		private List<Color32> vertColors_ = new List<Color32>();
		
		// CONSTS: =================================================================
		private static float BEAM_PARTICLE_LIFETIME = 1 / 3.0f; // in seconds
		private static CustomEase BEAM_PARTICLE_OFFSET_TWEEN = CreateOffsetTween(); 
		private static float BEAM_PARTICLE_OFFSET_DIST = 15.0f;
		private static float BEAM_MID_LEVEL = 0.5f;
		private static float BEAM_HIGH_LEVEL = 1.0f;

		private static Range BEAM_PARTICLE_LENGTH = new Range( 1, 4 );
		private static float BEAM_PARTICLE_HEIGHT = 1.0f;

		// =========================================================================

		
		// Constructor
		public DrainBeam(
			Color beamColor,
			float minRate,
			float maxRate,
			float scaleTime,
			SceneType sceneType,
			Vector2 startPos,
			Vector2 endPos) :
			this(
				beamColor,
				minRate,
				maxRate,
				scaleTime,
				sceneType,
				startPos,
				endPos,
				null,
				0) { }
		
		public DrainBeam(
			Color beamColor,
			float minRate,
			float maxRate,
			float scaleTime,
			SceneType sceneType,
			Vector2 startPos,
			Vector2 endPos,
			ZGroup zGroup) :
			this(
				beamColor,
				minRate,
				maxRate,
				scaleTime,
				sceneType,
				startPos,
				endPos,
				zGroup,
				0) { }
		
		public DrainBeam(
			Color beamColor,
			float minRate,
			float maxRate,
			float scaleTime,
			SceneType sceneType,
			Vector2 startPos,
			Vector2 endPos,
			ZGroup zGroup,
			int z) :
			base(
				sceneType,
				zGroup,
				z)
		{
			emissionRate_ = minRate;
			minRate_ = minRate;
			maxRate_ = maxRate;
			rateDiff_ = maxRate - minRate;
			scaleTime_ = scaleTime;
			
			beamColor_ = beamColor;
			startPos_ = startPos;
			endPos_ = endPos;
			
			finished_ = false;
			currTime_ = 0.0f;
			lastEmit_ = 0.0f;
			
			alpha_ = 1.0f;

			// Create the mesh object for rendering.
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				gameObj_ = new GameObject("DrainBeamGameObject", typeof(MeshRenderer), typeof(MeshFilter));
				
				Renderer gameObjRenderer = gameObj_.GetComponent<Renderer>();
				MeshFilter gameObjMeshFilter = gameObj_.GetComponent<MeshFilter>();
				mesh_ = gameObjMeshFilter.mesh;
				
				gameObjRenderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
				gameObjRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				gameObjRenderer.receiveShadows = false;
				
				setGameObjRef( gameObj_ );
			}
		}

		// Copy constructor.
		private DrainBeam(DrainBeam o): base(o)
		{
			emissionRate_ = o.emissionRate_;
			minRate_ = o.minRate_;
			maxRate_ = o.maxRate_;
			rateDiff_ = o.rateDiff_;
			scaleTime_ = o.scaleTime_;
			
			beamColor_ = o.beamColor_;
			alpha_ = o.alpha_;
			
			startPos_ = o.startPos_;
			endPos_ = o.endPos_;
			prevDrawPos_ = o.prevDrawPos_;
			particleDist_ = o.particleDist_;
			
			finished_ = o.finished_;
			currTime_ = o.currTime_;
			lastEmit_ = o.lastEmit_;

			gameObj_ = UnityEngine.Object.Instantiate<GameObject>( o.gameObj_ );
			mesh_ = gameObj_.GetComponent<MeshFilter>().mesh;
			setGameObjRef(gameObj_);
		}
		
		// Create the offset tween that is used to calculate the offset for each
		// particle. (This forms the characteristic squiggly of the drain beam)
		private static CustomEase CreateOffsetTween()
		{
			Vector2 controlPoint = new Vector2( 0.35f, 1.0f );
			CustomEase tween = new CustomEase( Vector2Util.ZERO, controlPoint, Vector2Util.UNIT_X );
			return tween;
		}
		
		// Limbo IFinishable Implementation:
		public bool isFinished()
		{
			return finished_ && particles_.next_ == null;
		}
		
		public void finish()
		{
			finished_ = true;
		}

		// Update
		public override void update (float elapsedTime)
		{
			base.update( elapsedTime );

			currTime_ += elapsedTime;
			
			// Spawn new particles:
			if (!finished_)
			{
				// Ratio of elapsed time to scaleTime_, capped at 1. A scaleTime_ of zero gives
				// infinity or NaN, and NaN fails both level checks and falls through to maxRate_.
				float scaleRatio = Mathf.Min( 1.0f, currTime_ / scaleTime_ );

				// The rate climbs in three steps, not smoothly: minRate_ for the first half of
				// scaleTime_, then the midpoint of min and max, then maxRate_. With min 10 and max
				// 30 that is 10, then 20, then 30 per second.
				if (scaleRatio < BEAM_MID_LEVEL)
				{
					emissionRate_ = minRate_;
				}
				else if (scaleRatio < BEAM_HIGH_LEVEL)
				{
					emissionRate_ = minRate_ + BEAM_MID_LEVEL * rateDiff_;
				}
				else
				{
					emissionRate_ = maxRate_;
				}
				
				// A zero emission rate makes emitDelay infinite, so nothing is emitted. A negative
				// rate would make this loop run forever.
				float emitDelay = 1.0f / emissionRate_;
				// Catches up on every emission that was due since the last frame, so a long frame
				// spawns several particles at once.
				while( lastEmit_ + emitDelay <= currTime_ )
				{
					// Move the last emit forward by the required amount. (This way we ensure
					// an even distribution in each frame.)
					lastEmit_ += emitDelay;

					// The new particle goes to the head of the list, right after the sentinel node
					// particles_. This keeps insertion O(1), and the newest particles are drawn
					// first.
					DrainBeamParticle particle = new DrainBeamParticle( startPos_, 0, lastEmit_ );
					particle.next_ = particles_.next_;
					particles_.next_ = particle;
					
					particleDist_ = endPos_ - particle.pos_;
					// The travel speed depends on the real length to the end point.
					float distToEnd = particleDist_.magnitude;
					particleDist_.Normalize();
					
					// Create randomized offset for the particle.
					float maxOffset = RandomMgr.Instance.randFloatBetween(-BEAM_PARTICLE_OFFSET_DIST, BEAM_PARTICLE_OFFSET_DIST);
					// The sideways swing runs perpendicular to the direction of travel, up to
					// BEAM_PARTICLE_OFFSET_DIST (15 units) to either side. Its sign is random for
					// each particle.
					particle.maxOffset_ = particleDist_.PerpCopy() * maxOffset;
					
					// Move the particle the distance it would have traveled in the rest of 
					// this frame.
					float timeRemaining = currTime_ - lastEmit_;
					// Speed equals the whole distance divided by the lifetime. A particle emitted
					// 0.1 s before currTime_ on a 30-unit path moves 30 * 0.1 / (1/3) = 9 units.
					float distToMove = distToEnd * timeRemaining / BEAM_PARTICLE_LIFETIME;
					particle.pos_ += particleDist_ * distToMove;

					// Calculate the drawing position using the tween value.
					float tweenVal = (currTime_ - particle.startTime_) / BEAM_PARTICLE_LIFETIME;
					float tweenOffset = BEAM_PARTICLE_OFFSET_TWEEN.getValue( tweenVal );
					particle.drawPos_ = particle.pos_ + particle.maxOffset_ * tweenOffset;

					// A new particle has no previous draw position, so its facing comes from the
					// vector from startPos_ to where it is drawn.
					prevDrawPos_ = particle.drawPos_ - startPos_;
					particle.orientation_ = Vector2Util.GetOrientationRad( prevDrawPos_ );
				}
			}
			
			// Update particles:
			DrainBeamParticle prev = particles_;
			DrainBeamParticle curr = particles_.next_;
			while (curr != null)
			{
				// The particle's age as a fraction of its lifetime, from 0 at emission to 1 at
				// expiry. It drives both expiry and the wavy offset.
				float tweenVal = (currTime_ - curr.startTime_) / BEAM_PARTICLE_LIFETIME;
				// End of life:
				if (tweenVal >= 1.0f)
				{
					// Unlinks the expired particle. prev stays in place because curr already
					// points to the next node, so no particle is skipped.
					prev.next_ = curr.next_;
					curr = prev.next_;
				}
				// Update particle:
				else
				{					
					particleDist_ = endPos_ - curr.pos_;
					float distToEnd = particleDist_.magnitude;
					particleDist_.Normalize();
					
					// Move the particle the distance it would have traveled in the rest of 
					// this frame.
					float distToMove = distToEnd * elapsedTime / (BEAM_PARTICLE_LIFETIME - currTime_ + curr.startTime_ + elapsedTime);
					curr.pos_ += particleDist_ * distToMove;
					
					// Calculate the drawing position using the tween value.
					float tweenOffset = BEAM_PARTICLE_OFFSET_TWEEN.getValue( tweenVal );
					prevDrawPos_ = curr.drawPos_;
					curr.drawPos_ = curr.pos_ + curr.maxOffset_ * tweenOffset;
					
					// Calculate the orientation of the particle using the current draw position.
					prevDrawPos_ = curr.drawPos_ - prevDrawPos_;
					curr.orientation_ = Vector2Util.GetOrientationRad( prevDrawPos_ );

					prev = curr;
					curr = curr.next_;
				}
			}
		}

		// Done Updating
		public bool doneUpdating()
		{
			// Same condition as isFinished: nothing is emitted and the last particle has expired.
			return finished_ && particles_.next_ == null;
		}

		// Fadeable Implementation:
		public void setAlpha( float alpha )
		{
			alpha_ = Mathf.Clamp01( alpha );
			
			// Setting renderer.material creates a per-object copy of the shared white material, so
			// the fade does not touch other beams.
			Renderer renderer = gameObj_.GetComponent<Renderer>();

			Color color = renderer.material.color;
			color.a = alpha_;
			renderer.material.color = color;
		}

		public float getAlpha()
		{
			return alpha_;
		}

		// Setters && Getters:
		public Vector2 getStartPos()
		{
			return startPos_;
		}

		public void setStartPos( Vector2 pos )
		{
			startPos_ = pos;
		}
		
		public Vector2 getEndPos()
		{
			return endPos_;
		}
		
		public void setEndPos( Vector2 pos )
		{
			endPos_ = pos;
		}

		public override void render (int offsetX, int offsetY)
		{
			updateVerts();

			int vertCount = vertPositions_.Count;
			Vector2[] drawPos = vertPositions_.ToArray();
			Vector3[] vertPos = PolygonUtil.To3D( drawPos );
			Color32[] vertColors = vertColors_.ToArray();

			// Build tri indices. (This will probably not be super speedy)
			int[] triIndices = new int[ (vertCount / 4) * 6 ];
			int index = -1;
			for (int ii = 0; ii < vertCount; ii += 4)
			{
				// Tri #1
				triIndices[ ++index ] = ii + 0;
				triIndices[ ++index ] = ii + 1;
				triIndices[ ++index ] = ii + 2;

				// Tri #2
				triIndices[ ++index ] = ii + 0;
				triIndices[ ++index ] = ii + 2;
				triIndices[ ++index ] = ii + 3;
			}

			// Update the mesh data:
			mesh_.Clear();
			mesh_.vertices = vertPos;
			mesh_.triangles = triIndices;
			// The UVs reuse the 2D positions, because the white material ignores texture
			// coordinates.
			mesh_.uv = drawPos;
			mesh_.colors32 = vertColors;
		}
		
		private void updateVerts()
		{
			// Clear all old verts
			vertPositions_.Clear();
			vertColors_.Clear();
			
			float scaleRatio = Mathf.Min( 1.0f, currTime_ / scaleTime_ );
			// The quad length grows over scaleTime_ from 1 to 4 along BEAM_PARTICLE_LENGTH,
			// matching the rising emission rate.
			float length = DrainBeam.BEAM_PARTICLE_LENGTH.getValue( scaleRatio );
			Vector2 lowRight = new Vector2( length, -DrainBeam.BEAM_PARTICLE_HEIGHT ) * 0.5f;
			Vector2 upRight = new Vector2( length, DrainBeam.BEAM_PARTICLE_HEIGHT ) * 0.5f;;
			
			for (DrainBeamParticle currParticle = particles_.next_; currParticle != null; currParticle = currParticle.next_)
			{
				Vector2 rotLowRight = lowRight.RotateRadCopy( currParticle.orientation_ );
				Vector2 rotUpRight = upRight.RotateRadCopy( currParticle.orientation_ );
				
				vertPositions_.Add( currParticle.drawPos_ + rotLowRight );
				vertPositions_.Add( currParticle.drawPos_ + rotUpRight );
				// Negating the corner vectors gives the opposite corners, so the four vertices
				// wind around drawPos_ in order, as the two triangles in render expect.
				vertPositions_.Add( currParticle.drawPos_ - rotLowRight );
				vertPositions_.Add( currParticle.drawPos_ - rotUpRight );
				
				vertColors_.Add( beamColor_ );
				vertColors_.Add( beamColor_ );
				vertColors_.Add( beamColor_ );
				vertColors_.Add( beamColor_ );
			}
		}


		// Create a clone of this object.
		public override object Clone ()
		{
			return new DrainBeam( this );
		}

		public override void free ()
		{
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				MeshFilter[] meshFilters = gameObj_.GetComponentsInChildren<MeshFilter>(true);
				foreach (var meshFilter in meshFilters)
				{
					if (meshFilter != null && meshFilter.sharedMesh != null)
					{
						// mesh_ came from MeshFilter.mesh, which creates a mesh instance owned by
						// this object. It has to be destroyed explicitly, or it leaks.
						UnityEngine.Object.Destroy( meshFilter.sharedMesh );
					}
				}

				UnityEngine.Object.Destroy( gameObj_ );
			}

			base.free ();
		}
	}

	/// <summary>
	/// A drain beam particle is used to render the beam between the two given points.
	/// </summary>
	public class DrainBeamParticle
	{
		// Instance vars:
		internal DrainBeamParticle next_;
		internal float startTime_;
		internal Vector2 pos_;
		internal Vector2 maxOffset_ = new Vector2();
		internal Vector2 drawPos_ = new Vector2();
		internal float orientation_;

		internal DrainBeamParticle( Vector2 pos, float orientation, float startTime )
		{
			pos_ = pos;
			orientation_ = orientation;
			startTime_ = startTime;
		}

		public DrainBeamParticle()
		{
		}
	}
}
