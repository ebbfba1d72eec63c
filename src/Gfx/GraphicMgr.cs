// Keeps the active graphic group and updates the subscribed graphic scene objects (those of other
// groups stay paused); owns the particle types, loaded from its data and looked up by name.
using System.Collections.Generic;
using Loading;

namespace Gfx {
    public class GraphicMgr : LoadableDataObject {
        public static readonly GraphicMgr Instance = new GraphicMgr();

        /// <summary>
        /// Scene objects take the group active when they subscribe; null between states.
        /// </summary>
        internal GraphicGroup activeGroup_;

        /// <summary>
        /// Empty head of the circular list of subscribed scene objects.
        /// </summary>
        private GraphicSceneObject sceneObjs_ = new GraphicSceneObject();
        private List<ParticleType> particleTypes_ = new List<ParticleType>();

        private GraphicMgr() {}

        /// <summary>
        /// Loaded before the other data (fonts excepted), whose particle systems name these types.
        /// </summary>
        private static int GetLoadPriority() {
            return 4;
        }

        private static List<Loadable> GetLoadables() {
            List<Loadable> loadables = new List<Loadable>();
            loadables.Add(LoadableList.CreateInstance<ParticleType>("ParticleTypes", new List<ParticleType>(),
                                                                    SetParticleTypes));
            return loadables;
        }

        private static void SetParticleTypes(object target, List<ParticleType> particleTypes) {
            Instance.particleTypes_ = particleTypes;
        }

        /// <summary>
        /// The type of that name, or null.
        /// </summary>
        public ParticleType getParticleType(string name) {
            foreach (ParticleType particleType in particleTypes_) {
                if (particleType.name_ == name) {
                    return particleType;
                }
            }
            return null;
        }

        /// <summary>
        /// A new list, which the caller may change.
        /// </summary>
        public List<string> getParticleTypeNames() {
            List<string> names = new List<string>();
            foreach (ParticleType particleType in particleTypes_) {
                names.Add(particleType.name_);
            }
            return names;
        }

        internal void subscribeSceneObj(GraphicSceneObject obj) {
            sceneObjs_.addBefore(obj);
        }

        internal void unsubcribleSceneObj(GraphicSceneObject obj) {
            obj.removeFromList();
        }

        /// <summary>
        /// Unpauses the graphics of the group and pauses all others.
        /// </summary>
        public void setGraphicGroup(GraphicGroup group) {
            activeGroup_ = group;
            for (GraphicSceneObject obj = sceneObjs_.next_; obj != sceneObjs_; obj = obj.next_) {
                if (obj.group_ == group) {
                    obj.unpauseGraphic();
                } else {
                    obj.pauseGraphic();
                }
            }
        }

        public void update(float elapsedTime) {
            // The next object is taken first, as an update may free (and unlink) this one.
            GraphicSceneObject obj = sceneObjs_.next_;
            while (obj != sceneObjs_) {
                GraphicSceneObject next = obj.next_;
                obj.update(elapsedTime);
                obj = next;
            }
        }
    }
}
