/*
 * Exposes five fonts through static read-only properties whose backing fields are filled in by
 * load callbacks. GetLoadables returns one LoadableFont per font, each paired with a callback that
 * sets the static field named by its string, and GetLoadPriority returns a fixed value of 5. Until
 * a callback has stored a font, its property returns null, the default for a static reference
 * field.
 */
using System.Collections.Generic;

using UnityEngine;

using Loading;

namespace Gfx {
    public class FontMgr : LoadableDataObject {

        private static Font DroidFont;
        private static Font DroidBoldFont;
        private static Font DroidMonoFont;
        private static Font ReckenerFont;
        private static Font ReckenerBoldFont;

        /// <summary>
        /// Private so that no instance can be made outside the class; every member is static.
        /// </summary>
        private FontMgr() { }

        private static int GetLoadPriority() {
            return 5;
        }

        private static List<Loadable> GetLoadables() {
            List<Loadable> loadables = new List<Loadable>();

            // Each string given to SetVarByNameCallback matches a private field declared above, so
            // renaming a field means changing its string too.
            loadables.Add(LoadableFont.CreateInstance("DroidFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("DroidFont")));
            loadables.Add(LoadableFont.CreateInstance("DroidBoldFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("DroidBoldFont")));
            loadables.Add(LoadableFont.CreateInstance("DroidMonoFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("DroidMonoFont")));
            loadables.Add(LoadableFont.CreateInstance("ReckenerFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("ReckenerFont")));
            loadables.Add(LoadableFont.CreateInstance("ReckenerBoldFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("ReckenerBoldFont")));

            return loadables;
        }

        public static Font DROID {
            get {
                return DroidFont;
            }
        }

        public static Font DROID_BOLD {
            get {
                return DroidBoldFont;
            }
        }

        public static Font DROID_MONO {
            get {
                return DroidMonoFont;
            }
        }

        public static Font RECKENER {
            get {
                return ReckenerFont;
            }
        }

        public static Font RECKENER_BOLD {
            get {
                return ReckenerBoldFont;
            }
        }
    }
}
