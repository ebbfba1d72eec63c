/*
 * Applies stat alterations to stat objects and reports what a team would receive inside an area.
 * Objects are kept both in a collision tree and in a circular list headed by a sentinel. update
 * walks the list and lets each object rebuild its stats, then adds the global alterers, and
 * finally adds the area alterers that collide with it. The private callbacks receive only the
 * alterer, so their target object, team and snapshot come from fields set just before each query.
 */
using System;
using System.Collections.Generic;

using Collision;

namespace Game
{
    public class StatMgr
    {
        /// <summary>
        /// Target of updateStatObject, set by addStatObject before its queries run.
        /// </summary>
        private StatObject statObj_;
        /// <summary>
        /// Read by updateStatSnapshot while getAreaStatSnapshot runs.
        /// </summary>
        private StatSnapshot statSnapshot_;

        private Team team_;

        /// <summary>
        /// Sentinel node holding no stats; an empty list links it to itself, so the loop in update
        /// never runs.
        /// </summary>
        private readonly StatObject statObjList_ = new StatObject();
        private readonly CollisionTree<StatObject> statObjs_ = new CollisionTree<StatObject>(false);

        private readonly CollisionTree<StatAlterer> statAlterers_ = new CollisionTree<StatAlterer>(false);
        private readonly List<StatAlterer> globalAlterers_ = new List<StatAlterer>();

        public StatMgr()
        {
        }

        public void update(float elapsedTime)
        {
            for(StatObject addedStatObj = statObjList_.sNext_; !ReferenceEquals(addedStatObj, statObjList_); addedStatObj = addedStatObj.sNext_)
            {
                // Rebuilding resets the object to its own modifiers first, so the alterations
                // below are applied once per frame rather than piling up.
                addedStatObj.update(elapsedTime);
                for(int i = 0, size = globalAlterers_.Count; i < size; ++i)
                {
                    StatAlterer statAlterer = globalAlterers_[i];
                    applyStatAlterations(statAlterer, addedStatObj);
                }
            }
            // Area alterers run after every listed object has been rebuilt.
            statAlterers_.onCollisionsBetween(statObjs_, applyStatAlterations);
        }

        private void applyStatAlterations(StatAlterer statAlterer, StatObject statObj)
        {
            // Team flags are bitmasks; a zero result means the alterer does not cover the object's
            // team.
            if((statAlterer.teams_ & statObj.team_.flag_) != 0)
            {
                for(int i = 0, size = statAlterer.statAlterations_.Count; i < size; ++i)
                {
                    StatAlteration statAlteration = statAlterer.statAlterations_[i];
                    StatModifier mod = statObj.stats_.statMods_[statAlteration.type_.val_];
                    // Additions sum and multipliers multiply: (+2, x1.5) then (+3, x2) give (+5,
                    // x3), so a base of 10 reads (10 + 5) * 3 = 45.
                    mod.mod_ += statAlteration.mod_.mod_;
                    mod.mul_ *= statAlteration.mod_.mul_;
                }
            }
        }

        public void addStatObject(StatObject statObj)
        {
            statObjs_.addObject(statObj);
            // Inserting before the sentinel appends at the tail, so update visits objects in
            // insertion order.
            statObjList_.addBefore(statObj);
            statObj_ = statObj;
            statAlterers_.onCollisionsWithObject(statObj, updateStatObject);
            for(int i = 0, size = globalAlterers_.Count; i < size; ++i)
            {
                StatAlterer statAlterer = globalAlterers_[i];
                updateStatObject(statAlterer);
            }
        }

        private void updateStatObject(StatAlterer statAlterer)
        {
            if((statAlterer.teams_ & statObj_.team_.flag_) != 0)
            {
                for(int i = 0, size = statAlterer.statAlterations_.Count; i < size; ++i)
                {
                    StatAlteration statAlteration = statAlterer.statAlterations_[i];
                    StatModifier mod = statObj_.stats_.statMods_[statAlteration.type_.val_];
                    mod.mod_ += statAlteration.mod_.mod_;
                    mod.mul_ *= statAlteration.mod_.mul_;
                }
            }
        }

        public void removeStatObject(StatObject statObj)
        {
            statObj.removeFromBroadphase();
            statObj.removeFromList();
        }

        public void addStatAlterer(StatAlterer statAlterer)
        {
            if(statAlterer.isGlobal_)
            {
                globalAlterers_.Add(statAlterer);
            }
            else
            {
                statAlterers_.addObject(statAlterer);
            }
            statAlterer.mgr_ = this;
        }

        public void removeStatAlterer(StatAlterer statAlterer)
        {
            if(statAlterer.isGlobal_)
            {
                int idx = globalAlterers_.IndexOf(statAlterer);
                if(idx >= 0)
                {
                    // Swap-removal does not keep the order of global alterers; an alterer that is
                    // not found is ignored.
                    NavPathUtil.RemoveAtWithLastSwap(globalAlterers_, idx);
                }
            }
            else
            {
                statAlterer.removeFromBroadphase();
            }
        }

        public StatSnapshot getAreaStatSnapshot(CollisionShape area, Team team)
        {
            // A fresh snapshot starts at identity values, so with no matching alterer each stat
            // reads as its base value.
            statSnapshot_ = new StatSnapshot();
            team_ = team;
            statAlterers_.onCollisions(area, updateStatSnapshot);
            for(int i = 0, size = globalAlterers_.Count; i < size; ++i)
            {
                StatAlterer statAlterer = globalAlterers_[i];
                updateStatSnapshot(statAlterer);
            }
            return statSnapshot_;
        }

        private void updateStatSnapshot(StatAlterer statAlterer)
        {
            if((statAlterer.teams_ & team_.flag_) != 0)
            {
                for(int i = 0, size = statAlterer.statAlterations_.Count; i < size; ++i)
                {
                    StatAlteration statAlteration = statAlterer.statAlterations_[i];
                    StatModifier mod = statSnapshot_.statMods_[statAlteration.type_.val_];
                    mod.mod_ += statAlteration.mod_.mod_;
                    mod.mul_ *= statAlteration.mod_.mul_;
                }
            }
        }
    }
}
