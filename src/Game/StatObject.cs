/*
 * A collidable, team-owned holder of stats that also links into a circular doubly linked list. Its
 * own modifiers sit in mods_, and update rebuilds stats_ from them so that outside alterations can
 * be added on top each frame. Readers compute (base + mod) * mul from stats_.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Collision;
using Util;

namespace Game
{
    public class StatObject : CollidableObject<StatObject>, IStat
    {
        internal StatObject sPrev_;
        /// <summary>
        /// A detached node links to itself on both sides, which removeFromList restores after
        /// unlinking.
        /// </summary>
        internal StatObject sNext_;

        internal Team team_;

        internal StatSnapshot stats_ = new StatSnapshot();
        /// <summary>
        /// Removed entries become null instead of being taken out, so the indices handed out by
        /// addModifier stay valid.
        /// </summary>
        internal List<StatAlteration> mods_ = new List<StatAlteration>();

        public StatObject(Team team, CollisionShape shape)
            : base(shape)
        {
            team_ = team;
            sPrev_ = this;
            sNext_ = this;
        }

        public StatObject()
            : base(CollisionPoint.ZERO)
        {
            sPrev_ = this;
            sNext_ = this;
        }

        internal void removeFromList()
        {
            sPrev_.sNext_ = sNext_;
            sNext_.sPrev_ = sPrev_;
            sPrev_ = this;
            sNext_ = this;
        }

        internal void addAfter(StatObject o)
        {
            o.sNext_ = sNext_;
            o.sPrev_ = this;
            sNext_.sPrev_ = o;
            sNext_ = o;
        }

        /// <summary>
        /// Inserts o just before this node; called on a list's sentinel, this appends o at the
        /// tail.
        /// </summary>
        internal void addBefore(StatObject o)
        {
            o.sNext_ = this;
            o.sPrev_ = sPrev_;
            sPrev_.sNext_ = o;
            sPrev_ = o;
        }

        internal void update(float elapsedTime)
        {
            // Resetting first stops values from growing each frame; null slots left by removed
            // modifiers are skipped.
            stats_.reset();
            for(int i = 0, size = mods_.Count; i < size; ++i)
            {
                StatAlteration mod = mods_[i];
                if(mod == null)
                {
                    continue;
                }
                StatModifier statMod = stats_.statMods_[mod.type_.val_];
                statMod.mod_ += mod.mod_.mod_;
                statMod.mul_ *= mod.mod_.mul_;
            }
        }

        public Team getTeam()
        {
            return team_;
        }

        public float getValue(StatType type)
        {
            // A base value of 1 makes the result a factor: with mod 0.5 and mul 2 it returns (1 +
            // 0.5) * 2 = 3.
            return getValue(type, 1);
        }

        public float getValue(StatType type, float baseValue)
        {
            StatModifier mod = stats_.statMods_[type.val_];
            float mul = mod.mul_;
            float value = (baseValue + mod.mod_) * mul;

            return value;
        }

        public StatSnapshot getSnapshot()
        {
            StatSnapshot snapshot = stats_.Clone() as StatSnapshot;
            return snapshot;
        }

        public int addModifier(StatType type, StatModifier mod)
        {
            StatAlteration newMod = new StatAlteration(type, mod);
            // The first free slot is reused, so after removing id 1 out of ids 0 to 2, the next
            // call returns 1 again.
            int idx = mods_.IndexOf(null);
            if(idx >= 0)
            {
                mods_[idx] = newMod;
            }
            else
            {
                idx = mods_.Count;
                mods_.Add(newMod);
            }
            return idx;
        }

        public void updateModifier(int id, StatModifier mod)
        {
            StatAlteration changeMod = mods_[id];
            changeMod.mod_.mod_ = mod.mod_;
            changeMod.mod_.mul_ = mod.mul_;
        }

        public void removeModifier(int id)
        {
            StatAlteration removeMod = mods_[id];
            mods_[id] = null;
        }

        public override void free()
        {
            base.free();
            removeFromList();
            mods_.Clear();
        }
    }
}
