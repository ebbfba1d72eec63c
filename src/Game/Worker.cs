/*
 * Drives a worker unit that circles its base at a random radius, travels to the next angle the
 * base picks, pauses there for MineTime seconds, then calls the base's mine() and sets off toward
 * a new target. The constructor places it at a random angle, registers its scene object, and
 * starts a teleport animation at the worker's x near the t_ edge of the combat area. The owner
 * calls update each frame; it handles acceleration and braking, swaps between the idle, clockwise,
 * counter-clockwise and mining graphics, and does nothing once dead. die hands the scene object to
 * the limbo manager and clears it, so a later free releases nothing twice.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Game
{
	public class Worker : Util.IFreeable, Loading.LoadableDataObject
	{
		static float MinSpeed = 5;
		static float MaxSpeed = 30;
		static float Acceleration = 40;
		static float MineTime = 2;
		/// <summary>
		/// Braking distance from top speed, v²/(2a): 30 * 30 / 40 * 0.5 = 11.25 world units. Closer
		/// than this, update slows the worker.
		/// </summary>
		static float EaseDist = MaxSpeed * MaxSpeed / Acceleration * 0.5f;

		/// <summary>
		/// Orbit radius range; each worker picks a random radius from 25 to 35 once, in its
		/// constructor.
		/// </summary>
		static Math.Range DistFromBase = new Math.Range(25, 35);
		private static Gfx.Graphic WorkerCW;
		private static Gfx.Graphic WorkerCCW;
		private static Gfx.Graphic WorkerMining;
		private static Gfx.Graphic WorkerIdle;
		private static Gfx.Graphic WorkerDeath;
		internal static Sound.SoundObj WorkerWarpInSnd;

		/// <summary>
		/// Static, and reassigned each time a worker is constructed.
		/// </summary>
		static Math.AABBox ViewportDims;

		Vector2 basePos_;
		float r_;
		float currAngle_;
		float tgtAngle_;
		Vector2 pos_;
		Base baseRef_;
		float spd_;
		Gfx.GraphicSceneObject sceneObj_;
		float lastMine_;
		bool mining_;
		bool idle_;
		bool alive_;
		float currTime_;

		public Worker(Base baseRef)
		{
			basePos_ = baseRef.getPosition();
			baseRef_ = baseRef;
			float randRatio = Math.RandomMgr.Instance.randFloat();
			r_ = DistFromBase.getValue(randRatio);
			currAngle_ = Math.RandomMgr.Instance.randFloatUpto(360);
			pos_ = basePos_ + Math.Vector2Util.Create(currAngle_, r_);
			// The base returns a signed angle offset. A target below currAngle_ means
			// counter-clockwise travel, which update uses to pick the graphic.
			tgtAngle_ = currAngle_ + baseRef_.getMiningAngleDiff(currAngle_);
			spd_ = 0;
			sceneObj_ = new Gfx.GraphicSceneObject(WorkerIdle, Scene.SceneType.COMBAT, 
				pos_, Scene.ZGroup.UNITS, pos_.y);
			sceneObj_.setOrientation(currAngle_);

			Scene.SceneMgr.Instance.addSceneObject(sceneObj_);

			ViewportDims = Scene.ViewportType.COMBAT_AREA.getDims();

			// The teleport starts at the worker's x, 15 units in from the combat area's t_ edge,
			// and aims at a static target at the worker's position.
			Vector2 topEdge = new Vector2(pos_.x, ViewportDims.t_ - 15);
			
			StaticTarget tgt = new StaticTarget(pos_);
			Limbo.LimboMgr limboMgrRef = GameMgr.Instance.getLimboMgr();
			TeleportAnimation teleportAnim = new TeleportAnimation(topEdge,
				tgt, Scene.SceneType.COMBAT, Scene.ZGroup.TOWERS, 
				Util.ColorUtil.YELLOW, false, limboMgrRef);
			limboMgrRef.sendUpdatedObj(teleportAnim);
			tgt.free();

			// Starting at MineTime means the first pause at a target lasts the full 2 seconds.
			lastMine_ = MineTime;
			mining_ = false;
			alive_ = true;
			idle_ = true;
			currTime_ = 0;
		}

        public static Gfx.Graphic GetMiningGfx()
        {
            Gfx.Graphic miningGfx = WorkerMining.Clone() as Gfx.Graphic;
            return miningGfx;
        }

		public static Gfx.Graphic GetWorkerCCWGraphic()
		{
			Gfx.Graphic workerGfx = WorkerCCW.Clone() as Gfx.Graphic;
			return workerGfx;
		}

		public static Gfx.Graphic GetWorkerCWGraphic()
		{
			Gfx.Graphic workerGfx = WorkerCW.Clone() as Gfx.Graphic;
			return workerGfx;
		}

		public static Gfx.Graphic GetWorkerIdleGraphic()
		{
			Gfx.Graphic workerGfx = WorkerIdle.Clone() as Gfx.Graphic;
			return workerGfx;
		}





		/* loadable interface
		 */
		static List<Loading.Loadable> GetLoadables()
		{
			List<Loading.Loadable> loadables = new List<Loading.Loadable>();
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("WorkerCwMove",
				Loading.LoadableUtil.SetVarByNameCallback<Worker, Gfx.Graphic>("WorkerCW")));
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("WorkerCcwMove",
				Loading.LoadableUtil.SetVarByNameCallback<Worker, Gfx.Graphic>("WorkerCCW")));
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("WorkerMining",
				Loading.LoadableUtil.SetVarByNameCallback<Worker, Gfx.Graphic>("WorkerMining")));
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("WorkerIdle",
				Loading.LoadableUtil.SetVarByNameCallback<Worker, Gfx.Graphic>("WorkerIdle")));
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("WorkerDeath",
				Loading.LoadableUtil.SetVarByNameCallback<Worker, Gfx.Graphic>("WorkerDeath")));
			loadables.Add(Sound.LoadableSoundObj.CreateInstance("WorkerWarpInSnd", null,
				Loading.LoadableUtil.SetVarByNameCallback<Worker, Sound.SoundObj>("WorkerWarpInSnd")));
			return loadables;
		}

		static Loading.LoadBehavior GetLoadBehavior()
		{
			return Loading.LoadBehavior.LOAD_IN_BACKGROUND;
		}

		/* util interface
		 */
		internal void update(float elapsedTime)
		{
			currTime_ -= elapsedTime;

			if(alive_ == false || currTime_ > 0)
			{
				return;
			}

			// On the first active frame, the idle graphic is swapped for the movement graphic
			// matching the travel direction.
			if(idle_ == true)
			{
				idle_ = false;
				if(tgtAngle_ < currAngle_)
				{
					sceneObj_.setGraphic(WorkerCCW);
				}
				else
				{
					sceneObj_.setGraphic(WorkerCW);
				}
			}

			// Remaining distance is the arc for degreeDiff of the circumference. Example: r = 30
			// and 45° left give 2π * 30 * 45 / 360 ≈ 23.6.
			float totalDist = 2f * Mathf.PI * r_;

			float degreeDiff = tgtAngle_ - currAngle_;
			float worldDist = totalDist * degreeDiff / 360f;
			if(worldDist < 0) worldDist = -worldDist;

			// Inside the braking distance, speed drops by 40 per second but never below 5.
			// Otherwise it rises to at most 30, and the animation rate follows speed; at 15 the
			// time ratio is 0.5.
			if(worldDist < EaseDist)
			{
				spd_ -= Acceleration * elapsedTime;
				if(spd_ < MinSpeed)
				{
					spd_ = MinSpeed;
				}

				// While braking, the movement animation is asked to finish, and the mining graphic
				// only replaces it once isFinished reports true.
				if(mining_ == false)
				{
					sceneObj_.finish();
					if(sceneObj_.isFinished())
					{
						mining_ = true;
						sceneObj_.setGraphic(WorkerMining);
					}
				}
			}
			else
			{
				spd_ += Acceleration * elapsedTime;
				if(spd_ > MaxSpeed)
				{
					spd_ = MaxSpeed;
				}

				sceneObj_.setTimeRatio(spd_ / MaxSpeed);
			}

			// The step is clamped to the remaining distance so the worker never overshoots, then
			// converted from world units back to degrees.
			float worldAmtToMove = elapsedTime * spd_;
			if(worldAmtToMove > worldDist)
			{
				worldAmtToMove = worldDist;
			}

			float worldAngleToMove = worldAmtToMove * 360 / totalDist;
			// If this step reaches the target, the angle snaps exactly onto tgtAngle_ and mining
			// starts. On the next update degreeDiff is 0, so worldDist is 0 and the pause
			// countdown runs.
			if(degreeDiff < 0)
			{
				worldAngleToMove = -worldAngleToMove;
				if(mining_ == false && degreeDiff >= worldAngleToMove)
				{
					mining_ = true;
					worldAngleToMove = degreeDiff;
					sceneObj_.setGraphic(WorkerMining);
				}
			}
			else if(mining_ == false && degreeDiff <= worldAngleToMove)
			{
				mining_ = true;
				worldAngleToMove = degreeDiff;
				sceneObj_.setGraphic(WorkerMining);
			}

			currAngle_ += worldAngleToMove;
			// Dividing the unit vector by |x| + |y| puts the point on a diamond of radius r rather
			// than a circle. At 45°, (0.707, 0.707) / 1.414 gives (0.5, 0.5) * r.
			pos_ = Math.Vector2Util.Create(currAngle_, 1);
			float sumOfAbs = Mathf.Abs(pos_.x) + Mathf.Abs(pos_.y);
			pos_ = pos_ / sumOfAbs * r_;
			// The orientation is snapped to the middle of its 90° quadrant. An orientation of 100
			// gives floor(1.11) = 1, and (1 + 0.5) * 90 = 135.
			float arrowAngle = ((Mathf.Floor(Math.Vector2Util.GetOrientation(pos_) / 90)) + 0.5f) * 90;
			pos_ += basePos_;
			sceneObj_.moveTo(pos_);
			sceneObj_.setOrientation(arrowAngle);

			if(worldDist == 0)
			{
				// When the countdown drops below 0, MineTime is added rather than assigned, so any
				// overshoot carries over; −0.01 becomes 1.99.
				lastMine_ -= elapsedTime;
				if(lastMine_ < 0)
				{
					mining_ = false;
					lastMine_ += MineTime;
					// currAngle_ is normalised with PositiveAngle before the base adds the next
					// offset, and baseRef_.mine() runs once per completed pause.
					currAngle_ = Math.MathUtil.PositiveAngle(currAngle_);
					tgtAngle_ = currAngle_ + baseRef_.getMiningAngleDiff(currAngle_);
					baseRef_.mine();
					if(tgtAngle_ < currAngle_)
					{
						sceneObj_.setGraphic(WorkerCCW);
					}
					else
					{
						sceneObj_.setGraphic(WorkerCW);
					}
				}
			}
		}

		public void die()
		{
			// Clearing alive_ makes every later update return immediately.
			alive_ = false;
			sceneObj_.stop();

			Limbo.LimboMgr limboMgrRef = GameMgr.Instance.getLimboMgr();
			// The scene object is handed to the limbo manager to fade over 0.5 seconds and then
			// cleared here, so free() does not touch it again.
			limboMgrRef.sendFadableObj(sceneObj_, 0.5f);
			sceneObj_ = null;
			Gfx.GraphicSceneObject deathObj = new Gfx.GraphicSceneObject(WorkerDeath, 
				Scene.SceneType.COMBAT, pos_, Scene.ZGroup.UNITS, pos_.y);
			Scene.SceneMgr.Instance.addSceneObject(deathObj);
			limboMgrRef.sendFinishableObj(deathObj);

			Sound.SoundMgr.Instance.playSound(Creature.GetMinionDeathSnd());
		}

		/* Util.IFreeable interface
		 */
		public void free()
		{
			// sceneObj_ is null after die(), so this check stops a second free of an object the
			// limbo manager now holds.
			if(sceneObj_ != null)
			{
				sceneObj_.free();
			}
		}
	}
}
