/*
 * Wraps a SoundObj as a loadable parameter. It draws an editor field for its AudioClip and
 * serialises to JSON as the name under "N" and the clip's asset path under "P". FromJson reverses
 * this, leaving the clip null when the path is empty.
 */
using System;
using UnityEngine;
using Loading;
using Util;

namespace Sound
{
	public class LoadableSoundObj : LoadableParam<SoundObj>
	{
		public LoadableSoundObj() {}

		public static LoadableSoundObj CreateInstance(string loadParamName, SoundObj defaultVal,
		                                              Action<object, SoundObj> loadCallback)
		{
			// A null default becomes an empty SoundObj, so param_ starts non-null.
			if (defaultVal == null)
			{
				defaultVal = new SoundObj();
			}
			LoadableSoundObj ret = new LoadableSoundObj();
			ret.init(loadParamName, defaultVal, loadCallback);

			return ret;
		}

		protected override void doOnGUI()
		{
			EditorUtilWrapper.BeginHorizontal();
			{
				EditorUtilWrapper.IndentedPrefixLabel(this.getName());
				EditorUtilWrapper.BeginTempIndent();
				param_.snd_ = EditorUtilWrapper.ObjectField(param_.snd_, typeof(AudioClip), false) as AudioClip;
				EditorUtilWrapper.EndTempIndent();
			}
			EditorUtilWrapper.EndHorizontal();
		}
		protected override JsonNode doToJson()
		{
			// special handling for null
			JsonNode ret = Json.Create();
			ret["N"] = this.getName();
			// A null param_ writes an empty path, which FromJson reads back as no clip.
			ret["P"] = param_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath(param_.snd_);
			return ret;
		}
		public static Loadable FromJson(JsonNode data, bool loadForEditor)
		{
			LoadableSoundObj ret = new LoadableSoundObj();
			ret.param_ = new SoundObj();
			ret.setName(data["N"]);
			string clipPath = data["P"];
			// An empty path skips asset loading and leaves snd_ null.
			if (clipPath != string.Empty)
			{
				ret.param_.snd_ = EditorUtilWrapper.LoadAssetAtPath<AudioClip>(clipPath);
			}
			return ret;
		}
	}
}
