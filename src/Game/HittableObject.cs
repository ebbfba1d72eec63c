using System;
using System.Collections.Generic;
using UnityEngine;
using Math;
using Collision;
using Loading;
using Util;
using Range = Math.Range;

namespace Game
{
    public class HittableObject : CollidableObject<HittableObject>, IStat, ITargetable, ITrackable, IKillable<ITargetable>
    {
        #region Exposed methods

        public HittableObject(Team team, CollisionShape shape, float hp)
            : this(team, shape, hp, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f) {}
        public HittableObject(Team team, CollisionShape shape, float hp, float sp) 
            : this(team, shape, hp, sp, 0.0f, 0.0f, 0.0f, 0.0f) {}
        public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def) 
            : this(team, shape, hp, sp, def, 0.0f, 0.0f, 0.0f) {}
        public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def, float resistance)
            : this(team, shape, hp, sp, def, resistance, 0.0f, 0.0f) {}
        public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def, float resistance, float endurance)
            : this(team, shape, hp, sp, def, resistance, endurance, 0.0f) {}
        public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def, float resistance, float endurance, float hpRegen)
            : base(shape)
        {
            // A new object starts as a one-element ring whose prev_ and next_ both point to
            // itself, so removeFromList and the add methods work on it with no null checks.
            next_ = this;
            prev_ = this;

            // The StatObject is registered with the stat manager here and is removed again in
            // applyTrueDmg when the object dies. Stat lookups such as DEF, RES and HP_REGEN all go
            // through it.
            statObj_ = new StatObject(team, shape);
            GameMgr.Instance.getStatMgr().addStatObject(statObj_);

            currHp_ = hp;
            maxHp_ = hp;
            maxSp_ = sp;
            currSp_ = sp;
            hpRegen_ = hpRegen;

            def_ = def;
            res_ = resistance;

            endurance_ = endurance;
        }

        /// <summary>
        /// Used only by DUMMY. It has a zero-point shape and no StatObject, and it is not
        /// registered with the stat manager, so it serves only as a list head.
        /// </summary>
        private HittableObject() : base(CollisionPoint.ZERO)
        {
            next_ = this;
            prev_ = this;
        }
        /// <summary>
        /// Links the neighbours to each other and then resets this node to a ring of one. A second
        /// call does nothing harmful, because on a ring of one prev_.next_ = next_ just writes this
        /// back to itself.
        /// </summary>
        internal void removeFromList()
        {
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }
        /// <summary>
        /// Splices o in between this node and its old next_. o is not first unlinked from any ring
        /// it is in, so pass a detached node. Calling addBefore on a sentinel appends at the tail
        /// of the ring instead.
        /// </summary>
        internal void addAfter(HittableObject o)
        {
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }
        internal void addBefore(HittableObject o)
        {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }
        /// <summary>
        /// Each access builds a new sentinel, so a caller that needs one list head must keep the
        /// returned instance rather than read DUMMY again.
        /// </summary>
        public static HittableObject DUMMY
        {
            get
            {
                HittableObject dummy = new HittableObject();
                return dummy;
            }
        }
        
        /** Updates all the stat effects and the object's HP. */
        public void update(float elapsedTime)
        {
            // Hp regen.
            float hpRegen = statObj_.getValue(StatType.HP_REGEN, hpRegen_);
            // Regen is a rate per second, so it is scaled by the frame time. For example, 2 HP/s
            // over 0.5 s gives 1 HP.
            hpRegen *= elapsedTime;
            // Regen skips defense and resistance. Positive regen goes straight to HP, capped at
            // max HP, and it heals nothing once HP has reached zero. Negative regen is dealt as
            // true damage.
            if (hpRegen < 0.0f)
            {
                // Negative regen passes through the shield first and can kill the object, exactly
                // like any other true damage.
                applyTrueDmg(-hpRegen);
            }
            else if (currHp_ > 0.0f)
            {
                currHp_ = Mathf.Min(currHp_ + hpRegen, maxHp_);
            }

            // Use a regular for loop, as the iteration order doesn't matter.
            int size = effects_.Count;
            // effects_ holds one sentinel per StatEffectType. Each sentinel heads a circular list,
            // and a list is empty when the sentinel's next_ is the sentinel itself.
            for (int i = 0; i < size; i++)
            {
                StatEffect dummy = effects_[i];
                StatEffect effect = dummy.next_;

                while (effect != dummy)
                {
                    effect.duration_ -= elapsedTime;

                    if (effect.onUpdate_ != null)
                    {
                        int numUpdates = effect.onUpdate_.Count;
                        for (int j = 0; j < numUpdates; ++j)
                        {
                            StatEffectHandler updater = effect.onUpdate_[j];
                            // Every update handler of the effect runs with the same frame time,
                            // after its duration has already been reduced for this frame.
                            updater.trigger(effect, this, elapsedTime);
                        }
                    }

                    // The walk moves to the next node before the expired node is freed. Freeing it
                    // therefore cannot cut the walk short, and the expiry check reads the node
                    // through effect.prev_.
                    effect = effect.next_;

                    if (effect.prev_.duration_ <= 0.0f)
                    {
                        if (effect.prev_.onExpire_ != null)
                        {
                            // onExpire_ runs before free, while the effect is still attached to
                            // this object.
                            effect.prev_.onExpire_.trigger(effect.prev_, this);
                        }
                        effect.prev_.free();
                    }
                }

            }
        }

        public bool isDead()
        {
            return isDead_;
        }
        public void forceDie()
        {
            // The amount exceeds the combined SP and HP by one, so the shield is stripped and HP
            // falls to zero or below. For example, with SP 5 and HP 10 the call deals 16: SP
            // becomes -11, the 11 left over goes to HP, HP becomes -1, and the object dies.
            applyTrueDmg(currHp_ + currSp_ + 1.0f);
        }

        public float getHp()
        {
            return currHp_;
        }
        public float getMaxHp()
        {
            return maxHp_;
        }
        public float getHpRatio()
        {
            return currHp_ / maxHp_;
        }

        public float getSp()
        {
            return currSp_;
        }
        public float getMaxSp()
        {
            return maxSp_;
        }
        public float getSpRatio()
        {
            // When an object has no shield capacity, the ratio is reported as 0 instead of
            // dividing by zero.
            if (maxSp_ == 0.0f)
            {
                return 0.0f;
            }
            return currSp_ / maxSp_;
        }
        public bool isShielded()
        {
            // Any non-zero SP counts as a shield. applyTrueDmg clamps SP at zero once it is used
            // up.
            return currSp_ != 0.0f;
        }

        public float getBaseDef()
        {
            return def_;
        }
        public void setBaseDef(float def)
        {
            def_ = def;
        }
        public float getCurrDef()
        {
            // Returns the base defense after the stat object applies its DEF modifiers, which is
            // the value applyDmg uses.
            float currDef = statObj_.getValue(StatType.DEF, def_);
            return currDef;
        }

        public float getBaseRes()
        {
            return res_;
        }
        public void setBaseRes(float res)
        {
            res_ = res;
        }
        public float getCurrRes()
        {
            // Returns the base resistance after RES modifiers are applied, which is the value
            // applyDmg uses.
            float currRes = statObj_.getValue(StatType.RES, res_);
            return currRes;
        }

        public float getBaseHpRegen()
        {
            return hpRegen_;
        }
        public float getEndurance()
        {
            return endurance_;
        }

        /** Heals the target by the given value as a percentage of its HP. */
        public void heal(float percentage)
        {
            // The percentage is a fraction of max HP. For example, 0.25 with a max of 40 adds 10
            // HP, and the result is capped at max HP. Unlike regen in update, this does not check
            // whether HP is zero.
            currHp_ += percentage * maxHp_;
            if (currHp_ > maxHp_)
            {
                currHp_ = maxHp_;
            }
        }

        /** Gives the target a shield of the given amount by adjusting its SP if need be. */
        public void addShield(float qty)
        {
            // SP is raised to qty only if qty is larger, and max SP is then set to the current SP.
            // For example, SP 3 with qty 5 gives 5/5, while SP 7 with qty 5 stays at 7 and max SP
            // becomes 7.
            if (qty > currSp_)
            {
                currSp_ = qty;
            }
            maxSp_ = currSp_;
        }

        /** Whether the target is immune to negative speed effects. */
        public void setImmune(bool immune)
        {
            immune_ = immune;
            // Decimate those already present.
            if (immune_)
            {
                // Only effect types whose stat is SPD are scanned. Within those, an effect is
                // removed when its additive mod or its multiplier is below the default, which is
                // the same test addStatEffect uses to refuse new effects.
                for (int i = 0; i < StatEffectType.SIZE.val_; ++i)
                {
                    StatEffectType type = StatEffectType.Typecast(i);
                    if (type.statType_ == StatType.SPD)
                    {
                        StatEffect statEffect = effects_[type.val_];
                        StatEffect effect = statEffect.next_;

                        while (effect != statEffect)
                        {
                            // Decimate.
                            if (effect.effect_.mod_ < StatModifier.DEFAULT_MOD
                                || effect.effect_.mul_ < StatModifier.DEFAULT_MUL)
                            {
                                // The walk moves forward before the previous node is freed, so the
                                // walk stays on a live node while the removed one is unlinked.
                                effect = effect.next_;
                                effect.prev_.free();
                            }
                            else
                            {
                                effect = effect.next_;
                            }
                        }
                    }
                }
                
            }
        }
        public bool getImmune()
        {
            return immune_;
        }

        public Team getTeam()
        {
            return this.statObj_.getTeam();
        }

        /** Applies damage to the modifiable target as if it were an enemy. Shield is considered HP. */
        public void applyDmg(float dmg)
        {
            // Both values are the base stats after modifiers. Defense is subtracted first and
            // resistance then scales what remains. For example, 10 damage with DEF 3 and RES 0.25
            // gives (10 - 3) * 0.75 = 5.25.
            float currDef = statObj_.getValue(StatType.DEF, def_);
            float currRes = statObj_.getValue(StatType.RES, res_);

            // Damage resistance applies after defense.
            if (currRes >= 1.0f)
            {
                // A resistance of 1 or more blocks the hit entirely, so the scale factor below
                // never becomes zero or negative.
                return;
            }
            currRes = 1.0f - currRes;

            dmg = (dmg - currDef) * currRes;
            // Hits no stronger than defense come out at zero or below and are ignored, so defense
            // can never heal the object.
            if (dmg > 0.0f)
            {
                applyTrueDmg(dmg);
            }
        }

        /** Applies damage entirely from SP/HP, darn the defense. */
        public void applyTrueDmg(float dmg)
        {
            // Apply damage to shield first.
            if (currSp_ > 0.0f)
            {
                // SP absorbs as much of the hit as it can. For example, SP 5 against 8 damage
                // leaves SP at -3, so 3 damage passes on to HP and SP is clamped to 0.
                currSp_ -= dmg;
                if (currSp_ > 0.0f)
                {
                    dmg = 0.0f;
                }
                else
                {
                    dmg = -currSp_;
                    currSp_ = 0.0f;
                }
            }

            // Apply remaining damage to HP.
            if (currHp_ > 0.0f)
            {
                // Damage only applies while HP is above zero, so a dead object cannot die a second
                // time or fire its death handlers again.
                currHp_ -= dmg;

                // Die.
                if (currHp_ <= 1e-06f)
                {
                    // The 1e-06 threshold treats a tiny floating-point remainder as death, so an
                    // object is never left alive at nearly zero HP.
                    currHp_ = 0.0f;
                    isDead_ = true;

                    // Remove from stat mgr.
                    GameMgr.Instance.getStatMgr().removeStatObject(statObj_);

                    // Trigger all death effects.
                    int size = effects_.Count;
                    for (int i = 0; i < size; i++)
                    {
                        StatEffect dummy = effects_[i];
                        // Go through each enumerable effect.
                        for (StatEffect effect = dummy; effect.next_ != dummy; effect = effect.next_)
                        {
                            if (effect.next_.onDeath_ != null)
                            {
                                // The loop variable trails one node behind and reads effect.next_,
                                // so it starts at the sentinel and visits every real effect
                                // without visiting the sentinel itself.
                                effect.next_.onDeath_.trigger(effect.next_, this);
                            }
                        }
                    }

                    // Create death listeners list.
                    List<Action<ITargetable, bool>> deathListeners = new List<Action<ITargetable, bool>>(deathListeners_);
                    // Clear death listeners first, as this object is effectively dead.
                    deathListeners_ = new List<Action<ITargetable, bool>>();
                    // Then trigger all listeners.
                    size = deathListeners.Count;
                    for (int i = 0; i < size; i++)
                    {
                        Action<ITargetable, bool> del = deathListeners[i];
                        // The listener list is copied and replaced before any listener runs, so
                        // listeners can add or remove listeners without disturbing this loop. The
                        // true argument marks a death that came from damage, as opposed to free,
                        // which passes false.
                        del(this, true);
                    }
                }
            }
        }

        /** Attaches a stat effect to this object. */
        public void addStatEffect(StatEffect effect)
        {
            // Immunity check. We only care about speed-related stuff.
            if (immune_)
            {
                // The immunity filter checks the unscaled effect before any combine rule runs, so
                // a refused effect never displaces an existing one.
                if (effect.type_.statType_ == StatType.SPD)
                {
                    if (effect.effect_.mod_ < StatModifier.DEFAULT_MOD
                        || effect.effect_.mul_ < StatModifier.DEFAULT_MUL)
                    {
                        // Return without adding.
                        return;
                    }
                }
            }

            bool add = false;
            // The ring for this effect type is picked by the type's val_. Combine rules without a
            // branch below leave add false, so the effect is dropped.
            StatEffect effectList = effects_[effect.type_.val_];
            // Combine rule logic.
            if (effect.type_.combineRule_ == StatEffectCombineRule.MAX)
            {
                // Didn't exist.
                if (effectList.next_ == effectList)
                {
                    add = true;
                }
                // Shorter lasting, so remove that one first.
                else if (effectList.next_.duration_ < effect.duration_ * (1.0f - endurance_))
                {
                    add = true;
                    // Remove current effect.
                    effectList.next_.free();
                }
            }
            else if (effect.type_.combineRule_ == StatEffectCombineRule.STACK)
            {
                add = true;
            }
            else if (effect.type_.combineRule_ == StatEffectCombineRule.STACK_3)
            {
                // Check if there are 3 or more others.
                int count = 0;
                // Counts the effects currently in this type's ring by walking from the first real
                // node back round to the sentinel.
                for (StatEffect dummy = effectList.next_; dummy != effectList; dummy = dummy.next_)
                {
                    count += 1;
                }

                if (count < 3)
                {
                    add = true;
                }
                else
                {
                    // Try to remove the shortest one. Assume not break because there could be multiple shortest only 
                    // differing by essentially a floating point epsilon.
                    StatEffect shortestEffect = effectList.next_;
                    // The search starts from the second node, with the first node as the current
                    // shortest. The strict < comparison keeps the earliest of several equal
                    // durations.
                    for (StatEffect dummy = effectList.next_.next_; dummy != effectList; dummy = dummy.next_)
                    {
                        if (dummy.duration_ < shortestEffect.duration_)
                        {
                            shortestEffect = dummy;
                        }
                    }

                    // Current one is longest than the shortest one.
                    if (shortestEffect.duration_ < effect.duration_ * (1.0f - endurance_))
                    {
                        add = true;
                        shortestEffect.free();
                    }
                }
            }

            if (add)
            {
                // Don't modify passed in object.
                effect = effect.Clone() as StatEffect;
                // Endurance shortens the effect's duration here in the same way the combine checks
                // assumed above. For example, endurance 0.3 turns a 10 s effect into 7 s.
                effect.duration_ *= (1.0f - endurance_);

                // addBefore on the sentinel appends the clone at the tail of the ring. setTarget
                // then binds the clone to this object before the update handlers run.
                effectList.addBefore(effect);
                effect.setTarget(this);
                
                // Call update immediately.
                if (effect.onUpdate_ != null)
                {
                    int numUpdates = effect.onUpdate_.Count;
                    for (int j = 0; j < numUpdates; ++j)
                    {
                        StatEffectHandler updater = effect.onUpdate_[j];
                        // The handlers run once straight away with a frame time of 0, so the
                        // effect takes hold in this frame without its duration being reduced.
                        updater.trigger(effect, this, 0.0f);
                    }
                }
            }
        }
        public bool hasStatEffect(StatEffectType type)
        {
            StatEffect statEffect = effects_[type.val_];
            // A type's ring is empty when its sentinel points to itself.
            return statEffect != statEffect.next_;
        }
        public bool hasStatEffects(uint typeEffects)
        {
            for (int i = 0; i < StatEffectType.SIZE.val_; ++i)
            {
                StatEffectType effectType = StatEffectType.Typecast(i);
                // typeEffects is a bit mask of StatEffectType flag_ values. The method returns
                // true as soon as any type in the mask has at least one effect.
                if ((typeEffects & effectType.flag_) != 0)
                {
                    StatEffect statEffect = effects_[effectType.val_];
                    if (statEffect != statEffect.next_)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public float getValue(StatType type)
        {
            // Uses 1.0 as the base value for the stat lookup.
            return getValue(type, 1.0f);
        }
        public float getValue(StatType type, float baseValue)
        {
            float value = statObj_.getValue(type, baseValue);
            return value;
        }
        public StatSnapshot getSnapshot()
        {
            StatSnapshot snapshot = statObj_.getSnapshot();
            return snapshot;
        }

        /** Callback that returns ITargetable and whether the target is dead due to events in-game. */
        public void addDeathListener(Action<ITargetable, bool> callback)
        {
            deathListeners_.Add(callback);
        }
        public void removeDeathListener(Action<ITargetable, bool> callback)
        {
            // Removes only the first matching entry, so a callback added twice stays registered
            // once.
            int index = deathListeners_.IndexOf(callback);
            if (index >= 0)
            {
                deathListeners_.RemoveAt(index);
            }
        }

        public bool equals(ITrackable o)
        {
            // Reference equality: a tracker matches only this exact instance.
            return o == this;
        }
        
        public override void move(Vector2 dist)
        {
            base.move(dist);
            // Keeps the StatObject at the same position as the collision shape whenever either
            // move method is used.
            statObj_.move(dist);
        }
        public override void moveTo(Vector2 pos)
        {
            base.moveTo(pos);
            statObj_.moveTo(pos);
        }
        public override void free()
        {
            // Trigger death of listeners first.
            List<Action<ITargetable, bool>> deathListeners = deathListeners_;
            // Listeners are swapped out before they run and are called with false, which marks a
            // removal that is not an in-game death.
            deathListeners_ = new List<Action<ITargetable, bool>>();
            // Then trigger all listeners.
            int size = deathListeners.Count;
            for (int i = 0; i < size; i++)
            {
                Action<ITargetable, bool> del = deathListeners[i];
                del(this, false);
            }

            // The object is unlinked from its ring before the base is freed. After that, every
            // effect ring is drained: the while loop ends only when each free call unlinks the
            // head node, so freeing must detach the node. The StatObject is freed last.
            removeFromList();
            base.free();
            size = effects_.Count;
            for (int i = 0; i < size; i++)
            {
                StatEffect dummy = effects_[i];
                while (dummy.next_ != dummy)
                {
                    dummy.next_.free();
                }
            }
            statObj_.free();
        }
        #endregion // Exposed methods

        #region Virtual methods
        Vector2 ITrackable.getPosition()
        {
            // The explicit ITrackable implementation forwards to the position from the collision
            // base class.
            return getPosition();
        }
        #endregion Virtual methods

        #region Class members
        internal HittableObject prev_;
        internal HittableObject next_;

        private bool isDead_ = false;
        internal float maxHp_ = 0.0f;
        internal float currHp_ = 0.0f;
        internal float maxSp_ = 0.0f;
        internal float currSp_ = 0.0f;
        internal float hpRegen_ = 0.0f;

        private float def_ = 0.0f;
        private float res_ = 0.0f;

        private bool immune_ = false;
        private float endurance_ = 0.0f;

        // Invariant: ResultingDamage = (BaseDamage - def) * (1 - res) where 0 <= res < 1     
        internal StatObject statObj_;
        private List<Action<ITargetable, bool>> deathListeners_ = new List<Action<ITargetable, bool>>();

        // Current stat effects on this object.
        internal List<StatEffect> effects_ = ListUtil.Create<StatEffect>(StatEffectType.SIZE.val_);
        #endregion // Class members
    }

    public class ContinuousShooter : Shooter
    {
        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay)
            : this(targeter, firingPos, projFactory, shootDelay, null, 0.0f, null) {}
        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, 0.0f, null) {}
        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic, float initialDelay)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, initialDelay, null) {}
        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic, float initialDelay, Sound.SoundObj shootSnd)
            : base(firingPos)
        {
            targeter_ = targeter;
            // The timer starts partway through the delay. For example, a delay of 2 with an
            // initial delay of 0.5 starts the timer at 1.5, so the first shot comes after 0.5 s of
            // time scaled by attack speed.
            timeSinceLastShot_ = shootDelay - initialDelay;
            // The factory is cloned so that this shooter owns its copy and can free it in free.
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
            shootDelay_ = shootDelay;
            selfTarget_ = new HittableTarget(this);
            shootSnd_ = shootSnd;

            if (graphic != null)
            {
                // The z-index is the y position plus 1. move refreshes it whenever the shooter
                // moves.
                gfxObj_ = new Gfx.GraphicSceneObject(graphic, Scene.SceneType.COMBAT,
                    this.pos_, Scene.ZGroup.TOWERS, this.pos_.y + 1.0f);
                Scene.SceneMgr.Instance.addSceneObject(gfxObj_);
            }
            
        }
        #region Class methods
        /** Get the amount of time left to wait before the shooter can fire again. */
        public override float getRemainingDelay()
        {
            float delay = this.shootDelay_ - this.timeSinceLastShot_;
            if (delay < 0.0f)
            {
                delay = 0.0f;
            }
            return delay;
        }
        #endregion // Class methods

        #region Virtual methods
        public override void move(Vector2 dist)
        {
            base.move(dist);
            if (gfxObj_ != null)
            {
                gfxObj_.setZIndex(this.pos_.y + 1.0f);
            }
        }
        public override void update(float elapsedTime, IStat stats)
        {
            if (gfxObj_ != null)
            {
                gfxObj_.moveTo(pos_);
                float alpha = gfxObj_.getAlpha();
                // The fade-in uses unscaled frame time, so attack-speed modifiers do not change
                // how fast the graphic appears.
                gfxObj_.setAlpha(alpha + elapsedTime / Tower.FADE_IN_TIME);
            }

            // ATK_SPD is looked up with the frame time as its base value. The timer then advances
            // by that scaled amount.
            elapsedTime = stats.getValue(StatType.ATK_SPD, elapsedTime);
            timeSinceLastShot_ += elapsedTime;

            // The comparison is strict, so a shot fires only once the timer exceeds the delay, and
            // only while the targeter has a valid target. The timer is left at zero after each
            // shot.
            if (shootDelay_ < timeSinceLastShot_ && targeter_.hasValidTarget())
            {
                timeSinceLastShot_ -= shootDelay_;
                CombatProjectile proj = projFactory_.createProjectile(selfTarget_, stats, targeter_ , false);
                // Each projectile is tracked until it dies. When a sound is set, sounds_ gets an
                // entry at the same index, so the two lists stay parallel.
                proj.addDeathListener(onProjDeath);
                projectiles_.Add(proj);
                timeSinceLastShot_ = 0.0f;

                // Hang on to sound.
                if (shootSnd_ != null)
                {
                    Sound.SoundId soundId = Sound.SoundMgr.Instance.playInterruptableSound(shootSnd_);
                    sounds_.Add(soundId);
                }
            }
        }
        private void onProjDeath(CombatProjectile proj, bool triggered)
        {
            int index = projectiles_.IndexOf(proj);
            if (index >= 0)
            {
                // Both lists use swap-with-last removal at the same index, so a projectile and its
                // sound stay matched after removal. The bound check on sounds_ covers shooters
                // that have no sound.
                NavPathUtil.RemoveAtWithLastSwap(projectiles_, index);

                // Remove sound.
                if (index < sounds_.Count)
                {
                    Sound.SoundId soundId = sounds_[index];
                    Sound.SoundMgr.Instance.stopInterruptableSound(soundId);
                    NavPathUtil.RemoveAtWithLastSwap(sounds_, index);
                }
            }
        }
        public override void free()
        {
            base.free();

            // Free projectiles.
            int size = projectiles_.Count;
            for (int i = 0; i < size; ++i)
            {
                CombatProjectile proj = projectiles_[i];
                // The death listener is removed before forceDeath, so onProjDeath does not change
                // projectiles_ while this loop runs over it.
                proj.removeDeathListener(onProjDeath);
                proj.forceDeath();
            }

            // Free sounds.
            size = sounds_.Count;
            for (int i = 0; i < size; ++i)
            {
                Sound.SoundId soundId = sounds_[i];
                Sound.SoundMgr.Instance.stopInterruptableSound(soundId);
            }
            
            if (gfxObj_ != null)
            {
                gfxObj_.free();
                gfxObj_ = null;
            }

            projFactory_.free();
            selfTarget_.free();
        }
        #endregion // Virtual methods

        #region Class members
        private Targeter targeter_;
        private CombatProjectileFactory projFactory_;
        private float shootDelay_;
        private float timeSinceLastShot_;
        private Gfx.GraphicSceneObject gfxObj_;
        private HittableTarget selfTarget_;
        private Sound.SoundObj shootSnd_;
        private List<Sound.SoundId> sounds_ = new List<Sound.SoundId>();
        private List<CombatProjectile> projectiles_ = new List<CombatProjectile>();
        #endregion // Class members
    }
    public class ContinuousTargetShooter : Shooter
    {
        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay)
            : this(targeter, firingPos, projFactory, shootDelay, null, 0.0f, null) { }
        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, 0.0f, null) { }
        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic, float initialDelay)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, initialDelay, null) { }
        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic, float initialDelay, Sound.SoundObj shootSnd)
            : base(firingPos) 
        {
            targeter_ = targeter;
            timeSinceLastShot_ = shootDelay - initialDelay;
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
            shootDelay_ = shootDelay;
            selfTarget_ = new HittableTarget(this);
            shootSnd_ = shootSnd;

            if (graphic != null)
            {
                gfxObj_ = new Gfx.GraphicSceneObject(graphic, Scene.SceneType.COMBAT,
                    this.pos_, Scene.ZGroup.TOWERS, this.pos_.y + 1.0f);
                Scene.SceneMgr.Instance.addSceneObject(gfxObj_);
            }
        }
        #region Class methods
        /** Get the amount of time left to wait before the shooter can fire again. */
        public override float getRemainingDelay()
        {
            float delay = this.shootDelay_ - this.timeSinceLastShot_;
            if (delay < 0.0f)
            {
                delay = 0.0f;
            }
            return delay;
        }
        #endregion // Class methods
        #region Virtual methods
        public override void move(Vector2 dist)
        {
            base.move(dist);
            if (gfxObj_ != null)
            {
                gfxObj_.setZIndex(this.pos_.y + 1.0f);
            }
        }
        public override void update(float elapsedTime, IStat stats)
        {
            if (gfxObj_ != null)
            {
                gfxObj_.moveTo(pos_);
                float alpha = gfxObj_.getAlpha();
                gfxObj_.setAlpha(alpha + elapsedTime / Tower.FADE_IN_TIME);
            }

            // At most one projectile is alive at a time. The firing timer advances only while
            // there is none.
            if (projectileRef_ == null)
            {
                elapsedTime = stats.getValue(StatType.ATK_SPD, elapsedTime);
                timeSinceLastShot_ += elapsedTime;

                if (shootDelay_ < timeSinceLastShot_ && targeter_.hasValidTarget())
                {
                    timeSinceLastShot_ -= shootDelay_;
                    // onProjDeath clears projectileRef_ when the projectile reports its death,
                    // which allows the next shot.
                    projectileRef_ = projFactory_.createProjectile(selfTarget_, stats, targeter_, false);
                    projectileRef_.addDeathListener(onProjDeath);
                    timeSinceLastShot_ = 0.0f;

                    // Start looping sound.
                    if (shootSnd_ != null)
                    {
                        // The sound is interruptable so that onProjDeath or free can stop it when
                        // the projectile ends.
                        soundId_ = Sound.SoundMgr.Instance.playInterruptableSound(shootSnd_);
                    }
                }
            }
            // Existing projectile must be destroyed if condition is not met.
            else if (!targeter_.hasValidTarget() || !targeter_.isTrackingSame(projectileRef_))
            {
                // The live projectile is killed once the target is lost, or once the targeter is
                // no longer tracking this projectile.
                projectileRef_.forceDeath();
            }
        }
        private void onProjDeath(CombatProjectile proj, bool triggered)
        {
            projectileRef_ = null;

            // Stop looping sound.
            if (soundId_ != null)
            {
                Sound.SoundMgr.Instance.stopInterruptableSound(soundId_);
                soundId_ = null;
            }
        }
        public override void free()
        {
            base.free();

            if (projectileRef_ != null)
            {
                // The listener is detached first, so the reference and the sound are cleared here
                // directly instead of through onProjDeath.
                projectileRef_.removeDeathListener(onProjDeath);
                projectileRef_.forceDeath();
                projectileRef_ = null;
            }
            
            if (gfxObj_ != null)
            {
                gfxObj_.free();
                gfxObj_ = null;
            }

            if (soundId_ != null)
            {
                Sound.SoundMgr.Instance.stopInterruptableSound(soundId_);
                soundId_ = null;
            }
            

            projFactory_.free();
            selfTarget_.free();
        }
        #endregion // Virtual methods

        #region Class members
        private Targeter targeter_;
        private CombatProjectileFactory projFactory_;
        private float shootDelay_;
        private float timeSinceLastShot_;
        private Gfx.GraphicSceneObject gfxObj_;
        private CombatProjectile projectileRef_;
        private HittableTarget selfTarget_;
        private Sound.SoundObj shootSnd_;
        private Sound.SoundId soundId_;
        #endregion // Class members
    }
    public class Decoy : Shooter
    {
        public Decoy(Vector2 pos) : base(pos)
        {
            GameMap map = GameMgr.Instance.getGameMap();
            Nav.NavGrid grid = map.getGridRef();
            Nav.NavGrid previewGrid = map.getPreviewGridRef();

            // Places a goal object and a no-wall object at the decoy's position on both the main
            // navigation grid and the preview grid. free releases all four.
            goalObj_ = grid.createGoalObject(pos, false);
            previewObj_ = previewGrid.createGoalObject(pos, false);
            noWallObj_ = grid.createNoWallObject(pos);
            previewNoWallObj_ = previewGrid.createNoWallObject(pos);
        }

        #region Virtual methods
        public override void update(float elapsedTime, IStat stats) {}
        public override void free()
        {
            base.free();

            goalObj_.free();
            previewObj_.free();
            noWallObj_.free();
            previewNoWallObj_.free();
        }
        #endregion // Virtual methods

        #region Class members
        private Nav.NavGridGoalObject goalObj_;
        private Nav.NavGridGoalObject previewObj_;
        private Nav.NavGridNoWallObject noWallObj_;
        private Nav.NavGridNoWallObject previewNoWallObj_;
        #endregion // Class members
    }
    public class MagnetHolder : Shooter
    {
        public MagnetHolder(Vector2 pos, float radius, float force) : base(pos)
        {
            // The magnet is created at construction, and its lifetime matches the holder's because
            // free releases it.
            magnet_ = Ragdoll.RagdollMgr.Instance.createRagdollMagnet(pos, radius, force);
        }

        #region Class methods
        /** Get the amount of time left to wait before the shooter can fire again. */
        public override float getRemainingDelay()
        {
            return 0.0f;
        }
        #endregion // Class methods
        #region Virtual methods
        public override void update(float elapsedTime, IStat stats) {}
        public override void free()
        {
            base.free();
            magnet_.free();
        }
        #endregion // Virtual methods

        #region Class members
        private Ragdoll.RagdollMagnet magnet_;
        #endregion // Class members
    }

    public class SelfDestruct : Shooter
    {
        private static readonly Dictionary<TowerType, Ragdoll.RagdollParticleType> RagdollTypes
            = new Dictionary<TowerType, Ragdoll.RagdollParticleType>();

        /// <summary>
        /// Particle count and initial speed ranges for tower types that have no entry in
        /// RagdollTypes.
        /// </summary>
        private static readonly Range TOTAL_PARTICLES = new Range(70.0f, 100.0f);
        private static readonly Range INITIAL_SPEED = new Range(100.0f, 150.0f);

        /// <summary>
        /// Starts at the zero vector. pos_ is set to the tower's position only when the
        /// self-destruct fires.
        /// </summary>
        public SelfDestruct(Targeter targeter, Tower tower) : base(Vector2Util.ZERO)
        {
            targeter_ = targeter;
            towerRef_ = tower;
        }
        public override void update(float elapsedTime, IStat stats)
        {
            if (targeter_.hasValidTarget())
            {
                // Every update that finds a valid target runs the tower's self-destruct, then
                // spawns a particle burst at the tower's position.
                pos_ = towerRef_.getPosition();

                // Trigger sacrifice.
                towerRef_.selfDestruct();

                TowerType type = towerRef_.getTowerType();
                Ragdoll.RagdollParticleType particleType;
                if (SelfDestruct.RagdollTypes.ContainsKey(type))
                {
                    particleType = SelfDestruct.RagdollTypes[type];
                }
                else
                {
                    // Tower types missing from RagdollTypes get a new particle type built from the
                    // default ranges and the tower type's colour.
                    particleType = new Ragdoll.RagdollParticleType(TOTAL_PARTICLES, INITIAL_SPEED, type.getColor());
                }
                Ragdoll.RagdollParticleObject particle
                    = Ragdoll.RagdollMgr.Instance.createRagdollParticleObject(particleType, pos_);

                Limbo.LimboMgr limbo = GameMgr.Instance.getLimboMgr();
                // The particle object is handed to the limbo manager.
                limbo.sendFinishableObj(particle);
            }
        }
        public override void free()
        {
            base.free();
        }

        private Targeter targeter_;
        private Tower towerRef_;
    }
    public class StatAltererPlacer : Shooter
    {
        public StatAltererPlacer(Vector2 pos, StatAlterer statAlterer) : base(pos)
        {
            // A clone is placed and registered so that this placer owns it. free unregisters the
            // clone from the stat manager before freeing it.
            statAlterer_ = statAlterer.Clone() as StatAlterer;
            statAlterer_.moveTo(pos);

            GameMgr.Instance.getStatMgr().addStatAlterer(statAlterer_);
        }

        public override void update(float elapsedTime, IStat stats) {}
        public override void free()
        {
            GameMgr.Instance.getStatMgr().removeStatAlterer(statAlterer_);
            statAlterer_.free();
        }

        private StatAlterer statAlterer_;
    }
    public class TargetShooter : Shooter
    {
        #region Exposed methods
        public TargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay)
            : this(targeter, firingPos, projFactory, shootDelay, null, 0.0f, null) { }
        public TargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, 0.0f, null) { }
        public TargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic, float initialDelay)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, initialDelay, null) { }
        public TargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Gfx.Graphic graphic, float initialDelay, Sound.SoundObj shootSnd)
            : base(firingPos)
        {
            targeter_ = targeter;
            timeSinceLastShot_ = shootDelay - initialDelay;
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
            shootDelay_ = shootDelay;
            selfTarget_ = new HittableTarget(this);
            shootSnd_ = shootSnd;

            if (graphic != null)
            {
                gfxObj_ = new Gfx.GraphicSceneObject(graphic, Scene.SceneType.COMBAT,
                    this.pos_, Scene.ZGroup.TOWERS, this.pos_.y + 1.0f);
                Scene.SceneMgr.Instance.addSceneObject(gfxObj_);

                // Unlike the continuous shooters, this shooter's graphic starts fully transparent.
                // update then fades it in.
                gfxObj_.setAlpha(0.0f);
            }
        }
        #endregion // Exposed methods
        #region Class methods
        /** Get the amount of time left to wait before the shooter can fire again. */
        public override float getRemainingDelay()
        {
            float delay = this.shootDelay_ - this.timeSinceLastShot_;
            if (delay < 0.0f)
            {
                delay = 0.0f;
            }
            return delay;
        }
        #endregion // Class methods
        #region Virtual methods
        public override void move(Vector2 dist)
        {
            base.move(dist);
            if (gfxObj_ != null)
            {
                gfxObj_.setZIndex(this.pos_.y + 1.0f);
            }
        }
        public override void update(float elapsedTime, IStat stats)
        {
            if (gfxObj_ != null)
            {
                gfxObj_.moveTo(pos_);
                float alpha = gfxObj_.getAlpha();
                gfxObj_.setAlpha(alpha + elapsedTime / Tower.FADE_IN_TIME);
            }

            elapsedTime = stats.getValue(StatType.ATK_SPD, elapsedTime);
            timeSinceLastShot_ += elapsedTime;

            if (shootDelay_ < timeSinceLastShot_ && targeter_.hasValidTarget())
            {
                // Fire-and-forget: the created projectile is not stored and gets no death
                // listener.
                projFactory_.createProjectile(selfTarget_, stats, targeter_, false);
                timeSinceLastShot_ = 0.0f;

                if (shootSnd_ != null)
                {
                    // Plays the sound once through playSound. No handle is kept, so it cannot be
                    // stopped later.
                    Sound.SoundMgr.Instance.playSound(shootSnd_);
                }
            }
        }
        public override void free()
        {
            base.free();

            if (gfxObj_ != null)
            {
                gfxObj_.free();
                gfxObj_ = null;
            }
            

            projFactory_.free();
            selfTarget_.free();
        }
        #endregion // Virtual methods
        #region Class members
        private Targeter targeter_;
        private CombatProjectileFactory projFactory_;
        private float shootDelay_;
        private float timeSinceLastShot_;
        private Gfx.GraphicSceneObject gfxObj_;
        private HittableTarget selfTarget_;
        private Sound.SoundObj shootSnd_;
        #endregion // Class members
    }

    public abstract class Shooter : ITargetable, IFreeable, ITrackable, IKillable<ITargetable>
    {
        #region Exposed methods
        public Shooter(Vector2 startingPos)
        {
            pos_ = startingPos;
        }
        /** Callback that returns ITargetable and whether the target is dead due to events in-game. */
        public void addDeathListener(Action<ITargetable, bool> callback)
        {
            deathListeners_.Add(callback);
        }
        public void removeDeathListener(Action<ITargetable, bool> callback)
        {
            int index = deathListeners_.IndexOf(callback);
            if (index >= 0)
            {
                // Swap-with-last removal does not keep the order of the remaining listeners.
                NavPathUtil.RemoveAtWithLastSwap(deathListeners_, index);
            }
        }
        #endregion // Exposed methods

        #region Virtual methods
        /** Whether or not this tracker refers to the same source as the given tracker. */
        public bool equals(ITrackable target)
        {
            return target == this;
        }
        public Vector2 getPosition()
        {
            return pos_;
        }
        public virtual void move(Vector2 dist)
        {
            pos_ += dist;
        }
        public void moveTo(Vector2 pos)
        {
            // Converts the target position into an offset and calls the virtual move, so subclass
            // overrides such as the z-index refresh also run for moveTo.
            move(pos - pos_);
        }
        public abstract void update(float elapsedTime, IStat stats);
        public virtual float getRemainingDelay()
        {
            return 0.0f;
        }
        /// <summary>
        /// Listeners are swapped out before they run and are called with false. Subclasses call
        /// this first in their own free, except StatAltererPlacer.
        /// </summary>
        public virtual void free()
        {
            // Trigger death of listeners first.
            List<Action<ITargetable, bool>> deathListeners = deathListeners_;
            deathListeners_ = new List<Action<ITargetable, bool>>();
            // Then trigger all listeners.
            int size = deathListeners.Count;
            for (int i = 0; i < size; i++)
            {
                Action<ITargetable, bool> del = deathListeners[i];
                del(this, false);
            }
        }
        #endregion // Virtual methods

        #region Class members
        protected Vector2 pos_ = new Vector2();
        private List<Action<ITargetable, bool>> deathListeners_ = new List<Action<ITargetable, bool>>();
        #endregion // Class members
    }

    public class NoEffect : StatEffectHandler
    {
        private NoEffect() {}

        #region Virtual methods
        /// <summary>
        /// Ignores the effect, the target and the frame time.
        /// </summary>
        public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime) {}
        #endregion // Virtual methods
        public override object Clone()
        {
            return new NoEffect();
        }
        public override void free() {} 
        #region Serialization
        private static List<Loadable> GetLoadableParams()
        {
            // Returns an empty list of loadable parameters.
            return new List<Loadable>();
        }
        #endregion // Serialization
    }
}
