using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Util;

// Concrete class representing a class that extends T, where T is a type that extends LoadableObject
namespace Loading
{
  /// <summary>
  /// Holds a value whose declared type is T, lets the editor pick T or one of its loadable
  /// subclasses, and delegates to a child loadable built for the chosen class.
  /// </summary>
  internal class LoadableObjectSuperclass : Loadable
  {
    // Custom formatting for the foldout, shown next to the inline subclass dropdown.
    static private GUIStyle FoldoutStyle;

    // Whether we're displaying all the fields in the Inspector.
    private bool foldout_;
    
    // Full name of concrete implementation of T, or empty string if we haven't 
    // chosen a concrete implementation in the Inspector.
    private string classAsString_;

    // String representation of T.
    private string typeAsString_;

    // Type object corresponding to T. Not initialized by default to save some time while loading.
    private Type valueType_;

    // Type object corresponding to the concrete implementation of T, or null if we 
    // haven't chosen a concrete class in the Inspector.
    private Type classType_;

    // Type object corresponding to the newly selected class type in the Inspector.
    private Type nextClassType_;

    // Callback to execute when we're loading our concrete implementation.
    private object loadCallback_;

    // Loadable of the concrete T.
    private Loadable loadable_;
    
    // List of subclass names that we display in the Inspector so that the user can select the class they want.
    private List<string> classNames_;

    // Mapping from class name in classNames_ to corresponding Type object.
    private Dictionary<string, Type> nameToType_;
    
    public LoadableObjectSuperclass() : base(string.Empty) { }

    // Need to initialize the GUIStyle during OnGUI(), so it's called in doOnGUI()
    static private void InitFoldoutStyle()
    {
      if (FoldoutStyle == null)
      {
        // GUIStyle can only be built from the editor skin during OnGUI, so it is created lazily
        // and shared.
        FoldoutStyle = new GUIStyle(EditorUtilWrapper.foldout);
        // A fixed width leaves room for the subclass dropdown on the same row.
        FoldoutStyle.fixedWidth = 150f;
      }
    }
    
    public static LoadableObjectSuperclass CreateInstance<T>(string loadParamName, Action<object, T> loadCallback)
    {
      LoadableObjectSuperclass loadable = new LoadableObjectSuperclass();
      loadable.name_ = loadParamName;
      loadable.valueType_ = typeof(T);
      loadable.typeAsString_ = loadable.valueType_.FullName;
      loadable.classAsString_ = string.Empty;
      loadable.loadable_ = null;
      loadable.loadCallback_ = loadCallback;
      loadable.classNames_ = null;
      loadable.nameToType_ = null;
      loadable.classType_ = null;
      loadable.nextClassType_ = null;
      loadable.foldout_ = true;
      loadable.initTypes();
      return loadable;
    }
    
    public override void load(object target, Loadable valueLoadable)
    {
      LoadableObjectSuperclass loadable = (LoadableObjectSuperclass)valueLoadable;
      MethodInfo method = ReflectionUtil.GetAnyMethod(GetType(), "loadHelper", typeof(object), GetType());
      MethodInfo methodInfo = method.MakeGenericMethod(valueType_);
      ReflectionUtil.Invoke(methodInfo, this, target, loadable);
    }
    
    public void loadHelper<T>(object target, LoadableObjectSuperclass valueLoadable)
    {
      T value = (T)valueLoadable.getValue();
      Action<object, T> callback = loadCallback_ as Action<object, T>;
      callback(target, value);
    }
    
    public override IEnumerable<VoidType> iterativeLoad(object target, Loadable valueLoadable)
    {
      MethodInfo genericGetValue = ReflectionUtil.GetAnyMethod(GetType(), "iterativeLoadHelper");
      yield return null;
      Type type = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      yield return null;
      MethodInfo typedGetValue = genericGetValue.MakeGenericMethod(type);
      yield return null;
      foreach (VoidType x in (IEnumerable<VoidType>)ReflectionUtil.Invoke(typedGetValue, this, target, (LoadableObjectSuperclass)valueLoadable))
      {
        yield return null;
      }
    }
    
    public IEnumerable<VoidType> iterativeLoadHelper<T>(object target, LoadableObjectSuperclass valueLoadable)
    {
      T val;
      val = default(T);
      foreach (object obj in valueLoadable.iterativeGetValue())
      {
        if (obj != null)
        {
          val = (T)obj;
          break;
        }
        yield return null;
      }
      Action<object, T> callback = loadCallback_ as Action<object, T>;
      callback(target, val);
    }

    public override object getValue()
    {
      return loadable_ == null ? null : loadable_.getValue();
    }
    
