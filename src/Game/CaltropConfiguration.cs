/*
 * Builds the caltrop tower setup. Each tower's shooter fires at enemies inside the tower's own
 * grid cell, and every tower set up by this configuration uses the same cached projectile factory.
 * The factory is made from a cell-sized square shape, an instant behavior, a damage hit handler
 * and a fading death graphic. The constructor and the SetDamage loader callback build it in the
 * same steps, so a change to one must be copied to the other. The tower overlay is a cell outline
 * built once and cloned for each tower.
 */
using Collision;
using Gfx;
using Loading;
using Math;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    public class CaltropConfiguration : TowerConfiguration
    {
        /// <summary>
        /// Static scratch lists shared by all instances: each build adds one handler, passes the
        /// list to the factory and clears it, so they are empty between builds.
        /// </summary>
        private static readonly List<HitHandler> HitHandlers = new List<HitHandler>();
        private static readonly List<DeathHandler> DeathHandlers = new List<DeathHandler>();

        /// <summary>
        /// Attack delay handed to every TargetShooter that configure creates.
        /// </summary>
        private float delay_;
        private Color color_;
        /// <summary>
        /// Cell outline built lazily on the first getTowerOverlays call; callers only ever receive
        /// clones of it.
        /// </summary>
        private GraphicSceneObject overlay_;
        // Cached off object.
        private CombatProjectileFactory projFactory_;

        private CaltropConfiguration() : base() { }

        public CaltropConfiguration(float atkDelay, float dmg, Color color) : base()
        {
            delay_ = atkDelay;
            color_ = color;
            // Ceil snaps the negative half-cell up to a whole value. For example, with a half-cell
            // of 12.5 and a cell of 25, corner is -12 and the far edge is 13, so the square stays
            // one cell wide.
            var corner = Mathf.Ceil(-Game.HALF_GRID_CELL_SIZE);
            var x0 = corner;
            var x1 = corner + Game.GRID_CELL_SIZE;
            var y0 = x0;
            var y1 = x1;
            CollisionShape shape = new CollisionPoly(x0, x1, y0, y1);

            // Outline in color_ with width 1, filled with the same color at 0.25 alpha; the death
            // handler uses it as the graphic shown when a projectile dies.
            VectorArt art = new VectorArt(x0, x1, y0, y1, color_, 1f,
              ColorUtil.CreateColor(color_, 0.25f));

            Behavior behav = new BehaviorInstant();

            HitHandlers.Add(new HitHandlerDmg(dmg));

            DeathHandlers.Add(new DeathHandlerGfx(
              art, fadeOut: true, fadeOutTime: 0.5f,
              zGroup: ZGroup.PARTICLES, yOrdered: true));

            projFactory_ = new CombatProjectileFactory(shape, behav,
                HitHandlers, DeathHandlers);

            // The lists are static, so they must be emptied here or the next build would also pick
            // up these handlers.
            ListUtil.ClearAndFree(HitHandlers);
            ListUtil.ClearAndFree(DeathHandlers);

            // Released once the factory and death handler have been built from them.
            behav.free();
            art.free();
        }

        /// <summary>
        /// Loader entries default to a 0.5 delay, green and 2 damage. Delay and color are set
        /// through field-name strings that must match the fields. Damage instead rebuilds the whole
        /// factory through SetDamage.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableFloat.CreateInstance("Atk_Delay", 0.5f,
                LoadableUtil.SetVarByNameCallback<CaltropConfiguration,float>("delay_")));
            list.Add(LoadableColor.CreateInstance("GfxColor", Color.green,
                LoadableUtil.SetVarByNameCallback<CaltropConfiguration, Color>("color_")));
            list.Add(LoadableFloat.CreateInstance("Damage", 2f,
                SetDamage));
            return list;
        }
        
        /// <summary>
        /// Rebuilds the factory of target with the loaded damage, repeating the constructor's
        /// steps. It uses whatever color_ target holds at that moment; GfxColor is listed before
        /// Damage.
        /// </summary>
        private static void SetDamage(object target, float val)
        {
            CaltropConfiguration obj = target as CaltropConfiguration;
            var corner = Mathf.Ceil(-Game.HALF_GRID_CELL_SIZE);
            var x0 = corner;
            var x1 = corner + Game.GRID_CELL_SIZE;
            var y0 = x0;
            var y1 = x1;
            CollisionShape shape = new CollisionPoly(x0, x1, y0, y1);

            VectorArt art = new VectorArt(x0, x1, y0, y1, obj.color_, 1f,
              ColorUtil.CreateColor(obj.color_, 0.25f));

            Behavior behav = new BehaviorInstant();

            HitHandlers.Add(new HitHandlerDmg(val));

            DeathHandlers.Add(new DeathHandlerGfx(
              art, fadeOut: true, fadeOutTime: 0.5f,
              zGroup: ZGroup.PARTICLES, yOrdered: true));

            obj.projFactory_ = new CombatProjectileFactory(shape, behav,
                HitHandlers, DeathHandlers);

            ListUtil.ClearAndFree(HitHandlers);
            ListUtil.ClearAndFree(DeathHandlers);

            behav.free();
            art.free();
        }

        /// <summary>
        /// The targeter covers the tower's own cell, not scaled by the range stat.
        /// </summary>
        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos = tower.getPosition();
            CollisionShape collisionShape = tower.getCollisionShape();
            TargeterArea targeter = new TargeterArea(collisionShape,
              Team.ENEMY.flag_, scale: false);
            // Passes null art and 0f. The tower position is the firing origin, and every tower
            // gets the same projFactory_ instance.
            TargetShooter shooter = new TargetShooter(targeter,
              pos, projFactory_, delay_, null, 0f);
            addTowerTargeter(tower, targeter);
            addTowerShooter(tower, shooter);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
        {
            var res = new List<GraphicSceneObject>();
            // Built only once; the square is centred on the origin so moveTo can place each clone.
            if (overlay_ == null)
            {
                VectorArt art = new VectorArt(-Game.HALF_GRID_CELL_SIZE,
                  Game.HALF_GRID_CELL_SIZE,
                  -Game.HALF_GRID_CELL_SIZE,
                  Game.HALF_GRID_CELL_SIZE,
                  Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH,
                  Constants.TOWER_INNER_COLOR);
                overlay_ = new GraphicSceneObject(art,
                  SceneType.COMBAT, Vector2Util.ZERO, ZGroup.RANGE_OVERLAYS);
                art.free();
            }
            Vector2 pos = tower.getPosition();
            // Each call clones the outline so every tower gets its own object to move; stats are
            // ignored.
            GraphicSceneObject overlay = overlay_.Clone() as GraphicSceneObject;
            overlay.moveTo(pos);
            res.Add(overlay);
            return res;
        }

        /// <summary>
        /// Returns an empty list, so no overlay is shown for a bare position.
        /// </summary>
        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            var res = new List<GraphicSceneObject>();
            return res;
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            var ret = projFactory_.getDescriptions(stats);
            return ret;
        }
    }
}
