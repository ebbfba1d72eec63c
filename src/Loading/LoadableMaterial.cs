using UnityEngine;

using System;

using Util;

namespace Loading
{
    /// <summary>
    /// Stores a material as an asset path, so the saved form holds a path string rather than an
    /// object reference.
    /// </summary>
    public class LoadableMaterial : Loadable
    {
        // Content to load and display
        protected string param_;
        /// <summary>
        /// Empty string means no material; getValue returns null for both null and empty paths.
        /// </summary>
        protected Action<object, Material> loadCallback_;

        // GUI variable to allow for users to change and observe without updating JSON
        private Material guiMaterial_;

        protected LoadableMaterial() : base(string.Empty)
        {}

        public static LoadableMaterial CreateInstance(string loadParamName, Material defaultVal, Action<object, Material> loadCallback)
        {
            return new LoadableMaterial()
            {
                name_ = loadParamName,
                param_ = defaultVal == null ? string.Empty : EditorUtilWrapper.GetAssetPath(defaultVal),
                loadCallback_ = loadCallback,
            };
        }

        public override bool isDefault(Loadable defaultLoadable)
        {
            LoadableMaterial lCasted = (LoadableMaterial)defaultLoadable;
            return param_ == lCasted.param_;
        }

        /// <summary>
        /// Loads from the other loadable's path, not this one's; this loadable supplies only the
        /// callback.
        /// </summary>
        public override void load(object target, Loadable valueLoadable)
        {
            LoadableMaterial assetLoadable = (LoadableMaterial)valueLoadable;
            loadCallback_(target, EditorUtilWrapper.LoadAssetAtPath<Material>(assetLoadable.param_));
        }
        
        public override object getValue()
        {
            if (param_ == null || param_ == string.Empty)
            {
                return null;
            }

            return EditorUtilWrapper.LoadAssetAtPath<Material>(param_);
        }

        /// <summary>
        /// An asset that no longer exists at the stored path clears the path, so a missing asset is
        /// shown as empty.
        /// </summary>
        protected override void doOnGUI()
        {
            // Ensure material is loaded in
            if (guiMaterial_ == null && (param_ != null && param_ != string.Empty))
            {
                guiMaterial_ = EditorUtilWrapper.LoadAssetAtPath<Material>(param_);
                if (guiMaterial_ == null)
                {
                    // if GUI value does not exist, Do not display seemingly random file
                    param_ = string.Empty;
                }
            }

            EditorUtilWrapper.BeginHorizontal();
            
            // Show label
            EditorUtilWrapper.IndentedPrefixLabel(name_);

            EditorUtilWrapper.BeginTempIndent();

            // Show and manipulate GUI's material
            guiMaterial_ = EditorUtilWrapper.ObjectField(
                guiMaterial_, typeof(Material), 
                false, // do not allow input of objects from the Unity Scene
                new GUILayoutOption[] { }) as Material;

            EditorUtilWrapper.EndTempIndent();

            // When the content is changed, update the function object to represent the change
            if (GUI.changed)
            {
                param_ = (guiMaterial_ == null) ? string.Empty : EditorUtilWrapper.GetAssetPath(guiMaterial_);
            }

            EditorUtilWrapper.EndHorizontal();
        }

        protected override JsonNode doToJson()
        {
            JsonNode data = Json.Create();
            data["N"] = name_;
            data["P"] = param_ == null ? string.Empty : param_;

            return data;
        }

        /// <summary>
        /// The callback is not stored in JSON, so load() on an instance read back from JSON would
        /// find it null; use such an instance only as the value source.
        /// </summary>
        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            return new LoadableMaterial()
            {
                name_ = (string)data["N"],
                param_ = (string)data["P"],
            };
        }
    }
}
