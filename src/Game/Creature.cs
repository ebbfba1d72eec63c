/*
 * Drives one enemy unit in combat. The constructor builds its hit object, graphic, shield, lifebar
 * and navigation path from a CreatureType, and update then advances the unit each frame through a
 * WALKING, KNOCKBACKED or DEAD state. While walking, the nav path moves the unit toward its goal,
 * and timers trigger teleports, form changes and shield regeneration. A CreaturePower chosen by
 * setPower from the type runs the boss or leader ability, and the static Apply* callbacks let
 * those powers grant flying, jumping, shields, duplication, zombification or immunity to other
 * creatures. Death comes through the hit object's death listener or by reaching the base;
 * deathCleanup hands visuals to the limbo manager, spawns swarmlings or zombies and updates the
 * wave and stats, and free releases the rest.
 */
using Gfx;
using Loading;
using System;
using System.Collections.Generic;
using Nav;
using Scene;
using Sound;
using Ragdoll;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The static icons and sounds are filled in by GetLoadables, whose callbacks set each field by
    /// its name, so renaming a field needs the matching string renamed too. Positions held in pos_
    /// include the random gfxPosOffset_, while the nav path works in positions without it.
    /// </summary>
    public class Creature : ITrackable, Util.IFreeable, LoadableDataObject
    {
        /// <summary>
        /// Count handed to the jump power of leaders; the boss version below gets the larger count.
        /// </summary>
        private static readonly int MAX_JUMP = 10;
        private static readonly int MAX_JUMP_BOSS = 25;
        private static readonly float ICON_BUFFER = 8.0f;

        /// <summary>
        /// Radius of the circle that leader powers use for healing and stat boosts;
        /// LEADER_SPELL_RANGE is the radius for leader powers that apply effects or duplicate.
        /// </summary>
        internal static readonly float LEADER_BOOST_RANGE = 75.0f;
        internal static readonly float LEADER_SPELL_RANGE = 50.0f;
        private static readonly float TELEPORT_DISTANCE = 50.0f;
        private static readonly float TELEPORT_DELAY = 7.5f;
        /// <summary>
        /// With TELEPORT_DELAY at 7.5 this is 2.5 seconds. The teleport and change timers start at
        /// a random value below it, so units spawned together do not act on the same frame.
        /// </summary>
        private static readonly float TELEPORT_START_DELAY = TELEPORT_DELAY / 3.0f;
        private static readonly float CHANGE_DELAY = 10.0f;
        private static readonly float SHIELD_DELAY = 7.5f;
        /// <summary>
        /// Passed to createPath each time a ground path is built.
        /// </summary>
        private static readonly float MIN_MOVE_RATIO = 0.5f;
        private static readonly float KNOCKBACK_ITERATION = 2.5f;
        private static readonly float KNOCKBACK_DECEL = 250.0f;
        private static readonly float KNOCKBACK_SPD = 100.0f;
        private static readonly float KNOCKBACK_MIN_SPD = 10.0f;
        /// <summary>
        /// Distance at which knockback starts to brake: 100 * 100 / 250 * 0.5 = 20, the distance
        /// needed to stop from speed 100 at a deceleration of 250.
        /// </summary>
        private static readonly float KNOCKBACK_EASE_DIST = KNOCKBACK_SPD * KNOCKBACK_SPD / KNOCKBACK_DECEL * 0.5f;
        private static readonly float ACCELERATION = 100.0f;
        /// <summary>
        /// Seconds after spawn before the hit object is registered with the combat engine, so a
        /// fresh unit cannot be hit straight away.
        /// </summary>
        private static readonly float INVINCIBILITY_TIME = 0.25f;
        private static readonly float CREATURE_FADE_TIME = 0.35f;
        /// <summary>
        /// Greatest turn rate of ground units in degrees per second, used in update to smooth
        /// orientation changes.
        /// </summary>
        private static readonly float MAX_ROTATION = 225.0f;
        /// <summary>
        /// Cap on the shield points that one call to shield grants.
        /// </summary>
        private static readonly float MAX_SHIELD = 75.0f;
        /// <summary>
        /// Shared scratch shape. The constructor, change and teleport each reset it to a position
        /// and body size before using it, so its state carries no meaning between calls.
        /// </summary>
        private static readonly Collision.CollisionCircle Circle = new Collision.CollisionCircle(Math.Vector2Util.ZERO, 6.0f);

        /// <summary>
        /// Slow effect put on a boss or leader each time it strikes the base.
        /// </summary>
        private static readonly StatEffect HitShieldEffect = new StatEffect(StatEffectType.SLOW, 1.0f, 0.0f, 0.15f, StatSnapshot.DEFAULT_SNAPSHOT);

        //Graphics
        private static Graphic FlyingIcon = null;
        private static Graphic ImmuneIcon = null;
        private static Graphic ZombifyIcon = null;

        //Sounds
        private static SoundObj TeleportSnd = null;
        private static SoundObj MinionDeathSnd = null;
        private static SoundObj LeaderDeathSnd = null;
        private static SoundObj BossDeathSnd = null;
        private static SoundObj LeaderSpawnSnd = null;
        private static SoundObj BossSpawnSnd = null;
        private static SoundObj AbilitySnd = null;
        private static SoundObj AbilityLoopSnd = null;

        /// <summary>
        /// These accessors expose the loaded sounds outside this class; they return null until
        /// loading has set them.
        /// </summary>
        internal static SoundObj GetAbilitySnd()
        {
            return AbilitySnd;
        }

        internal static SoundObj GetAbilityLoopSnd()
        {
            return AbilityLoopSnd;
        }

        public static SoundObj GetTeleportSnd()
        {
            return TeleportSnd;
        }

        public static SoundObj GetMinionDeathSnd()
        {
            return MinionDeathSnd;
        }

        //Non-static related objects
        private Base baseRef_;
        private Nav.NavGrid gridRef_;
        private CombatEngine combatEngRef_;

        //General variables
        internal CreatureType type_;
        internal CreatureState state_;
        /// <summary>
        /// Z group of the graphic, switched between UNITS and FLYING_UNITS whenever flying starts
        /// or ends.
        /// </summary>
        ZGroup offsetGroup_;
        private CreaturePower power_;
        private float timeAlive_;

        //References
        internal Vector2 pos_;
        /// <summary>
        /// Random offset added to the nav position so that units on one path spread out. pos_ holds
        /// the nav position plus this offset, and every conversion between the two adds or
        /// subtracts it.
        /// </summary>
        private Vector2 gfxPosOffset_;
        internal HittableObject hitObj_;
        internal GraphicSceneObject gfxObj_;
        private Lifebar lifebar_;
        private GraphicSceneObject flyIcon_;
        private GraphicSceneObject zombifyIcon_;
        private GraphicSceneObject immuneIcon_;
        private Vector2 iconPos_;
        private Shield shieldObj_;

        //Move state
        private float spd_;
        /// <summary>
        /// Owned path toward the current goal. It is freed and rebuilt with the same goal whenever
        /// flying starts or ends or the type changes.
        /// </summary>
        internal Nav.NavGridPath navPath_;

        //Effects
        private bool canTeleport_;
        /// <summary>
        /// Current ability flags. They start from the type but can be granted later by other
        /// creatures' powers, and update shows an icon only for those the type lacks natively.
        /// </summary>
        private bool canFly_;
        private bool canShield_;
        private bool canZombiefy_;
        private bool canChange_;
        private bool isImmune_;
        /// <summary>
        /// Seconds of flight left; float.MaxValue for types that fly natively, so it never runs out
        /// in practice.
        /// </summary>
        private float flyingDuration_;
        /// <summary>
        /// Accumulators for the teleport, shield and change timers, compared against
        /// TELEPORT_DELAY, SHIELD_DELAY and CHANGE_DELAY.
        /// </summary>
        private float timeSinceJump_;
        private float timeSinceShield_;
        private float timeSinceChange_;
        /// <summary>
        /// Seconds of immunity left; float.MaxValue for natively immune types.
        /// </summary>
        private float immunityDuration_;

        //Knockback
        private Vector2 knockbackPos_;
        /// <summary>
        /// knockbackPos_ is the knockback target without the gfx offset, and knockbackDist_ is
        /// reused each frame as the unit direction toward it.
        /// </summary>
        private Vector2 knockbackDist_;
        private float knockbackSpd_;

        //Objective related
        private WaveInfo parentWave_;
        /// <summary>
        /// When set, a kill adds to game stats and a death through the listener drops energy.
        /// </summary>
        private bool worthPoints_;

        /// <summary>
        /// Builds every part of the unit from the type and spawn data. The hit object is created
        /// here but is only added to the combat engine after INVINCIBILITY_TIME, in update.
        /// </summary>
        internal Creature(Vector2 spawnPos, GameMap mapRef, CombatEngine combatEngRef, CreatureType type,
            float hp, float def, bool worthPoints, int navLayer, WaveInfo parentWave, bool canChange)
        {
            type_ = type;

            baseRef_ = mapRef.getBaseRef();
            combatEngRef_ = combatEngRef;
            state_ = CreatureState.WALKING;
            parentWave_ = parentWave;

            canFly_ = type_.canFly_;
            canTeleport_ = type_.canTeleport_;
            canShield_ = type_.canShield_;
            canZombiefy_ = type_.canZombify_;
            canChange_ = canChange;
            isImmune_ = type_.isImmune_;

            flyingDuration_ = 0.0f;
            timeSinceJump_ = 0.0f;
            timeSinceShield_ = 0.0f;
            timeSinceChange_ = 0.0f;

            float cellSize = mapRef.getGridRef().getCellSize();
            float bodySize = type_.getBodySize();
            // A unit that can change form sizes its offset for the largest body in its subtype, so
            // any later form still fits the same spread.
            if(canChange_)
            {
                bodySize = CreatureType.GetLargestBodySizeOfSubtype(type_.getSubType());
            }
            // This is the room left in half a cell after the body, plus 1.4, clamped at zero; for
            // example, cell 16 and body 6 give 8 - 6 + 1.4 = 3.4.
            float variance = Mathf.Max(0.0f, cellSize * 0.5f - bodySize + 1.4f);
            // Vector2Util.Create is given an orientation and a length here, as in getDirection: a
            // random angle up to 360 and a random length up to variance.
            gfxPosOffset_ = Math.Vector2Util.Create(Math.RandomMgr.Instance.randFloatUpto(360.0f), Math.RandomMgr.Instance.randFloatUpto(variance));
            pos_ = spawnPos + gfxPosOffset_;
            offsetGroup_ = ZGroup.UNITS;

            Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            // canShield_ fills the shield's last argument, the same slot that change fills with
            // shieldObj_.isActive().
            shieldObj_ = new Shield(pos_, (int)type_.size_, 0.0f, Scene.SceneType.COMBAT,
                limboMgr, Scene.ZGroup.SHIELDS, Scene.ZGroup.SHIELDS, false, false, false, 1.0f, 1.0f, canShield_);

            // For changing units of a slow type, the def passed in is replaced by 1, the same base
            // def that change gives slow types.
            if (canChange)
            {
                if (type_ == CreatureType.SLOW || type_ == CreatureType.SLOW_LEADER || type_ == CreatureType.SLOW_BOSS)
                {
                    def = 1.0f;
                }
            }

            // Endurance comes from the subtype, except that a zombified boss uses the leader
            // subtype's endurance.
            float endurance = type.subType_.endurance_;
            if (type == CreatureType.ZOMBIEFIED_BOSS)
            {
                //probably not fair enough...
                endurance = CreatureSubType.LEADER.endurance_;
            }

            // Circle is shared, so it is reset to this unit's position and body size just before
            // the hit object is built with it.
            Circle.reset(pos_, type_.getBodySize());
            hitObj_ = new HittableObject(Team.ENEMY, Circle, hp, 0.0f, def, type.res_, endurance);
            // onDeath runs deathCleanup(true), so a kill by damage counts as a natural death.
            hitObj_.addDeathListener(onDeath);

            if (canFly_)
            {
                offsetGroup_ = ZGroup.FLYING_UNITS;
                // Native fliers get an endless duration, so the expiry check in update never turns
                // them into walkers.
                flyingDuration_ = float.MaxValue;
            }

            if (canTeleport_)
            {
                timeSinceJump_ = Math.RandomMgr.Instance.randFloatUpto(TELEPORT_START_DELAY);
            }

            if (canShield_)
            {
                // Shielding types start with a shield and a fresh regeneration timer.
                shield();
                timeSinceShield_ = 0.0f;
            }

            if (isImmune_)
            {
                hitObj_.setImmune(true);
                immunityDuration_ = float.MaxValue;
            }

            if (canChange_)
            {
                timeSinceChange_ = Math.RandomMgr.Instance.randFloatUpto(TELEPORT_START_DELAY);
            }

            // The graphic is created at spawnPos with pos_.y as its z index; the first walking
            // update moves it to the offset position through moveTo.
            gfxObj_ = new GraphicSceneObject(type_.gfx_, Scene.SceneType.COMBAT, spawnPos, offsetGroup_, pos_.y);
            SceneMgr.Instance.addSceneObject(gfxObj_);

            Math.AABBox viewportDims = ViewportType.COMBAT_AREA.getDims();
            lifebar_ = new Lifebar(pos_, Scene.SceneType.COMBAT, viewportDims, type_.lifebarType_, hitObj_.getSpRatio());
            lifebar_.moveTo(pos_);
            SceneMgr.Instance.addSceneObject(lifebar_);

            // The ability icons are created here but are added to the scene only by update, when
            // an effect is granted beyond the type.
            flyIcon_ = new GraphicSceneObject(FlyingIcon, SceneType.COMBAT, ZGroup.LIFEBARS);
            zombifyIcon_ = new GraphicSceneObject(ZombifyIcon, SceneType.COMBAT, ZGroup.LIFEBARS);
            immuneIcon_ = new GraphicSceneObject(ImmuneIcon, SceneType.COMBAT, ZGroup.LIFEBARS);

            spd_ = type.moveSpd_;
            gridRef_ = mapRef.getGridRef();

            // Fliers take a path that ignores collisions and keep their initial orientation;
            // ground units take the new path's orientation for the graphic, hit object and shield.
            if(canFly_)
            {
                navPath_ = gridRef_.createPathIgnoreCollisions(pos_, navLayer);
            }
            else
            {
                navPath_ = gridRef_.createPath(spawnPos, navLayer, true, MIN_MOVE_RATIO);
                float orientation = navPath_.getOrientation();

                gfxObj_.setOrientation(orientation);
                hitObj_.setOrientation(orientation);
                shieldObj_.setOrientation(orientation);
            }

            // Picks the power for the type; types without a power keep power_ null.
            setPower(type_);

            knockbackSpd_ = KNOCKBACK_SPD;
            worthPoints_ = worthPoints;
            timeAlive_ = 0.0f;

            // The spawn sound depends on the subtype; minions play none.
            if(type_.subType_ == CreatureSubType.LEADER)
            {
                SoundMgr.Instance.playSound(LeaderSpawnSnd);
            }
            else if(type_.subType_ == CreatureSubType.BOSS)
            {
                SoundMgr.Instance.playSound(BossSpawnSnd);
            }
        }

        /// <summary>
        /// Each entry pairs a field name with a callback that assigns the loaded asset to the
        /// static field of that name. Sound entries are also given SoundObj.DEFAULT_SOUND.
        /// </summary>
        private static List<Loadable> GetLoadables()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableObject.CreateInstance("FlyingIcon", LoadableUtil.SetVarByNameCallback<Creature, Graphic>("FlyingIcon")));
            loadables.Add(LoadableObject.CreateInstance("ImmuneIcon", LoadableUtil.SetVarByNameCallback<Creature, Graphic>("ImmuneIcon")));
            loadables.Add(LoadableObject.CreateInstance("ZombifyIcon", LoadableUtil.SetVarByNameCallback<Creature, Graphic>("ZombifyIcon")));

            loadables.Add(LoadableSoundObj.CreateInstance("TeleportSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("TeleportSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("MinionDeathSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("MinionDeathSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("LeaderDeathSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("LeaderDeathSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("BossDeathSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("BossDeathSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("LeaderSpawnSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("LeaderSpawnSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("BossSpawnSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("BossSpawnSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("AbilitySnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("AbilitySnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("AbilityLoopSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("AbilityLoopSnd")));

            return loadables;
        }

        private static LoadBehavior GetLoadBehavior()
        {
            return LoadBehavior.LOAD_IN_BACKGROUND;
        }

        /// <summary>
        /// Callback for fly powers: it gives at least 3.5 seconds of flight to a target that is
        /// neither boss nor leader.
        /// </summary>
        private static void ApplyFly(Creature creature)
        {
            if(creature.type_.subType_ != CreatureSubType.BOSS && creature.type_.subType_ != CreatureSubType.LEADER)
            {
                creature.fly(3.5f);
            }
        }

        /// <summary>
        /// Jump callback: it teleports a target that is neither boss nor leader up to 50 units
        /// closer to its goal.
        /// </summary>
        private static void ApplyJump(Creature creature)
        {
            if (creature.type_.subType_ != CreatureSubType.BOSS && creature.type_.subType_ != CreatureSubType.LEADER)
            {
                creature.teleport();
            }
        }

        /// <summary>
        /// Shield callback, with the same boss and leader exclusion as the two above.
        /// </summary>
        private static void ApplyShield(Creature creature)
        {
            if (creature.type_.subType_ != CreatureSubType.BOSS && creature.type_.subType_ != CreatureSubType.LEADER)
            {
                creature.shield();
            }
        }

        /// <summary>
        /// The duplicate, zombify and immunity callbacks affect only the MINION subtype, so
        /// sub-minions, leaders and bosses are skipped.
        /// </summary>
        internal static void ApplyDuplicate(Creature creature)
        {
            if(creature.type_.subType_ == CreatureSubType.MINION)
            {
                creature.duplicate();
            }
        }

        private static void ApplyZombify(Creature creature)
        {
            if (creature.type_.subType_ == CreatureSubType.MINION)
            {
                creature.zombify();
            }
        }

        private static void ApplyImmunity(Creature creature)
        {
            if(creature.type_.subType_ == CreatureSubType.MINION)
            {
                creature.immune(5.0f);
            }
        }

        /// <summary>
        /// Spacing between the rings that teleport tests; BestPoint and TestPoint are shared
        /// scratch vectors for that search.
        /// </summary>
        private static readonly float TELEPORT_INTERVALS = 10.0f;
        private static Vector2 BestPoint;
        private static Vector2 TestPoint;

        /// <summary>
        /// Advances the unit one frame in its current state; the DEAD state only keeps removing the
        /// hit object from the broadphase.
        /// </summary>
        public void update(float elapsedTime)
        {
            // This fires once, on the frame in which timeAlive_ crosses 0.25. With 0.2 alive and a
            // 0.1 frame, 0.3 >= 0.25 registers the hit object, and on the next frame 0.3 < 0.25 is
            // false.
            if(timeAlive_ < INVINCIBILITY_TIME && timeAlive_ + elapsedTime >= INVINCIBILITY_TIME)
            {
                combatEngRef_.addHittableObject(hitObj_);
            }
            timeAlive_ += elapsedTime;

            if (state_ == CreatureState.WALKING)
            {
                // Starts from the hit object's position, which combat may have moved, and removes
                // the offset before syncing the nav path. This is also how the path catches up
                // after a knockback.
                pos_ = hitObj_.getPosition();

                pos_.x -= gfxPosOffset_.x;
                pos_.y -= gfxPosOffset_.y;
                navPath_.setPosition(pos_);

                bool teleported = false;

                if (canChange_)
                {
                    timeSinceChange_ += elapsedTime;
                    // A loop, so a long frame can trigger more than once. With the timer at 9.9
                    // and a 0.2 frame, the unit changes once and the timer keeps 0.1.
                    while (timeSinceChange_ >= CHANGE_DELAY)
                    {
                        timeSinceChange_ -= CHANGE_DELAY;
                        change();
                    }
                }

                if (canTeleport_)
                {
                    timeSinceJump_ += elapsedTime;
                    while (timeSinceJump_ >= TELEPORT_DELAY)
                    {
                        timeSinceJump_ -= TELEPORT_DELAY;
                        teleport();
                        // Marks the frame so the orientation below snaps instead of turning
                        // smoothly, and so the end-of-path teleport animation is not played a
                        // second time.
                        teleported = true;
                    }
                }

                // spd_ ramps up by 100 per second to the type's move speed and is then scaled by
                // the SPD stat. After a knockback it restarts from 0, so a 0.1 second frame gives
                // 10.
                spd_ += ACCELERATION * elapsedTime;
                float baseSpd = hitObj_.getValue(StatType.SPD);
                if (spd_ > type_.moveSpd_)
                {
                    spd_ = type_.moveSpd_;
                }

                float dist = baseSpd * spd_ * elapsedTime;

                bool finished = false;
                bool unableToMove = navPath_.move(dist, ref finished);

                // The animation rate is tied to the SPD stat.
                gfxObj_.setTimeRatio(baseSpd);

                Vector2 newPos = navPath_.getPosition();
                // Reaching the end of the path plays the teleport animation, unless a teleport
                // already played it this frame.
                if(!teleported && finished)
                {
                    playTeleportAnim();
                    teleported = true;
                }

                pos_ = newPos;

                // moveTo adds the gfx offset back and pushes the position to the hit object,
                // graphic, shield and lifebar.
                moveTo(pos_);

                if (power_ != null)
                {
                    power_.update(elapsedTime);
                }

                float hpRatio = hitObj_.getHpRatio();
                float spRatio = hitObj_.getSpRatio();
                lifebar_.setLifebarRatio(hpRatio);
                lifebar_.setShieldbarRatio(spRatio);
                lifebar_.update(elapsedTime);

                // Granted flight counts down. On expiry the unit gets a ground path to the same
                // goal and returns to the UNITS group.
                if (canFly_)
                {
                    flyingDuration_ -= elapsedTime;
                    if (flyingDuration_ < 0.0f)
                    {
                        canFly_ = false;
                        int goal = navPath_.getCurrentGoal();
                        navPath_.free();
                        navPath_ = gridRef_.createPath(pos_, goal, false, MIN_MOVE_RATIO);
                        gfxObj_.setZGroup(ZGroup.UNITS);
                        gfxObj_.setZIndex(pos_.y);
                        offsetGroup_ = ZGroup.UNITS;
                    }
                }

                // Fliers skip orientation updates here.
                if(!canFly_)
                {
                    float prevOrientation = gfxObj_.getOrientation();
                    float orientation = navPath_.getOrientation();
                    if(!teleported)
                    {
                        // Wraps the turn into -180..180 so it goes the short way: from 350 to 10,
                        // the raw -340 becomes +20.
                        float diffrence = orientation - prevOrientation;
                        if(diffrence < -180.0f)
                        {
                            diffrence += 360.0f;
                        }
                        else if(diffrence > 180.0f)
                        {
                            diffrence -= 360.0f;
                        }

                        // Clamps the turn to 225 degrees per second. On a 0.05 frame the +20 turn
                        // becomes 11.25, giving 361.25, which is not wrapped back.
                        float maxRot = MAX_ROTATION * elapsedTime;
                        if(diffrence > 0.0f && diffrence > maxRot)
                        {
                            diffrence = maxRot;
                        }
                        else if(diffrence < 0.0f && diffrence < -maxRot)
                        {
                            diffrence = -maxRot;
                        }

                        orientation = prevOrientation + diffrence;
                    }

                    gfxObj_.setOrientation(orientation);
                    hitObj_.setOrientation(orientation);
                    shieldObj_.setOrientation(orientation);
                }

                // The shield timer advances only while no shield is up, so regeneration counts
                // unshielded time only.
                bool shielded = hitObj_.isShielded();

                if(canShield_ && !shielded)
                {
                    timeSinceShield_ += elapsedTime;
                    if(timeSinceShield_ >= SHIELD_DELAY)
                    {
                        timeSinceShield_ -= SHIELD_DELAY;
                        shield();
                    }
                }

                // The shield graphic is turned off as soon as the hit object reports no shield.
                if(!hitObj_.isShielded())
                {
                    shieldObj_.deactivate();
                }

                shieldObj_.update(elapsedTime);

                // Granted immunity counts down and is cleared at expiry; native immunity uses
                // float.MaxValue and does not run out in practice.
                if(isImmune_)
                {
                    immunityDuration_ -= elapsedTime;
                    if(immunityDuration_ < 0.0f)
                    {
                        isImmune_ = false;
                        hitObj_.setImmune(false);
                    }
                }

                {
                    // Only effects granted beyond the type get an icon. Each icon is added to the
                    // scene once and is removed when its effect no longer applies.
                    int icons = 0;

                    if(canFly_ && !type_.canFly_)
                    {
                        ++icons;
                        if(!flyIcon_.inScene())
                        {
                            SceneMgr.Instance.addSceneObject(flyIcon_);
                        }
                    }
                    else
                    {
                        flyIcon_.removeFromScene();
                    }

                    if(canZombiefy_ && !type_.canZombify_)
                    {
                        ++icons;
                        if(!zombifyIcon_.inScene())
                        {
                            SceneMgr.Instance.addSceneObject(zombifyIcon_);
                        }
                    }
                    else
                    {
                        zombifyIcon_.removeFromScene();
                    }

                    if(isImmune_ && !type_.isImmune_)
                    {
                        ++icons;
                        if(!immuneIcon_.inScene())
                        {
                            SceneMgr.Instance.addSceneObject(immuneIcon_);
                        }
                    }
                    else
                    {
                        immuneIcon_.removeFromScene();
                    }

                    // Icons are laid out left to right 8 apart, centred on the unit plus 1. Three
                    // icons start at x - 8 + 1 and sit at x - 7, x + 1 and x + 9, raised above the
                    // unit by the lifebar offset's y.
                    if(icons > 0)
                    {
                        iconPos_ = type_.lifebarType_.getOffset();
                        iconPos_.x = pos_.x - (icons - 1) * 0.5f * ICON_BUFFER + 1.0f;
                        iconPos_.y = pos_.y - iconPos_.y;

                        if(canFly_ && !type_.canFly_)
                        {
                            flyIcon_.moveTo(iconPos_);
                            iconPos_.x += ICON_BUFFER;
                        }

                        if(canZombiefy_ && !type_.canZombify_)
                        {
                            zombifyIcon_.moveTo(iconPos_);
                            iconPos_.x += ICON_BUFFER;
                        }

                        if(isImmune_ && !type_.isImmune_)
                        {
                            immuneIcon_.moveTo(iconPos_);
                        }
                    }
                }

                // Reaching the base, or being unable to move on the path, counts as a hit on the
                // base; the flag passed says whether the hitter is a swarmling.
                if(unableToMove || baseRef_.collidesWith(hitObj_))
                {
                    baseRef_.hit(type_ == CreatureType.SWARMLING);

                    // Bosses and leaders survive the hit, losing a fifth or a half of max HP as
                    // true damage and taking the slow effect. Any other unit dies through
                    // deathCleanup(false), which skips swarm splitting, minion zombification and
                    // the energy drop.
                    if(type_.subType_ == CreatureSubType.BOSS)
                    {
                        float maxHp = hitObj_.getMaxHp();
                        float dmg = maxHp / 5.0f;

                        hitObj_.applyTrueDmg(dmg);
                        hitObj_.addStatEffect(HitShieldEffect);
                    }
                    else if(type_.subType_ == CreatureSubType.LEADER)
                    {
                        float maxHp = hitObj_.getMaxHp();
                        float dmg = maxHp / 2.0f;

                        hitObj_.applyTrueDmg(dmg);
                        hitObj_.addStatEffect(HitShieldEffect);
                    }
                    else
                    {
                        deathCleanup(false);
                    }
                }
            }
            else if(state_ == CreatureState.KNOCKBACKED)
            {
                // pos_ still holds the offset position from the last moveTo, so the offset is
                // removed before comparing it with the offset-free target.
                pos_.x -= gfxPosOffset_.x;
                pos_.y -= gfxPosOffset_.y;

                knockbackDist_.x = knockbackPos_.x - pos_.x;
                knockbackDist_.y = knockbackPos_.y - pos_.y;
                float knockbackDistMag = knockbackDist_.magnitude;
                knockbackDist_.Normalize();

                // The unit moves at full speed 100 until it is within 20 units of the target, then
                // brakes by 250 per second down to a floor of 10 so it keeps moving.
                if(knockbackDistMag <= KNOCKBACK_EASE_DIST)
                {
                    knockbackSpd_ -= KNOCKBACK_DECEL * elapsedTime;
                    if(knockbackSpd_ < KNOCKBACK_MIN_SPD)
                    {
                        knockbackSpd_ = KNOCKBACK_MIN_SPD;
                    }
                }
                else
                {
                    knockbackSpd_ = KNOCKBACK_SPD;
                }

                float spd = knockbackSpd_ * elapsedTime;

                // The unit snaps to the target when this frame's step would reach it, then resumes
                // walking from speed 0. Native fliers are set back to orientation 0.
                if(knockbackDistMag <= spd)
                {
                    pos_.x = knockbackPos_.x;
                    pos_.y = knockbackPos_.y;
                    state_ = CreatureState.WALKING;

                    gfxObj_.resume();

                    if(type_.canFly_)
                    {
                        gfxObj_.setOrientation(0.0f);
                    }

                    spd_ = 0.0f;
                }
                else
                {
                    pos_.x += knockbackDist_.x * spd;
                    pos_.y += knockbackDist_.y * spd;
                }

                // The lifebar and power keep updating during knockback, but the timers, shield and
                // orientation do not.
                float hpRatio = hitObj_.getHpRatio();
                float spRatio = hitObj_.getSpRatio();
                lifebar_.setLifebarRatio(hpRatio);
                lifebar_.setShieldbarRatio(spRatio);
                lifebar_.update(elapsedTime);

                if(power_ != null)
                {
                    power_.update(elapsedTime);
                }

                moveTo(pos_);
            }
            else if (state_ == CreatureState.DEAD)
            {
                // Repeats every frame while in this state.
                hitObj_.removeFromBroadphase();
            }
        }

        internal bool isWorthPoints()
        {
            return worthPoints_;
        }

        /// <summary>
        /// Takes an offset-free position and stores it with the gfx offset added; the z index
        /// follows y.
        /// </summary>
        internal void moveTo(Vector2 pos)
        {
            pos_.x = pos.x + gfxPosOffset_.x;
            pos_.y = pos.y + gfxPosOffset_.y;

            hitObj_.moveTo(pos_);
            gfxObj_.moveTo(pos_);
            shieldObj_.moveTo(pos_);
            lifebar_.moveTo(pos_);
            gfxObj_.setZIndex(pos_.y);
        }

        /// <summary>
        /// Unlike moveTo, this shifts the stored offset position directly, so no offset is added.
        /// </summary>
        internal void move(Vector2 dist)
        {
            pos_.x += dist.x;
            pos_.y += dist.y;

            hitObj_.moveTo(pos_);
            gfxObj_.moveTo(pos_);
            shieldObj_.moveTo(pos_);
            lifebar_.moveTo(pos_);
            gfxObj_.setZIndex(pos_.y);
        }

        #region ITrackable impls

        /// <summary>
        /// Reports the hit object's position, which includes the gfx offset.
        /// </summary>
        public Vector2 getPosition()
        {
            return hitObj_.getPosition();
        }

        /// <summary>
        /// True for this same instance or when the hit object equals o.
        /// </summary>
        public bool equals(ITrackable o)
        {
            return o == this || hitObj_.equals(o);
        }

        #endregion

        #region ActionObject impls

        /// <summary>
        /// Direction of travel as a length-1 vector built from the path orientation.
        /// </summary>
        public Vector2 getDirection()
        {
            float orientation = navPath_.getOrientation();
            return Math.Vector2Util.Create(orientation, 1.0f);
        }

        public float getEndurance()
        {
            float endurance = hitObj_.getEndurance();
            return endurance;
        }

        #endregion

        #region Ability related

        /// <summary>
        /// Hands an ActionAnimation for this unit to the limbo manager.
        /// </summary>
        public void showAction()
        {
            ActionAnimation actionAnim = new ActionAnimation(this);
            Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            limboMgr.sendUpdatedObj(actionAnim);
        }

        /// <summary>
        /// Sets an offset-free target dist away and switches to KNOCKBACKED; update then slides the
        /// unit there.
        /// </summary>
        public void knockback(Vector2 dist, bool testObstacles)
        {
            // Walks toward the target in steps and stops before the first cell that is null or an
            // obstacle. The step count is max(10, ceil(length / 2.5)), so a length of 40 gives 16
            // steps of 2.5 and a length of 10 gives 10 steps of 1.
            if(testObstacles)
            {
                float distMag = dist.magnitude;
                dist.Normalize();
                Vector2 newPos = pos_ - gfxPosOffset_;
                int testCount = Mathf.Max(10, Mathf.CeilToInt(distMag / KNOCKBACK_ITERATION));
                float iterationDistMag = distMag / testCount;
                for(int i = 1; i <= testCount; ++i)
                {
                    // pos_ carries the offset, so subtracting it gives an offset-free test point.
                    knockbackPos_ = pos_ + dist * iterationDistMag * i - gfxPosOffset_;
                    Nav.NavGridCell cell = gridRef_.getCell(knockbackPos_);
                    if(cell != null && !cell.isObstacle())
                    {
                        newPos = knockbackPos_;
                    }
                    else
                    {
                        break;
                    }
                }

                // If the first step is blocked, the target is the current offset-free position.
                knockbackPos_ = newPos;
            }
            else
            {
                knockbackPos_ = pos_ + dist - gfxPosOffset_;
            }

            // The target is clamped to the grid bounds in both cases.
            gridRef_.getBounds().clampPos(ref knockbackPos_);

            knockbackSpd_ = KNOCKBACK_SPD;
            state_ = CreatureState.KNOCKBACKED;

            float orientation = Math.Vector2Util.GetOrientation(dist);
            // The animation is restarted and then stopped, and it stays stopped until update calls
            // resume at the end of the knockback.
            gfxObj_.restart();
            gfxObj_.stop();

            if (!type_.canFly_)
            {
                gfxObj_.setOrientation(orientation);
            }
        }

        /// <summary>
        /// Extends flight to the longer of the current and given durations. A ground unit also
        /// switches to a collision-ignoring path to the same goal, takes its orientation and moves
        /// to the FLYING_UNITS group.
        /// </summary>
        public void fly(float duration)
        {
            if(duration > flyingDuration_)
            {
                flyingDuration_ = duration;
            }

            if (!canFly_)
            {
                canFly_ = true;
                int goal = navPath_.getCurrentGoal();
                navPath_.free();
                navPath_ = gridRef_.createPathIgnoreCollisions(pos_, goal);

                float orientation = navPath_.getOrientation();
                gfxObj_.setOrientation(orientation);
                hitObj_.setOrientation(orientation);
                shieldObj_.setOrientation(orientation);
                gfxObj_.setZGroup(Scene.ZGroup.FLYING_UNITS);
                offsetGroup_ = Scene.ZGroup.FLYING_UNITS;
            }
        }

        /// <summary>
        /// Only sets the flag; deathCleanup reads it to spawn a zombie later.
        /// </summary>
        public void zombify()
        {
            canZombiefy_ = true;
        }

        /// <summary>
        /// Adds 20% of max HP as shield, capped at 75: 200 max HP gives 40, and 500 gives 75.
        /// </summary>
        public void shield()
        {
            float maxHp = hitObj_.getMaxHp();
            float shieldAmt = maxHp * 0.2f;
            if(shieldAmt > MAX_SHIELD)
            {
                shieldAmt = MAX_SHIELD;
            }
            hitObj_.addShield(shieldAmt);
            shieldObj_.activate();
        }

        /// <summary>
        /// Splits 40% of current HP off into a clone. At 100 HP the unit takes 40 true damage, and
        /// the clone is spawned with whatever HP remains, the same type and wave, def 0, and is
        /// knocked 3 * size_ away in a random direction without obstacle tests.
        /// </summary>
        public void duplicate()
        {
            float hp = hitObj_.getHp();
            hp *= 0.4f;
            hitObj_.applyTrueDmg(hp);

            hp = hitObj_.getHp();

            float angle = Math.RandomMgr.Instance.randFloatUpto(360.0f);
            Vector2 dist = new Vector2(this.type_.size_ * 3.0f, 0.0f);
            dist = Math.Vector2Util.RotateCopy(dist, angle);

            int goal = navPath_.getCurrentGoal();

            SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
            Creature clone = spawningMgr.createCreature(this.parentWave_, this.type_, hp, 0.0f, this.canChange_, this.pos_, goal);
            clone.knockback(dist, false);
        }

        public bool isImmune()
        {
            return isImmune_;
        }

        /// <summary>
        /// Like fly, this keeps the longer duration; the hit object is only set immune when
        /// immunity first starts.
        /// </summary>
        public void immune(float duration)
        {
            if(duration > immunityDuration_)
            {
                immunityDuration_ = duration;
            }
            if(!isImmune_)
            {
                isImmune_ = true;
                hitObj_.setImmune(true);
            }
        }

        /// <summary>
        /// Swaps to the next type from the parent wave, so units without a wave never change.
        /// Stats, shape, shield, graphic, power and path are all rebuilt for the new type.
        /// </summary>
        public void change()
        {
            if (this.parentWave_ != null)
            {
                CreatureType newType = parentWave_.getNextType(this.type_);
                if (newType == CreatureType.SLOW || newType == CreatureType.SLOW_LEADER || newType == CreatureType.SLOW_BOSS)
                {
                    hitObj_.setBaseDef(1.0f);
                }
                else
                {
                    hitObj_.setBaseDef(0.0f);
                }
                hitObj_.setBaseRes(newType.res_);
                Circle.reset(pos_, newType.getBodySize());
                hitObj_.setShape(Circle);

                canTeleport_ = newType.canTeleport_;
                canShield_ = newType.canShield_;
                // Abilities native to the old type are dropped and replaced by the new type's,
                // while abilities granted by powers stay: a non-flying type made to fly keeps
                // flying after the change.
                canFly_ = newType.canFly_ || !type_.canFly_ && this.canFly_;
                canZombiefy_ = newType.canZombify_ || !type_.canZombify_ && this.canZombiefy_;
                isImmune_ = newType.isImmune_ || !type_.isImmune_ && this.isImmune_;
                // Losing immunity clears it on the hit object and zeroes the timer.
                if (!isImmune_)
                {
                    hitObj_.setImmune(false);
                    immunityDuration_ = 0.0f;
                }
                // The new shield is sized for the new type and keeps the old shield's active
                // state; the old shield is freed afterwards.
                Shield newShield = new Shield(pos_, (int)newType.size_, 0.0f, Scene.SceneType.COMBAT,
                    GameMgr.Instance.getLimboMgr(), Scene.ZGroup.SHIELDS, Scene.ZGroup.SHIELDS, false, false, false, 1.0f, 1.0f, shieldObj_.isActive());
                shieldObj_.free();
                shieldObj_ = newShield;

                this.gfxObj_.setGraphic(newType.gfx_);
                // type_ is set before the path code below, which checks the new type's canFly_.
                this.type_ = newType;

                if (this.power_ != null)
                {
                    this.power_.free();
                    this.power_ = null;
                }

                float orientation;
                int goal = this.navPath_.getCurrentGoal();
                this.navPath_.free();

                // A native flier gets endless flight and faces 0; a granted flier takes the path
                // orientation.
                if (canFly_)
                {
                    offsetGroup_ = Scene.ZGroup.FLYING_UNITS;
                    navPath_ = gridRef_.createPathIgnoreCollisions(pos_, goal);
                    if(type_.canFly_)
                    {
                        flyingDuration_ = float.MaxValue;
                        orientation = 0.0f;
                    }
                    else
                    {
                        orientation = navPath_.getOrientation();
                    }
                }
                else
                {
                    navPath_ = gridRef_.createPath(pos_, goal, true, MIN_MOVE_RATIO);
                    orientation = navPath_.getOrientation();
                }

                gfxObj_.setOrientation(orientation);
                hitObj_.setOrientation(orientation);
                shieldObj_.setOrientation(orientation);

                if (canTeleport_)
                {
                    timeSinceJump_ = Math.RandomMgr.Instance.randFloatUpto(TELEPORT_START_DELAY);
                }

                if (canShield_)
                {
                    shield();
                    timeSinceShield_ = 0.0f;
                }

                if (newType.isImmune_)
                {
                    hitObj_.setImmune(true);
                    immunityDuration_ = float.MaxValue;
                }

                // The power is rebuilt last, after the old one was freed, so it is created around
                // the new type and position.
                setPower(type_);
            }
        }

        /// <summary>
        /// Bosses get a power that acts on themselves alone. Leaders get the same power over a
        /// circle around pos_, with radius LEADER_BOOST_RANGE for heal and stat boosts or
        /// LEADER_SPELL_RANGE for effects and duplication. Types that match no branch leave power_
        /// as it is.
        /// </summary>
        private void setPower(CreatureType type)
        {
            type_ = type;

            if(type_ == CreatureType.NORMAL_BOSS)
            {
                power_ = new CreaturePowerHeal(this, 0.1f, 5.0f);
            }
            else
            {
                StatModifier statMod;
                Collision.CollisionShape shape;
                if (type == CreatureType.NORMAL_LEADER)
                {
                    shape = new Collision.CollisionCircle(pos_, LEADER_BOOST_RANGE);
                    power_ = new CreaturePowerHeal(this, 0.1f, 5.0f, shape);
                }

                else if (type_ == CreatureType.FAST_BOSS)
                {
                    StatModifier spdMod = new StatModifier(0.0f, 1.25f);

                    power_ = new CreaturePowerStatModifier(this, StatType.SPD, spdMod);

                }
                else if (type_ == CreatureType.FAST_LEADER)
                {
                    StatModifier spdMod = new StatModifier(0.0f, 1.25f);
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_BOOST_RANGE);

                    power_ = new CreaturePowerStatModifier(this, StatType.SPD, spdMod, shape);
                }

                else if (type_ == CreatureType.SLOW_BOSS)
                {
                    statMod = new StatModifier(2.0f, 1.0f);

                    power_ = new CreaturePowerStatModifier(this, StatType.DEF, statMod);

                }
                else if (type_ == CreatureType.SLOW_LEADER)
                {
                    statMod = new StatModifier(2.0f, 1.0f);
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_BOOST_RANGE);

                    power_ = new CreaturePowerStatModifier(this, StatType.DEF, statMod, shape);
                }

                else if (type_ == CreatureType.TANK_BOSS)
                {
                    statMod = new StatModifier(0.15f, 1.0f);

                    power_ = new CreaturePowerStatModifier(this, StatType.RES, statMod);
                }
                else if (type_ == CreatureType.TANK_LEADER)
                {
                    statMod = new StatModifier(0.15f, 1.0f);
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_BOOST_RANGE);

                    power_ = new CreaturePowerStatModifier(this, StatType.RES, statMod, shape);
                }
                else if (type_ == CreatureType.FLYING_BOSS)
                {
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyFly);
                }
                else if (type_ == CreatureType.FLYING_LEADER)
                {
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_SPELL_RANGE);
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyFly, shape);
                }
                else if (type_ == CreatureType.JUMP_BOSS)
                {
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyJump, MAX_JUMP_BOSS);
                }
                else if (type_ == CreatureType.JUMP_LEADER)
                {
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_SPELL_RANGE);
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyJump, shape, MAX_JUMP);
                }
                else if (type_ == CreatureType.SHIELD_BOSS)
                {
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyShield);
                }
                else if (type_ == CreatureType.SHIELD_LEADER)
                {
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_SPELL_RANGE);
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyShield, shape);
                }
                else if (type_ == CreatureType.SWARM_BOSS)
                {
                    power_ = new CreaturePowerDuplicate(this, 7.5f);
                }
                else if (type_ == CreatureType.SWARM_LEADER)
                {
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_SPELL_RANGE);
                    power_ = new CreaturePowerDuplicate(this, 7.5f, shape);
                }
                else if (type_ == CreatureType.ZOMBIE_BOSS)
                {
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyZombify);
                }
                else if (type_ == CreatureType.ZOMBIE_LEADER)
                {
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_SPELL_RANGE);
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyZombify, shape);
                }
                else if (type_ == CreatureType.IMMUNE_BOSS)
                {
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyImmunity);
                }
                else if (type_ == CreatureType.IMMUNE_LEADER)
                {
                    shape = new Collision.CollisionCircle(this.pos_, LEADER_SPELL_RANGE);
                    power_ = new CreaturePowerApplyEffect(this, 7.5f, ApplyImmunity, shape);
                }
            }
        }

        /// <summary>
        /// Searches rings around the nav position for a point to jump to and moves there; a
        /// negative distance means 50.
        /// </summary>
        public void teleport(float distance, bool beneficial)
        {
            if(distance < 0.0f)
            {
                distance = TELEPORT_DISTANCE;
            }

            Vector2 pos = navPath_.getPosition();
            int goal = navPath_.getCurrentGoal();
            float curDist = gridRef_.getDistanceFromGoal(pos, goal);
            BestPoint = pos;

            Circle.reset(pos, type_.getBodySize());

            // Tests ceil(distance / 10) evenly spaced rings with 16 directions each, 22.5 degrees
            // apart: a distance of 50 tests rings at 10, 20, 30, 40 and 50, 80 points in all.
            for (int i = Mathf.CeilToInt(distance / TELEPORT_INTERVALS), j = 1; j <= i; ++j)
            {
                float curTestDist = distance / i * j;
                for (int k = 0, l = 16; k < l; ++k)
                {
                    float ang = 360.0f / l * k * Mathf.Deg2Rad;
                    TestPoint.x = pos.x + Mathf.Cos(ang) * curTestDist;
                    TestPoint.y = pos.y + Mathf.Sin(ang) * curTestDist;

                    // The shared Circle is placed at the test point plus the gfx offset to test
                    // against the base.
                    Circle.moveTo(TestPoint);
                    Circle.move(gfxPosOffset_);
                    if (baseRef_.collidesWithShape(Circle))
                    {
                        continue;
                    }

                    float newDist = float.MaxValue;

                    // Points that are out of bounds or walled for this goal are skipped. With
                    // beneficial set the search keeps the point nearest the goal, and otherwise
                    // the farthest.
                    if (gridRef_.isInBounds(TestPoint) && !gridRef_.isWalledPos(TestPoint, goal))
                    {
                        newDist = gridRef_.getDistanceFromGoal(TestPoint, goal);
                        if (beneficial)
                        {
                            if (newDist < curDist)
                            {
                                curDist = newDist;
                                BestPoint.x = TestPoint.x;
                                BestPoint.y = TestPoint.y;
                            }
                        }
                        else
                        {
                            if(newDist > curDist)
                            {
                                curDist = newDist;
                                BestPoint.x = TestPoint.x;
                                BestPoint.y = TestPoint.y;
                            }
                        }
                    }
                }
            }

            // BestPoint starts at the current position, so when no better point is found the unit
            // stays put but still plays the animation.
            navPath_.setPosition(BestPoint);
            playTeleportAnim();
            moveTo(BestPoint);
        }

        public void teleport()
        {
            teleport(-1.0f, true);
        }

        public void teleport(float distance)
        {
            teleport(distance, true);
        }

        /// <summary>
        /// Leaves a copy of the current graphic to fade out and sends a TeleportAnimation tracking
        /// the hit object, with a flag set for bosses and leaders.
        /// </summary>
        private void playTeleportAnim()
        {
            GraphicSceneObject clone = gfxObj_.Clone() as GraphicSceneObject;
            ITracker target = new HittableTarget(hitObj_);
            Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            TeleportAnimation teleportAnim = new TeleportAnimation(pos_,
                target, Scene.SceneType.COMBAT,
                Scene.ZGroup.PARTICLES, type_.getDescColor(),
                type_.subType_ == CreatureSubType.BOSS || type_.subType_ == CreatureSubType.LEADER, limboMgr);

            SceneMgr.Instance.addSceneObject(clone);
            limboMgr.sendUpdatedObj(teleportAnim);
            limboMgr.sendFadableObj(clone, TeleportAnimation.FADE_OUT_TIME);
            target.free();

            SoundMgr.Instance.playSound(TeleportSnd);
        }

        #endregion

        #region Death stuff

        public bool isDead()
        {
            return state_ == CreatureState.DEAD;
        }

        internal void forceDie()
        {
            hitObj_.forceDie();
        }

        /// <summary>
        /// natural is true for deaths through the listener and false for units that reach the base.
        /// The block guarded by state_ runs only on the first call, while wave removal and kill
        /// stats follow it.
        /// </summary>
        private void deathCleanup(bool natural)
        {
            if (state_ != CreatureState.DEAD)
            {
                GameMgr.Instance.getGame().broadcastEvent(new EventCreatureDeath(type_));

                // pos_ is refreshed from the hit object so that the ragdoll, swarmlings, zombie
                // and energy appear where the unit is.
                pos_ = hitObj_.getPosition();
                Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
                RagdollParticleObject ragdollParticleObject = RagdollMgr.Instance.createRagdollParticleObject(type_.ragdollType_, pos_);
                limboMgr.sendFinishableObj(ragdollParticleObject);

                if(type_.subType_ == CreatureSubType.SUB_MINION || type_.subType_ == CreatureSubType.MINION)
                {
                    SoundMgr.Instance.playSound(MinionDeathSnd);
                }
                else if(type_.subType_ == CreatureSubType.LEADER)
                {
                    SoundMgr.Instance.playSound(LeaderDeathSnd);
                }
                else if(type_.subType_ == CreatureSubType.BOSS)
                {
                    SoundMgr.Instance.playSound(BossDeathSnd);
                }

                gfxObj_.stop();
                // The graphic now belongs to the limbo manager for fading and is dropped here,
                // which is why free checks gfxObj_ for null.
                limboMgr.sendFadableObj(gfxObj_, CREATURE_FADE_TIME);
                gfxObj_ = null;

                hitObj_.removeDeathListener(onDeath);

                lifebar_.setShieldbarRatio(0.0f);
                lifebar_.setLifebarRatio(0.0f);

                lifebar_.removeFromScene();

                state_ = CreatureState.DEAD;

                if (natural)
                {
                    int swarmlingCount = 0;
                    // On a natural death, swarm types split into 4, 8 or 16 swarmlings, each with
                    // maxHp / (count * 2), so 4 swarmlings of a 400 HP unit get 50 each.
                    if(type_ == CreatureType.SWARM)
                    {
                        swarmlingCount = 4;
                    }
                    else if(type_ == CreatureType.SWARM_LEADER)
                    {
                        swarmlingCount = 8;
                    }
                    else if(type_ == CreatureType.SWARM_BOSS)
                    {
                        swarmlingCount = 16;
                    }

                    if(swarmlingCount > 0)
                    {
                        SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
                        float swarmlingHp = hitObj_.getMaxHp() / (swarmlingCount * 2);
                        Vector2 dist = new Vector2(type_.size_ * 2.0f, 0.0f);
                        // These are integer divisions: for 4 swarmlings, angleDiff is 20 and
                        // angleVariance is 90.
                        float angleDiff = 80 / swarmlingCount;
                        float angleVariance = 360 / swarmlingCount;
                        int goal = navPath_.getCurrentGoal();
                        for (int i = 0; i < swarmlingCount; ++i)
                        {
                            float angle = angleDiff + angleVariance * i + Math.RandomMgr.Instance.randFloatBetween(-angleDiff, angleDiff);
                            dist = Math.Vector2Util.RotateCopy(dist, angle);
                            // Swarmlings have no wave and cannot change; they head to the same
                            // goal and are knocked outward from the body.
                            Creature swarmling = spawningMgr.createCreature(null, CreatureType.SWARMLING,
                                swarmlingHp, 0.0f, false, pos_, goal);
                            swarmling.knockback(dist, false);
                        }
                    }
                }

                // Minions zombify only on a natural death, while leaders and bosses also zombify
                // at the base. The zombie spawns after 10 seconds with half the max HP and half
                // the base def, as the zombified type matching the subtype.
                if (canZombiefy_)
                {
                    if(natural || type_.subType_ == CreatureSubType.LEADER || type_.subType_ == CreatureSubType.BOSS)
                    {
                        float maxHp = hitObj_.getMaxHp() / 2.0f;
                        float def = hitObj_.getBaseDef() / 2.0f;
                        SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
                        CreatureType newCreatureType;
                        if(type_.subType_ == CreatureSubType.BOSS)
                        {
                            newCreatureType = CreatureType.ZOMBIEFIED_BOSS;
                        }
                        else if(type_.subType_ == CreatureSubType.LEADER)
                        {
                            newCreatureType = CreatureType.ZOMBIEFIED_LEADER;
                        }
                        else
                        {
                            newCreatureType = CreatureType.ZOMBIEFIED;
                        }
                        int goal = navPath_.getCurrentGoal();
                        spawningMgr.createDelayedCreature(10.0f, pos_, newCreatureType, maxHp, def, goal);
                    }
                }
            }

            // This runs on every call; parentWave_ is cleared so the wave is told of the death
            // once.
            if(parentWave_ != null)
            {
                parentWave_.removeChildCreature(this);
                parentWave_ = null;
            }
            if(worthPoints_)
            {
                GameMgr.Instance.getGameStats().addKill(type_);
            }
        }

        /// <summary>
        /// All the overloads reach onDeath(hitObj, true).
        /// </summary>
        private void onDeath()
        {
            onDeath(null, true);
        }

        private void onDeath(ITargetable hitObj)
        {
            onDeath(hitObj, true);
        }

        private void onDeath(ITargetable hitObj, bool triggered)
        {
            if (triggered)
            {
                // Energy drops at pos_, which deathCleanup has just set from the hit object.
                deathCleanup(true);
                if(worthPoints_)
                {
                    GameMap gameMap = GameMgr.Instance.getGameMap();
                    gameMap.createEnergy(pos_, type_.dropRate_);
                }
            }
        }

        #endregion

        #region Free impl

        /// <summary>
        /// Releases everything this unit owns and detaches it from its wave and power; gfxObj_ may
        /// already be null after death.
        /// </summary>
        public void free()
        {
            if(parentWave_ != null)
            {
                parentWave_.removeChildCreature(this);
                parentWave_ = null;
            }
            if(power_ != null)
            {
                power_.free();
                power_ = null;
            }
            zombifyIcon_.free();
            flyIcon_.free();
            immuneIcon_.free();
            hitObj_.free();
            shieldObj_.free();
            if (gfxObj_ != null)
            {
                gfxObj_.free();
            }
            navPath_.free();
            lifebar_.free();
        }

        #endregion
    }
}
