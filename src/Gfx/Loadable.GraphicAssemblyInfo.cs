namespace Gfx {
using System;
using System.Collections.Generic;
using Util;
using UnityEngine;
using Loading;
using Math;
using Object=System.Object;

public class GraphicAssemblyInfo {
	
	internal Graphic gfx_ = null;
	
	private GraphicAssemblyInfo() {}
	
	private static List<Loadable> GetLoadableParams() {
		List<Loadable> loadParamList = new List<Loadable>();

		Loadable loadParam;
		loadParam = LoadableObject.CreateInstance<Graphic> ("Graphic", LoadableUtil.SetVarByNameCallback<GraphicAssemblyInfo, Graphic>("gfx_"));
		loadParamList.Add(loadParam);
	
		loadParam = LoadableVector2.CreateInstance ("Offset", Vector2Util.ZERO, SetPos);
		loadParamList.Add(loadParam);
		loadParam = LoadableFloat.CreateInstance ("Scale", 1, SetScale);
		loadParamList.Add(loadParam);
		loadParam = LoadableFloat.CreateInstance ("Angle", 0, SetAngle);
		loadParamList.Add(loadParam);
		loadParam = LoadableFloat.CreateInstance ("Alpha", 1, SetAlpha);
		loadParamList.Add(loadParam);
		loadParam = LoadableFloat.CreateInstance ("TimeRatio", 1, SetTimeRatio);
		loadParamList.Add(loadParam);

		loadParam = LoadableColor.CreateInstance ("TintColor", ColorUtil.CLEAR, SetColorTint);
		loadParamList.Add(loadParam);
		
		return loadParamList;
	}
	
	private static void SetPos(Object target, Vector2 pos) {
		GraphicAssemblyInfo gfxInfo = target as GraphicAssemblyInfo;
		gfxInfo.gfx_.moveTo(pos);
	}
	private static void SetScale(Object target, float scale) {
		GraphicAssemblyInfo gfxInfo = target as GraphicAssemblyInfo;
		gfxInfo.gfx_.setScale(scale);
	}
	private static void SetAngle(Object target, float angle) {
		GraphicAssemblyInfo gfxInfo = target as GraphicAssemblyInfo;
		gfxInfo.gfx_.setOrientation(angle);
	}
	private static void SetAlpha(Object target, float alpha) {
		GraphicAssemblyInfo gfxInfo = target as GraphicAssemblyInfo;
		gfxInfo.gfx_.setAlpha(alpha);
	}
	private static void SetTimeRatio(Object target, float timeRatio) {
		GraphicAssemblyInfo gfxInfo = target as GraphicAssemblyInfo;
		gfxInfo.gfx_.setTimeRatio(timeRatio);
	}

	private static void SetColorTint(Object target, Color colorTint) {
		if (colorTint.a > 0.000001f) {
			GraphicAssemblyInfo gfxInfo = target as GraphicAssemblyInfo;
			gfxInfo.gfx_.setColor(colorTint);
		}
	}
}
	
public class LoadableFont : LoadableParam<Font> {
    public LoadableFont() {}
    public static LoadableFont CreateInstance(string loadParamName, Font defaultVal, System.Action<Object,Font> loadCallback ) {
        if (defaultVal == null) {
            defaultVal = new Font();
        }
        LoadableFont loadableFont = new LoadableFont();
        loadableFont.init(loadParamName, defaultVal, loadCallback);
        return loadableFont;
    }
    
    override protected void doOnGUI() {
        EditorUtilWrapper.BeginHorizontal();
        EditorUtilWrapper.IndentedPrefixLabel(getName());
        EditorUtilWrapper.BeginTempIndent();
        param_ = EditorUtilWrapper.ObjectField(param_, typeof(Font), false) as Font;
        EditorUtilWrapper.EndTempIndent();
        EditorUtilWrapper.EndHorizontal();
    }

    override protected JsonNode doToJson() {
        JsonNode jsonData = Json.Create();
        jsonData["N"] = getName();
        jsonData["P"] = (param_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath(param_));
        return jsonData;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor) {
        LoadableFont loadable = new LoadableFont();
        loadable.param_ = new Font();
        string assetPath = data["P"];
        if (assetPath != null  && assetPath != string.Empty) {
            loadable.param_ = EditorUtilWrapper.LoadAssetAtPath<Font>(assetPath);
        }
        loadable.setName((string)data["N"]);
        return loadable;
    }
}
public class LoadableParticleTypeName : Loadable {
    private string param_;
    protected System.Action<Object,string> loadCallback_;
    
    public LoadableParticleTypeName() : base(string.Empty) {}
    public static LoadableParticleTypeName CreateInstance(string loadParamName, string defaultVal, System.Action<Object,string> loadCallback ) {
        LoadableParticleTypeName loadableParticleTypeName = new LoadableParticleTypeName();
        loadableParticleTypeName.init(loadParamName, (defaultVal == null ? string.Empty : defaultVal), loadCallback);
        return loadableParticleTypeName;
    }
    public void init(string loadParamName, string defaultVal, System.Action<Object,string> loadCallback) {
        setName(loadParamName);
        param_ = defaultVal;
        loadCallback_ = loadCallback;
    }
    
    public override bool isDefault(Loadable defaultLoadable) {
        LoadableParticleTypeName defaultV = (LoadableParticleTypeName)defaultLoadable;
        return param_.Equals(defaultV.param_);
    }
    public override void load(System.Object target, Loadable valueLoadable) {
        LoadableParticleTypeName v = (LoadableParticleTypeName)valueLoadable;
        loadCallback_(target, v.param_);
    }
    
    

    override protected void doOnGUI() {
        EditorUtilWrapper.BeginHorizontal();

        List<string> names = GraphicMgr.Instance.getParticleTypeNames();
        names.Insert(0, "---Select Particle Type---");
        int nameSelectedIndex = names.IndexOf(param_);
        if (nameSelectedIndex < 0) {
            nameSelectedIndex = 0;
        }
        
        EditorUtilWrapper.BeginHorizontal();
        EditorUtilWrapper.IndentedPrefixLabel(getName());
        EditorUtilWrapper.BeginTempIndent();
        nameSelectedIndex = EditorUtilWrapper.Popup(nameSelectedIndex, names.ToArray());
        EditorUtilWrapper.EndTempIndent();
        EditorUtilWrapper.EndHorizontal();

        if (nameSelectedIndex > 0) {
            param_ = names[nameSelectedIndex];
        }
        else {
            param_ = string.Empty;
        }
        EditorUtilWrapper.EndHorizontal();
    }
    public override object getValue() {
        return param_;
    }
    
    override protected JsonNode doToJson() {
        JsonNode jsonData = Json.Create();
        jsonData["N"] = getName();
        jsonData["P"] = param_;
        return jsonData;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor) {
        LoadableParticleTypeName loadable = new LoadableParticleTypeName();
        loadable.setName(data["N"]);
        loadable.param_ = data["P"];
        return loadable;
    }
}

public class LoadableResDependentGameObject : Loadable {
    
    protected string lowParam_; //initial value: Empty
    protected string highParam_; //initial value: Empty
    protected System.Action<Object,UnityEngine.GameObject> loadCallback_;
    
    protected LoadableResDependentGameObject() : base(string.Empty) {}
    public static LoadableResDependentGameObject CreateInstance(string loadParamName, System.Action<Object, UnityEngine.GameObject> loadCallback ) {
        LoadableResDependentGameObject instance = new LoadableResDependentGameObject();
        instance.setName(loadParamName);
        instance.highParam_ = string.Empty;
        instance.lowParam_ = string.Empty;
        instance.loadCallback_ = loadCallback;
        return instance;
    }
    
    public override bool isDefault(Loadable defaultLoadable) {
        return (lowParam_ == string.Empty && highParam_ == string.Empty); //no need to fall back on default, return true if there's no path available
    }
    public override void load(System.Object target, Loadable valueLoadable) {
        LoadableResDependentGameObject v = (LoadableResDependentGameObject)valueLoadable;
        loadCallback_(target, (UnityEngine.GameObject)v.getValue());
    }
    public override object getValue() {
        if (ResDependentConstants.IsHighRes()) {
            if (highParam_ == null || highParam_ == string.Empty) {
                return null;
            }
            return EditorUtilWrapper.LoadAssetAtPath<UnityEngine.GameObject>(highParam_);
        }
        else {
            if (lowParam_ == null || lowParam_ == string.Empty) {
                return null;
            }
            return EditorUtilWrapper.LoadAssetAtPath<UnityEngine.GameObject>(lowParam_);
        }
    }
    
    protected override void doOnGUI() {
        
        initGuiGameObjects();
        
        EditorUtilWrapper.BeginHorizontal();
        EditorUtilWrapper.IndentedPrefixLabel(getName());
        
        UnityEngine.GUIContent lowText = new UnityEngine.GUIContent("Low");
        UnityEngine.GUIContent highText = new UnityEngine.GUIContent("High");

        EditorUtilWrapper.BeginTempIndent();
        EditorUtilWrapper.LabelField(lowText, GUILayout.Width(UnityEngine.GUI.skin.label.CalcSize(lowText).x));
        lowGuiGameObject_ = EditorUtilWrapper.ObjectField(lowGuiGameObject_, typeof(UnityEngine.GameObject), false, GUILayout.ExpandWidth(true)) as UnityEngine.GameObject;
        EditorUtilWrapper.LabelField(highText, GUILayout.Width(UnityEngine.GUI.skin.label.CalcSize(highText).x));
        highGuiGameObject_ = EditorUtilWrapper.ObjectField(highGuiGameObject_, typeof(UnityEngine.GameObject), false, GUILayout.ExpandWidth(true)) as UnityEngine.GameObject;
        if (UnityEngine.GUI.changed) {
            lowParam_ = (lowGuiGameObject_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath(lowGuiGameObject_));
            highParam_ = (highGuiGameObject_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath(highGuiGameObject_));
        }
        EditorUtilWrapper.EndTempIndent();
        EditorUtilWrapper.EndHorizontal();
    }
    UnityEngine.GameObject lowGuiGameObject_;
    UnityEngine.GameObject highGuiGameObject_;
    private void initGuiGameObjects() {
        if (lowGuiGameObject_ == null && lowParam_ != null && lowParam_ != string.Empty) {
            lowGuiGameObject_ = EditorUtilWrapper.LoadAssetAtPath<UnityEngine.GameObject>(lowParam_);
            if (lowGuiGameObject_ == null) {
                lowParam_ = string.Empty;
            }
        }
        if (highGuiGameObject_ == null && highParam_ != null && highParam_ != string.Empty) {
            highGuiGameObject_ = EditorUtilWrapper.LoadAssetAtPath<UnityEngine.GameObject>(highParam_);
            if (highGuiGameObject_ == null) {
                highParam_ = string.Empty;
            }
        }
    }
    
    override protected JsonNode doToJson() {
        JsonNode jsonData = Json.Create();
        jsonData["N"] = getName();
        jsonData[ResDependentConstants.LOW_PARAM_KEY] = (lowParam_ == null ? string.Empty : lowParam_);
        jsonData[ResDependentConstants.HIGH_PARAM_KEY] = (highParam_ == null ? string.Empty : highParam_);
        return jsonData;
    }
    
    public static Loadable FromJson(JsonNode data, bool loadForEditor) {
        LoadableResDependentGameObject loadable = new LoadableResDependentGameObject();
        loadable.setName((string)data["N"]);
        loadable.lowParam_ = (string)data[ResDependentConstants.LOW_PARAM_KEY];
        loadable.highParam_ = (string)data[ResDependentConstants.HIGH_PARAM_KEY];
        return loadable;
    }
}
public class LoadableResDependentSprite : Loadable {
    
    protected string lowParam_; //initial value: Empty
    protected string highParam_; //initial value: Empty
    protected System.Action<Object,UnityEngine.Sprite> loadCallback_;
    
    protected LoadableResDependentSprite() : base(string.Empty) {}
    public static LoadableResDependentSprite CreateInstance(string loadParamName, System.Action<Object, UnityEngine.Sprite> loadCallback ) {
        LoadableResDependentSprite instance = new LoadableResDependentSprite();
        instance.setName(loadParamName);
        instance.highParam_ = string.Empty;
        instance.lowParam_ = string.Empty;
        instance.loadCallback_ = loadCallback;
        return instance;
    }
    
    public override bool isDefault(Loadable defaultLoadable) {
        return (lowParam_ == string.Empty && highParam_ == string.Empty); //no need to fall back on default, return true if there's no path available
    }
    public override void load(System.Object target, Loadable valueLoadable) {
        LoadableResDependentSprite v = (LoadableResDependentSprite)valueLoadable;
        loadCallback_(target, (UnityEngine.Sprite)v.getValue());
    }
    public override object getValue () {
        if (ResDependentConstants.IsHighRes()) {
            if (highParam_ == null || highParam_ == string.Empty) {
                return null;
            }
            return EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Sprite>(highParam_);
        }
        else {
            if (lowParam_ == null || lowParam_ == string.Empty) {
                return null;
            }
            return EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Sprite>(lowParam_);
        }
    }

    protected override void doOnGUI() {
        
        initGuiSprites();
        
        EditorUtilWrapper.BeginHorizontal();
        EditorUtilWrapper.IndentedPrefixLabel(getName());
        
        UnityEngine.GUIContent lowText = new UnityEngine.GUIContent("Low");
        UnityEngine.GUIContent highText = new UnityEngine.GUIContent("High");

        EditorUtilWrapper.BeginTempIndent();
        EditorUtilWrapper.LabelField(lowText, GUILayout.Width(UnityEngine.GUI.skin.label.CalcSize(lowText).x));
        lowGuiSprite_ = EditorUtilWrapper.ObjectField(lowGuiSprite_, typeof(UnityEngine.Sprite), false, GUILayout.ExpandWidth(true)) as UnityEngine.Sprite;
        EditorUtilWrapper.LabelField(highText, GUILayout.Width(UnityEngine.GUI.skin.label.CalcSize(highText).x));
        highGuiSprite_ = EditorUtilWrapper.ObjectField(highGuiSprite_, typeof(UnityEngine.Sprite), false, GUILayout.ExpandWidth(true)) as UnityEngine.Sprite;
        if (UnityEngine.GUI.changed) {
            lowParam_ = (lowGuiSprite_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath(lowGuiSprite_));
            highParam_ = (highGuiSprite_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath(highGuiSprite_));
        }
        EditorUtilWrapper.EndTempIndent();
        EditorUtilWrapper.EndHorizontal();
    }
    UnityEngine.Sprite lowGuiSprite_;
    UnityEngine.Sprite highGuiSprite_;
    private void initGuiSprites() {
        if (lowGuiSprite_ == null && lowParam_ != null && lowParam_ != string.Empty) {
            lowGuiSprite_ = EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Sprite>(lowParam_);
            if (lowGuiSprite_ == null) {
                lowParam_ = string.Empty;
            }
        }
        if (highGuiSprite_ == null && highParam_ != null && highParam_ != string.Empty) { 
            highGuiSprite_ = EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Sprite>(highParam_);
            if (highGuiSprite_ == null) {
                highParam_ = string.Empty;
            }
        }
    }
    
    override protected JsonNode doToJson() {
        JsonNode jsonData = Json.Create();
        jsonData["N"] = getName();
        jsonData[ResDependentConstants.LOW_PARAM_KEY] = (lowParam_ == null ? string.Empty : lowParam_);
        jsonData[ResDependentConstants.HIGH_PARAM_KEY] = (highParam_ == null ? string.Empty : highParam_);
        return jsonData;
    }
    
    public static Loadable FromJson(JsonNode data, bool loadForEditor) {
        LoadableResDependentSprite loadable = new LoadableResDependentSprite();
        loadable.setName((string)data["N"]);
        loadable.lowParam_ = (string)data[ResDependentConstants.LOW_PARAM_KEY];
        loadable.highParam_ = (string)data[ResDependentConstants.HIGH_PARAM_KEY];
        return loadable;
    }
}

public static class ResDependentConstants {
	public const int HIGH_RES_HEIGHT = 750; //if the res adapted graphic height is >= 750(varies from 800 to 900) then use HD graphics
	public const string LOW_PARAM_KEY = "LP";
    public const string HIGH_PARAM_KEY = "HP";
    
    public static bool IsLowRes() {
        return Mathf.Min(Screen.height, Screen.width) < HIGH_RES_HEIGHT;
    }
    public static bool IsHighRes() {
        return Mathf.Min(Screen.height, Screen.width) >= HIGH_RES_HEIGHT;
    }
}

public abstract class VectorArtDefinition {

	public VectorArtDefinition() {}
	internal abstract void define(VectorArt vectorArt);
}

public class VectorArtDefinitionCircle : VectorArtDefinition {
	private float r_;
	private Vector2 pos_;
	private Color bColor_;
	private float bWidth_;
	private Color fColor_;
	
	private VectorArtDefinitionCircle() {}
	
	private static List<Loadable> GetLoadableParams() {
		List<Loadable> loadParamList = new List<Loadable>();

		Loadable loadParam;
		loadParam = LoadableFloat.CreateInstance("Radius", 5, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, float>("r_"));
		loadParamList.Add(loadParam);
		loadParam = LoadableVector2.CreateInstance("Position", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, Vector2>("pos_"));
		loadParamList.Add(loadParam);
		loadParam = LoadableColor.CreateInstance("BorderColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, Color>("bColor_"));
		loadParamList.Add(loadParam);
		loadParam = LoadableInt.CreateInstance("BorderWidth", 1, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, int>("bWidth_"));
		loadParamList.Add(loadParam);
		loadParam = LoadableColor.CreateInstance("FillColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, Color>("fColor_"));
		loadParamList.Add(loadParam);

		return loadParamList;
	}
	
	internal override void define(VectorArt art) {
		art.setAsCircle(pos_, r_, VectorArt.GetCirclePrecision(r_), (Color32)bColor_, bWidth_, (Color32)fColor_);
	}
}

}