    public override IEnumerable<object> iterativeGetValue()
    {
      if (loadable_ == null)
      {
        yield return null;
      }
      else
      {
        foreach (object x in loadable_.iterativeGetValue())
        {
          yield return x;
        }
      }
    }

    /// <summary>
    /// Any chosen subclass counts as non-default, whatever its parameter values are.
    /// </summary>
    public override bool isDefault(Loadable defaultLoadable)
    {
      return loadable_ == null;
    }

    protected override bool doIsSameType(Loadable other)
    {
      LoadableObjectSuperclass loadable = other as LoadableObjectSuperclass;
      return loadable.typeAsString_ == typeAsString_;
    }

    public override void updateLoadable()
    {
      if (loadable_ != null)
      {
        loadable_.updateLoadable();
      }
    }

    public override IEnumerable<VoidType> iterativeUpdateLoadables()
    {
      if (loadable_ != null)
      {
        foreach (VoidType x in loadable_.iterativeUpdateLoadables())
        {
          yield return null;
        }
      }
    }

    protected override void doOnGUI()
    {
      // This is a top level usage of LoadableObjectSuperclass
      if (name_ != string.Empty)
      {
        InitFoldoutStyle();
        EditorUtilWrapper.BeginHorizontal();
        foldout_ = EditorUtilWrapper.Foldout(foldout_, name_, FoldoutStyle);
        showSubclassDropdown();
        EditorUtilWrapper.EndHorizontal();

        if (foldout_ || classType_ != nextClassType_)
        {
          EditorUtilWrapper.IncrementIndent();
          displayLoadableGUI();
          EditorUtilWrapper.DecrementIndent();
        }
      }
      else    // Otherwise this is the params of a LoadableObjectBase
      {
        EditorUtilWrapper.BeginHorizontal();
        showSubclassDropdown();
        EditorUtilWrapper.EndHorizontal();
        
        displayLoadableGUI();
      }
    }
    
    private void showSubclassDropdown()
    {
      initTypes();
      // Index 0 is the placeholder entry, so an unknown or empty class name shows as no selection.
      int classIndex = classNames_.IndexOf(classAsString_);
      if (classIndex < 0)
      {
        classIndex = 0;
      }

      // Offsets the dropdown past the foldout label drawn before it.
      GUILayout.Space(81f);
      classIndex = EditorUtilWrapper.Popup(classIndex, classNames_.ToArray());
      // The new selection is only recorded here; the swap happens in displayLoadableGUI after the
      // dropdown is drawn.
      nextClassType_ = null;
      if (classIndex > 0)
      {
        classAsString_ = classNames_[classIndex];
        nextClassType_ = nameToType_[classAsString_];
      }
      else
      {
        classAsString_ = string.Empty;
      }
    }

    // Displays the GUI of this LoadableObject (simply the parameters, no Class dropdown).
    private void displayLoadableGUI()
    {
      // Defer loading the new class and defaults until all the GUI's rendered. Otherwise, Unity will log GUI errors.
      if (classType_ != nextClassType_)
      {
        // Changing the class throws away the old child values and starts from the defaults of the
        // new class.
        foldout_ = true;
        clearLoadable();
        classType_ = nextClassType_;
        initLoadable();
      }

      if (loadable_ != null)
      {
        loadable_.OnGUI();
      }
    }
    
    private void initTypes()
    {
      // Built once per instance; the names and map are not serialized, so they are rebuilt after
      // loading.
      if (classNames_ == null || nameToType_ == null)
      {
        if (valueType_ == null)
        {
          valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
        }
        
        classNames_ = new List<string>();
        nameToType_ = new Dictionary<string, Type>();
        classNames_.Add("---Select " + valueType_.Name + " Type---");

        string loadableClassName = valueType_.Name;
        // T itself is offered first when it is loadable, ahead of the subclasses sorted by name.
        if (LoadableUtil.IsLoadableObject(valueType_))
        {
          classNames_.Add(loadableClassName);
          nameToType_.Add(loadableClassName, valueType_);
        }

        List<Type> subclasses = ReflectionUtil.GetSubclasses(valueType_);
        subclasses.Sort((Type lhs, Type rhs) => { return lhs.Name.CompareTo(rhs.Name); });
        foreach (Type type in subclasses)
        {
          if (LoadableUtil.IsLoadableObject(type) ||
              LoadableUtil.IsLoadableSubclassedObject(type))
          {
            // Subclass names are shortened by removing the base name, for example EnemyFast
            // becomes Fast for T Enemy. Duplicate short names would make Dictionary.Add throw.
            string typeName = type.Name.Replace(loadableClassName, string.Empty);
            classNames_.Add(typeName);
            nameToType_.Add(typeName, type);
          }
        }

        // After loading from JSON only the class name is known, so the selected type is restored
        // from it without counting as a user change.
        if (classType_ == null && classAsString_ != string.Empty)
        {
          classType_ = nameToType_[classAsString_];
          nextClassType_ = classType_;
        }
      }
    }

