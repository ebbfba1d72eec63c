namespace Game {
    using Gfx;
    using Util;
    using UnityEngine;
    using Scene;

    /// <summary>
    ///Small effects that animate, onetime, such as getting hit
    public class EffectAnimation : IUpdatedConditional, IFreeable {
        /// <summary>
        /// Registers for the creature's death so the effect can stop following it. free removes the
        /// listener only while the creature is still held.
        /// </summary>
        public EffectAnimation(Creature creatureRef, Graphic effect) {
            this.creatureRef_ = creatureRef;
            this.creatureRef_.hitObj_.addDeathListener(onCreatureDeath);
            creaturePos_.x = creatureRef_.pos_.x;
            creaturePos_.y = creatureRef_.pos_.y;

            // The depth is fixed at the creature's y position at creation time. Later moves change
            // only the position, not the draw order.
            gfxObj_ = new GraphicSceneObject(effect, SceneType.COMBAT, creaturePos_, ZGroup.PARTICLES, creaturePos_.y);            
            gfxObj_.finish();
            SceneMgr.Instance.addSceneObject(gfxObj_);
        }

        public void update(float elapsedTime) {
            // After death the creature reference is null, and the effect keeps showing at the last
            // stored position.
            if ( creatureRef_ != null ) {
                creaturePos_ = creatureRef_.pos_;
            }

            //This assumes that class is added to ZGroup.PARTICLES and Y-Depth is set to the position at construction time
            gfxObj_.moveTo(creaturePos_);
        }

        public bool doneUpdating() {
            return gfxObj_.isFinished();
        }

/// <summary>
///Store last position
        public void onCreatureDeath(ITargetable hitObj, bool triggered) {
            if ( triggered ) {
                creaturePos_ = creatureRef_.pos_;
            }
            creatureRef_ = null;
        }

/// <summary>
/// The graphic is freed whether or not the creature died first.
/// </summary>
public void free() {
            if ( creatureRef_ != null ) {
                creatureRef_.hitObj_.removeDeathListener(onCreatureDeath);
            }
            gfxObj_.free();            
        }

#region variables

        Creature creatureRef_;
        Vector2 creaturePos_;
        GraphicSceneObject gfxObj_;
#endregion variables
    }
}
