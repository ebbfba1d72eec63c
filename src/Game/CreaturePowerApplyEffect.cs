using System;
using System.Collections.Generic;
using UnityEngine;


using Collision;
using GameUtil;
using Gfx;
using Limbo;
using Math;
using Ragdoll;

using Scene;
using Sound;
using Util;

namespace Game {
	//power that periodically applies an effect to other creatures, either around its owner or globally
	public class CreaturePowerApplyEffect : CreaturePower {
		private static readonly float FADE_OUT_TIME = 1.0f;
		
		/// <summary>
		/// The maximum number of creatures that can make use of this power.
		/// </summary>
		private int maxCount_;
		
		/// <summary>
		/// A function callback to use when applying this power to a creature.
		/// </summary>
		private System.Action<Creature> applyFct_;
		
		/// <summary>
		/// The amount of time that needs to pass to execute the next application.
		/// </summary>
		private float delay_;
		
		/// <summary>
		/// How much time has elapsed since the last application.
		/// </summary>
		private float currTime_;
		
		/// <summary>
		/// area_ - The AOE of the power.
		/// 		If null then the power has global effects.
		/// areaObj_ - The graphical representation of the power area.
		/// </summary>
		private CollisionShape area_;
		private GraphicSceneObject areaObj_;
		
		public CreaturePowerApplyEffect(Creature owner, float delay, System.Action<Creature> applyFct)
				: this(owner, delay, applyFct, null, int.MaxValue) {
		}
		
		public CreaturePowerApplyEffect(Creature owner, float delay,
				System.Action<Creature> applyFct, int maxCount)
				: this(owner, delay, applyFct, null, maxCount) {
		}
		
		public CreaturePowerApplyEffect(Creature owner, float delay,
				System.Action<Creature> applyFct, CollisionShape area)
				: this(owner, delay, applyFct, area, int.MaxValue) {
		}
		
		/// <summary>
		/// Pre-allocated scratche to avoid constant allocation of new lists.
		/// Not particularly elegant but no reason to write a recycler just for this.
		/// </summary>
		private List<Creature> creatures_ = new List<Creature>();
		
		public CreaturePowerApplyEffect(Creature owner, float delay,
				System.Action<Creature> applyFct, CollisionShape area, int maxCount)
				: base(owner) {
			Color c = owner.type_.getDescColor();
			
			if(area != null) {
				area_ = area.Clone() as CollisionShape;
				// Color, float, ZGroup, int, Color
				areaObj_ = area_.toSceneObject(SceneType.COMBAT, c, 2,
					ZGroup.PARTICLES, 0, ColorUtil.CreateColor(c, 0.25f));
				areaObj_.setAlpha(0);
				SceneMgr.Instance.addSceneObject(areaObj_);
			}
			maxCount_ = maxCount;
			applyFct_ = applyFct;
			delay_ = delay;
			// The first use comes after a random 1/6 to 1/2 of the delay (start between 1/3 and
			// 5/6 of delay), so creatures spawned together do not fire in step.
			currTime_ = delay_/3.0f + RandomMgr.Instance.randFloatUpto(delay_/2.0f); //random offset between 1/3 - 5/6
		}
		
		public override void update(float elapsedTime) {
			currTime_ += elapsedTime;
			// A loop so a long frame can fire several times; each success takes one delay off the
			// timer.
			while(currTime_ >= delay_) {
				
				SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
				
				if(area_ == null) {
					// Either call replaces the scratch list, so the original preallocated list is
					// only used until the first firing.
					creatures_ = spawningMgr.getAllCreatures();
				} else {
					area_.moveTo(owner_.pos_);
					creatures_ = spawningMgr.getCreaturesInArea(area_);
				}
				
				bool apply = false;
				
				// The count limits how many targets one firing affects; the owner is never a
				// target and does not count.
				int currCount = maxCount_;
				for(int i = 0, iend = creatures_.Count; i < iend && currCount > 0; i++) {
					Creature toApply = creatures_[i];
					
					if(toApply != owner_) {
						applyFct_(toApply);
						
						apply = true;
						currCount--;
					}
				}
				
				creatures_.Clear();
				
				// The timer only resets when something was affected; otherwise the power stays
				// ready.
				if(apply) {
					currTime_ -= delay_;
					owner_.showAction();
					SoundMgr.Instance.playSound(Creature.GetAbilitySnd());
					
					if(area_ != null) {
						// Flashes the area to 0.7; the fade below removes it over 0.7 s.
						areaObj_.setAlpha(0.7f);
					
						// push nearby creatures and players (order of damage and push are fairly irrelevant in this case)
						// pushing before shock would make more sense since player could then survive
						RagdollMgr.Instance.applyForcePush(owner_.pos_,
							Creature.LEADER_SPELL_RANGE*1.5f, Creature.LEADER_SPELL_RANGE*2);
					} else {
						//add fadeable gfx (so I can increment alpha, unlike graphic scene objs)
						LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
						CreaturePowerGlobalAnim anim = new CreaturePowerGlobalAnim(owner_.type_.getDescColor(), FADE_OUT_TIME);
						limboMgr.sendUpdatedObj(anim);
						
						// push nearby creatures and players (order of damage and push are fairly irrelevant in this case)
						// pushing before shock would make more sense since player could then survive
						RagdollMgr.Instance.applyForcePush(owner_.pos_,
							Creature.LEADER_SPELL_RANGE*3, Creature.LEADER_SPELL_RANGE*4);
					}
				} else {
					// With no target, the next try comes after 0.2 of the delay rather than every
					// frame.
					currTime_ = delay_*0.8f;
					// prevents processing of the while loop until the next update
					// is needed because no creatures could be found
					break;
				}
			}
			
			// fade out spell area if we have one
			if(areaObj_ != null) {
				// The area graphic follows the owner every frame, even while invisible.
				areaObj_.moveTo(owner_.pos_);
				float alpha = areaObj_.getAlpha();
				alpha -= elapsedTime / FADE_OUT_TIME;
				areaObj_.setAlpha(alpha);
			}
		}
		
		public override void free() {
			if(area_ != null) {
				float alpha = areaObj_.getAlpha();
				if(alpha > 0) {
					// The time left matches the fade rate of 1 alpha per second, e.g. alpha 0.4
					// gives 0.4 s.
					float time = alpha/FADE_OUT_TIME;
					LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
					limboMgr.sendFadableObj(areaObj_, time);
				} else {
					areaObj_.free();
				}
				areaObj_ = null;
			}
		}
	}
}
