// The groups graphic scene objects belong to; GraphicMgr pauses the graphics of every group but the
// active one.
using Util;

namespace Gfx {
    public class GraphicGroup : CustomEnum<GraphicGroup> {
        public static readonly GraphicGroup MAIN_MENU = new GraphicGroup("MAIN_MENU");
        public static readonly GraphicGroup WORLD_MAP = new GraphicGroup("WORLD_MAP");
        public static readonly GraphicGroup WIFI = new GraphicGroup("WIFI");
        public static readonly GraphicGroup RESEARCH = new GraphicGroup("RESEARCH");
        public static readonly GraphicGroup GAMEPLAY = new GraphicGroup("GAMEPLAY");
        public static readonly GraphicGroup PAUSE = new GraphicGroup("PAUSE");

        public GraphicGroup(string name) : base(name) {}
    }
}
