/*
 * Editor and loader value that holds a map chosen by name. param_ is the map file name, with an
 * empty string meaning no map. getValue and load each build a MapData from that name, and load
 * passes it to the callback given to init. The editor popup lists the .txt files found in the
 * Resources/Maps folder; that list is static, shared by all instances, and read from disk at most
 * once per five-second interval. JSON keeps only the name under "N" and the parameter under "P".
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Loading;
using Util;

namespace Game
{
    public class LoadableMapData : Loadable
    {
        /// <summary>
        /// Shared timer that limits how often the directory is scanned.
        /// </summary>
        private static TimeWatch TimeSinceUpdatedList;
        private static List<string> MapList = new List<string>();

        private const string INVALID_MAP_NAME = "";
        private const string MAP_ASSET_PATH = "Maps/";
        private const string MAP_DIRECTORY_PATH = "Resources/Maps/";

        /// <summary>
        /// Name of the selected map file without its extension; empty means none.
        /// </summary>
        protected string param_ = null;
        protected Action<object, MapData> loadCallback_ = null;

        public LoadableMapData() : base(string.Empty)
        {
        }

        public static LoadableMapData CreateInstance(string loadParamName,
                                                    MapData defaultVal,
                                                    Action<object, MapData> loadCallback)
        {
            var retval = new LoadableMapData();

            retval.init(loadParamName, defaultVal, loadCallback);
            
            return retval;
        }
        
        public void init(string loadParamName, MapData defaultVal, Action<object, MapData> loadCallback)
        {
            setName(loadParamName);
            // A null default is stored as an empty name, the same value the popup stores for its
            // placeholder entry.
            if (defaultVal == null)
            {
                param_ = string.Empty;
            } else
            {
                param_ = defaultVal.ToString();
            }
            loadCallback_ = loadCallback;
        }

        public override bool isDefault(Loadable defaultLoadable)
        {
            var loadable = (LoadableMapData)defaultLoadable;
            // Two values are equal when their map names match exactly.
            return param_.Equals(loadable.param_);
        }

        public override void load(object target, Loadable valueLoadable)
        {
            var loadable = (LoadableMapData)valueLoadable;
            // A new MapData is built from the other loadable's name and handed to this instance's
            // callback together with the target.
            loadCallback_(target, new MapData(loadable.param_));
        }

        override protected void doOnGUI()
        {
            var mapNames = getTextAssets();
            var index = mapNames.IndexOf(param_);
            // A name missing from the list, including the empty one, falls back to index 0, the
            // placeholder entry.
            if (index < 0)
            {
                index = 0;
            }

            EditorUtilWrapper.BeginHorizontal();
            index = EditorUtilWrapper.Popup(getName(),
                                            index,
                                            mapNames.ToArray(),
                                            GUILayout.MinWidth(EditorUtilWrapper.fieldWidth));
            EditorUtilWrapper.EndHorizontal();
            // Index 0 is the placeholder, so choosing it stores an empty name rather than the
            // placeholder text.
            if (index > 0)
            {
                param_ = mapNames[index];
            } else
            {
                param_ = string.Empty;
            }
        }

        private List<string> getTextAssets()
        {
            // The map files are read directly from the Maps directory to get around
            // Unity's resource loading file system cache, which could hold stale data.
            // The list is refreshed at most every 5 seconds to avoid potential
            // performance issues.
            if (TimeSinceUpdatedList == null)
            {
                TimeSinceUpdatedList = new TimeWatch();
                TimeSinceUpdatedList.start();
                UpdateMapList();
            }
            else if (TimeSinceUpdatedList.getTimeDelta() > 5.0) // Only load Map List from file periodically to prevent wasted I/O
            {
                TimeSinceUpdatedList.reset();
                TimeSinceUpdatedList.start();
                UpdateMapList();
            }

            // Callers get a copy, so the popup cannot change the shared list.
            return MapList == null ? new List<string>() : new List<string>(MapList);
        }
        
        private static void UpdateMapList()
        {
            MapList.Clear();

            // The placeholder always sits at index 0, ahead of the file names.
            MapList.Add("---Select Map From Maps Directory---");
            
            string[] filePaths = Directory.GetFiles(Application.dataPath + "/" + MAP_DIRECTORY_PATH);
            for(int i = 0, size = filePaths.Length; i < size; ++i)
            {
                var path = filePaths[i];
                string extension = Path.GetExtension(path);
                var mapName = Path.GetFileNameWithoutExtension(path);
                // Only .txt files are listed, without their extension, in the order
                // Directory.GetFiles returns them.
                if(extension == ".txt")
                {
                    MapList.Add(mapName);
                }
            }
        }

        public override object getValue()
        {
            if (param_ == String.Empty || param_ == null)
            {
                return null;
            }
            
            // A null or empty name gives null; any other name builds a new MapData on each call.
            return new MapData(param_);
        }

        /********
         * Json *
         ********/

        protected override JsonNode doToJson()
        {
            var node = Json.Create();
            node["N"] = getName();
            // A null name is written as an empty string.
            node["P"] = param_ == null ? String.Empty : param_;
            return node;
        }

        public static Loadable FromJson(JsonNode data, Boolean loadForEditor)
        {
            var retval = new LoadableMapData();
            retval.setName((string)data["N"]);
            // Only the name and the parameter are read back; loadForEditor is not used.
            retval.param_ = (string)data["P"];
            return retval;
        }
    }
}
