// A composite graphic whose loadable form is a list of parts, each a GraphicAssemblyInfo
// (Loadable.GraphicAssemblyInfo.cs): a graphic with its offset, scale, angle, alpha, time ratio and tint.
using System.Collections.Generic;
using Loading;

namespace Gfx {
    public class GraphicAssembly : Graphic {
        public GraphicAssembly() : base(new List<Graphic>()) {}

        private GraphicAssembly(GraphicAssembly o) : base(o) {}

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadableParams = new List<Loadable>();
            loadableParams.Add(LoadableList.CreateInstance<GraphicAssemblyInfo>("Graphics",
                                                                               new List<GraphicAssemblyInfo>(),
                                                                               SetGraphics));
            return loadableParams;
        }

        /// <summary>
        /// Each part's graphic, already placed by its info, is added (as a copy) and freed.
        /// </summary>
        private static void SetGraphics(object target, List<GraphicAssemblyInfo> infos) {
            GraphicAssembly assembly = target as GraphicAssembly;
            foreach (GraphicAssemblyInfo info in infos) {
                assembly.addGraphic(info.gfx_);
                info.gfx_.free();
            }
        }

        public override System.Object Clone() {
            return new GraphicAssembly(this);
        }
    }
}