    private void clearLoadable()
    {
      if (loadable_ != null)
      {
        loadable_ = null;
      }
    }

    private void initLoadable()
    {
      if (classType_ != null)
      {
        loadable_ = createDefaultChildLoadable();
      }
    }

    private Loadable createDefaultChildLoadable()
    {
      // If we're creating the default instance, don't attempt to create a subclassed object, because this
      // will attempt to initialize this object's type and create default child loadable again, leading
      // to an infinite loop.
      MethodInfo createMethod = null;
      if (classType_ == valueType_)
      {
        // T itself goes through LoadableObjectBase, because creating it as a subclassed object
        // would come back here and loop forever.
        createMethod = typeof(LoadableObjectBase).GetMethod("CreateInstance");
      }
      else
      {
        createMethod = typeof(LoadableObject).GetMethod("CreateInstance");
      }
      MethodInfo methodInfo = createMethod.MakeGenericMethod(classType_);
      // The child is unnamed and has no callback; it only holds values, and the callbacks come
      // from the cached parameters.
      return ReflectionUtil.Invoke(methodInfo, null, string.Empty, null) as Loadable;
    }

    protected override Util.JsonNode doToJson()
    {
      JsonNode data = Json.Create();
      data["N"] = name_;

      if (loadable_ != null)
      {
        data["L"] = loadable_.toJson();
      }

      data["C"] = classAsString_;

      data["T"] = typeAsString_;
      
      data["F"] = foldout_.ToString();
      
      return data;
    }
    
    protected override Util.JsonNode doToJson(Loadable defaultLoadable)
    {
      JsonNode data = Json.Create();
      data["N"] = name_;

      if (loadable_ != null)
      {
        if (valueType_ == null || classType_ == null)
        {
          // This may be the case when loading an edit script, because we clear this field out for performance.
          initTypes();
        }
        
        // Compared against a fresh default of the same class, so only changes inside the chosen
        // subclass are written.
        Loadable defaultChild = createDefaultChildLoadable();
        data["L"] = loadable_.toJson(defaultChild);
      }

      data["C"] = classAsString_;

      data["T"] = typeAsString_;

      data["F"] = foldout_.ToString();

      return data;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor)
    {
      LoadableObjectSuperclass loadable = new LoadableObjectSuperclass();
      JsonNode node = data["L"];
      loadable.name_ = (string)data["N"];
      
      if (loadForEditor)
      {
        loadable.foldout_ = bool.Parse((string)data["F"]);
      }

      // An absent or empty L key means no subclass was chosen.
      loadable.loadable_ = node == null || node == string.Empty
        ? null
        : Loadable.FromJson(node, loadForEditor);
      loadable.classAsString_ = (string)data["C"];
      loadable.typeAsString_ = (string)data["T"];

      // Missing keys become empty strings, which the rest of the class treats as no selection.
      if (loadable.classAsString_ == null)
      {
        loadable.classAsString_ = string.Empty;
      }
      if (loadable.typeAsString_ == null)
      {
        loadable.typeAsString_ = string.Empty;
      }

      return loadable;
    }
    
    public static IEnumerable<Loadable> IterativeFromJson(JsonNode data, bool loadForEditor)
    {
      LoadableObjectSuperclass res = new LoadableObjectSuperclass();
      JsonNode loadableData = data["L"];
      res.name_ = (string)data["N"];
      
      if (loadForEditor)
      {
        res.foldout_ = bool.Parse((string)data["F"]);
      }

      res.loadable_ = null;
      if (loadableData != null && loadableData != string.Empty)
      {
        foreach (Loadable maybeLoadable in Loadable.IterativeFromJson(loadableData, loadForEditor))
        {
          yield return null;
          if (maybeLoadable != null)
          {
            res.loadable_ = maybeLoadable;
            break;
          }
        }
      }
      
      res.classAsString_ = (string)data["C"];
      res.typeAsString_ = (string)data["T"];
  
      if (res.classAsString_ == null)
      {
        res.classAsString_ = string.Empty;
      }
      if (res.typeAsString_ == null)
      {
        res.typeAsString_ = string.Empty;
      }

      yield return res;
    }
  }
}
