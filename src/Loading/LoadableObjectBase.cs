/*
 * Builds objects of one type T from a list of child loadables, one for each loadable parameter
 * that LoadableUtil reports for T. To produce a value, a fresh default T is created and each
 * cached parameter loadable, which holds the setter callback, loads the matching child of
 * loadables_ by index. Because T is known only at run time, the type is resolved from its stored
 * full name and generic helpers are invoked through reflection. The iterative variants yield null
 * as progress ticks and put their result, if any, in the first non-null item. The rest of the
 * class draws the Inspector GUI, writes JSON with keys N, P, T and F, reads it back, and
 * reconciles saved children with T's current parameter list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Util;

// Concrete class representing type T.
namespace Loading
{
  internal class LoadableObjectBase : Loadable
  {
    // Whether we're displaying all the fields in the Inspector.
    private bool foldout_;

    // Full name of T.
    private string typeAsString_;

    // Type object corresponding to typeAsString_.
    private Type valueType_;
    
    // Sub-loadable parameters of this object.
    private List<Loadable> loadables_;
    
    // Callback to trigger when this object is loaded.
    private object loadCallback_;
    
    /// <summary>
    /// The name is left empty here; CreateInstance and FromJson set the fields afterwards.
    /// </summary>
    public LoadableObjectBase() : base(string.Empty) { }

    // Creates a new LoadableObject of class T without initializing values in Inspector.
    public static LoadableObjectBase CreateInstance<T>(string loadParamName, Action<object, T> loadCallback)
    {
      // valueType_ is set directly so later calls need not look the type up by name, and foldout_
      // starts true so the object is shown expanded.
      LoadableObjectBase loadable = new LoadableObjectBase();
      loadable.name_ = loadParamName;
      loadable.valueType_ = typeof(T);
      loadable.typeAsString_ = loadable.valueType_.FullName;
      loadable.foldout_ = true;
      loadable.loadCallback_ = loadCallback;
      
      // Either list holds default loadables for T's parameters in the order getValueHelper pairs
      // them by index.
      if (LoadableUtil.IsGettingCachedParams)
      {
        loadable.loadables_ = LoadableUtil.GetCachedLoadableParams(loadable.valueType_);
      }
      else
      {
        loadable.loadables_ = LoadableUtil.GetLoadableParams(loadable.valueType_);
      }
      
      return loadable;
    }

    public override void load(object target, Loadable valueLoadable)
    {
      LoadableObjectBase loadable = (LoadableObjectBase)valueLoadable;
      // loadCallback_ is stored as object, so it can only be cast back to Action<object, T> inside
      // a generic method; loadHelper is found by its (object, runtime type) signature and closed
      // over valueType_.
      MethodInfo method = ReflectionUtil.GetAnyMethod(GetType(), "loadHelper", typeof(object), GetType());
      MethodInfo methodInfo = method.MakeGenericMethod(valueType_);
      ReflectionUtil.Invoke(methodInfo, this, target, loadable);
    }

    public void loadHelper<T>(object target, LoadableObjectBase valueLoadable)
    {
      // This instance supplies the callback and valueLoadable supplies the data, which its
      // getValue turns into a built T.
      T val = (T)valueLoadable.getValue();
      // The cast only succeeds when T matches the type the callback was created with in
      // CreateInstance.
      Action<object, T> callback = loadCallback_ as Action<object, T>;
      callback(target, val);
    }

    public override IEnumerable<VoidType> iterativeLoad(object target, Loadable valueLoadable)
    {
      // Unlike load, this resolves T from typeAsString_, and it yields once after each reflection
      // step before running the typed helper.
      MethodInfo genericGetValue = ReflectionUtil.GetAnyMethod(GetType(), "iterativeLoadHelper");
      yield return null;
      Type type = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      yield return null;
      MethodInfo typedGetValue = genericGetValue.MakeGenericMethod(type);
      yield return null;
      foreach (VoidType x in (IEnumerable<VoidType>)ReflectionUtil.Invoke(typedGetValue, this, target, (LoadableObjectBase)valueLoadable))
      {
        yield return null;
      }
    }
    
    public IEnumerable<VoidType> iterativeLoadHelper<T>(object target, LoadableObjectBase valueLoadable)
    {
      T val;
      val = default(T);
      // Items from iterativeGetValue are null until the finished object arrives, so the first
      // non-null item is taken as the value; if none arrives, val stays default(T) and the
      // callback still runs with it.
      foreach (object obj in valueLoadable.iterativeGetValue())
      {
        if (obj != null)
        {
          val = (T)obj;
          break;
        }
        yield return null;
      }
      yield return null;
      Action<object, T> callback = loadCallback_ as Action<object, T>;
      callback(target, val);
    }

    public override object getValue()
    {
      // T is resolved from typeAsString_ on every call, so this works even when valueType_ was
      // never set.
      MethodInfo method = ReflectionUtil.GetAnyMethod(GetType(), "getValueHelper");
      MethodInfo methodInfo = method.MakeGenericMethod(ReflectionUtil.GetTypeFromFullName(typeAsString_));
      return ReflectionUtil.Invoke(methodInfo, this);
    }

    public object getValueHelper<T>()
    {
      // Cached params for T act as setters and loadables_ as values, paired by index, so
      // loadables_ must be at least as long and in the same order. For example, with parameters a
      // and b, paramsWithCallback[0] loads loadables_[0] into res through a's callback.
      T res = ReflectionUtil.CreateDefault<T>();
      List<Loadable> paramsWithCallback = LoadableUtil.GetCachedLoadableParams(typeof(T));
      int count = paramsWithCallback.Count;

      for (int i = 0; i < count; i++)
      {
        Loadable loadableWithCallback = paramsWithCallback[i];
        Loadable loadableWithValue = loadables_[i];
        loadableWithCallback.load(res, loadableWithValue);
      }

      return res;
    }
    
    public override IEnumerable<object> iterativeGetValue()
    {
      // Each item of the typed helper is forwarded unchanged, including the null progress ticks.
      MethodInfo genericGetValue = ReflectionUtil.GetAnyMethod(GetType(), "iterativeGetValueHelper");
      MethodInfo typedGetValue = genericGetValue.MakeGenericMethod(ReflectionUtil.GetTypeFromFullName(typeAsString_));
      foreach (object x in (IEnumerable<object>)ReflectionUtil.Invoke(typedGetValue, this))
      {
        yield return x;
      }
    }
    
    public IEnumerable<object> iterativeGetValueHelper<T>()
    {
      // The sequence is two nulls, one null per step of each child's iterativeLoad, and finally
      // res, the only non-null item unless res itself is null.
      T res = ReflectionUtil.CreateDefault<T>();
      yield return null;
      List<Loadable> loadablesWithCallback = LoadableUtil.GetCachedLoadableParams(typeof(T));
      yield return null;

      int size = loadablesWithCallback.Count;
      for (int i = 0; i < size; ++i)
      {
        Loadable loadableWithCallback = loadablesWithCallback[i];
        Loadable loadableWithValue = loadables_[i];
        foreach (VoidType x in loadableWithCallback.iterativeLoad(res, loadableWithValue))
        {
          yield return null;
        }
      }
      
      yield return res;
    }

    public override bool isDefault(Loadable defaultLoadable)
    {
      // valueType_ is filled in lazily from the stored name, since FromJson leaves it unset.
      if (valueType_ == null)
      {
        valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      }
      
      LoadableObjectBase loadable = (LoadableObjectBase)defaultLoadable;
      int count = loadables_.Count;
      int i = 0;
      // Lists of different lengths never count as default. Otherwise children are compared
      // pairwise and the loop stops at the first non-default one; two empty lists count as
      // default.
      bool b = count == loadable.loadables_.Count;
      for (; b && i < count; i++)
      {
        Loadable loadableWithValue = loadables_[i];
        Loadable loadableWithDefaultValue = loadable.loadables_[i];
        b = loadableWithValue.isDefault(loadableWithDefaultValue);
      }
      
      return b;
    }

    protected override bool doIsSameType(Loadable other)
    {
      LoadableObjectBase loadable = other as LoadableObjectBase;
      // Two object loadables are the same type when their stored full type names match.
      return loadable.typeAsString_ == typeAsString_;
    }

    public override void updateLoadable()
    {
      if (valueType_ == null)
      {
        valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      }
      
      // Reconciles saved children with T's current parameters: the result follows the current
      // list's order and length, keeping a saved child only where name and type both match. For
      // example, saved [a=5, c] against current [a, b] gives [a=5, default b], and c is dropped.
      List<Loadable> defaults = LoadableUtil.IsGettingCachedParams ?
        LoadableUtil.GetCachedLoadableParams(valueType_) :
        LoadableUtil.GetLoadableParams(valueType_);
      
      int defaultCount = defaults.Count;
      for (int i = 0; i < defaultCount; i++)
      {
        Loadable defaultLoadable = defaults[i];
        
        // The count is re-read for each default because matched children are removed from
        // loadables_.
        int size = loadables_.Count;
        for (int j = 0; j < size; j++)
        {
          Loadable loadable = loadables_[j];
          if (loadable != null && loadable.name_ == defaultLoadable.name_)
          {
            if (loadable.isSameType(defaultLoadable))
            {
              loadable.updateLoadable();
              defaults[i] = loadable;
              // Removing the match keeps it from being paired again, and is safe because the inner
              // loop breaks right away; a name match of a different type leaves the default in
              // place.
              loadables_.RemoveAt(j);
            }
            break;
          }
        }
      }
      
      // Children that matched no current parameter are discarded here.
      loadables_ = defaults;
    }

    /// <summary>
    /// Works like updateLoadable, but yields null while each matched child updates itself.
    /// </summary>
    public override IEnumerable<VoidType> iterativeUpdateLoadables()
    {
      if (valueType_ == null)
      {
        valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      }
      
      List<Loadable> defaultLoadables = LoadableUtil.IsGettingCachedParams ?
        LoadableUtil.GetCachedLoadableParams(valueType_) :
        LoadableUtil.GetLoadableParams(valueType_);
      
      int defaultCount = defaultLoadables.Count;
      for (int i = 0; i < defaultCount; i++)
      {
        Loadable defaultLoadable = defaultLoadables[i];
        
        int size = loadables_.Count;
        for (int j = 0; j < size; j++)
        {
          Loadable loadable = loadables_[j];
          if (loadable != null && loadable.name_ == defaultLoadable.name_)
          {
            if (loadable.isSameType(defaultLoadable))
            {
              foreach (VoidType x in loadable.iterativeUpdateLoadables())
              {
                yield return null;
              }
              defaultLoadables[i] = loadable;
              loadables_.RemoveAt(j);
            }
            break;
          }
        }
      }
      
      loadables_ = defaultLoadables;
    }

    protected override void doOnGUI()
    {
      // A named object gets a foldout header and indented children, while an unnamed one draws its
      // children inline without a header.
      if (name_ != null && name_ != string.Empty)
      {
        foldout_ = EditorUtilWrapper.Foldout(foldout_, name_);

        if (foldout_)
        {
          EditorUtilWrapper.IncrementIndent();
          displayLoadableGUIs();
          EditorUtilWrapper.DecrementIndent();
        }
      }
      else
      {
        // Unnamed objects have no header, so their children are always shown.
        displayLoadableGUIs();
      }
    }

    private void displayLoadableGUIs()
    {
      // Copy the loadables so that we don't iterate over the list while changing it during GUI update.
      List<Loadable> loadablesCopy = new List<Loadable>(loadables_);
      // Counts how deep the loop is inside collapsed foldout sections; entries are drawn only
      // while it is zero. For example, [Begin(collapsed), x, End, y] draws the Begin header, hides
      // x, returns to zero at End, then draws End and y.
      int numFoldoutsEncountered = 0;
      foreach (Loadable loadable in loadablesCopy)
      {
        // Inside a collapsed section a nested Begin only deepens the count, so its matching End
        // does not end the outer hidden region too early.
        if (loadable is LoadableFoldoutBegin)
        {
          if (numFoldoutsEncountered > 0)
          {
            ++numFoldoutsEncountered;
          }
          else
          {
            LoadableFoldoutBegin foldoutBegin = loadable as LoadableFoldoutBegin;
            // A foldout begin marker's value is its expanded state as a bool.
            bool isFoldedOut = (bool)foldoutBegin.getValue();
            if (isFoldedOut)
            {
              EditorUtilWrapper.IncrementIndent();
            }
            else
            {
              ++numFoldoutsEncountered;
              loadable.OnGUI();
            }
          }
        }
        else if (loadable is LoadableFoldoutEnd)
        {
          // An End either closes a hidden level or, at depth zero, undoes the indent added by its
          // expanded Begin.
          if (numFoldoutsEncountered > 0)
          {
            --numFoldoutsEncountered;
          }
          else
          {
            EditorUtilWrapper.DecrementIndent();
          }
        }

        // An entry is drawn only when it is outside every collapsed section; a collapsed Begin has
        // already drawn itself at this point.
        if (numFoldoutsEncountered == 0)
        {
          loadable.OnGUI();
        }      
      }
    }

    /// <summary>
    /// Writes the full state: N name, P array of each child's full JSON, T type name, F foldout
    /// flag.
    /// </summary>
    protected override Util.JsonNode doToJson()
    {
      JsonNode data = Json.Create();
      data["N"] = name_;
      
      JsonNode paramList = new JsonArray();
      foreach (Loadable loadable in loadables_)
      {
        paramList.Add(loadable.toJson());
      }
      data["P"] = paramList;
      
      data["T"] = typeAsString_;
      
      // bool.ToString gives "True" or "False", which bool.Parse in FromJson reads back.
      data["F"] = foldout_.ToString();

      return data;
    }

    /// <summary>
    /// Writes only children that differ from the default: each default parameter is matched by
    /// name, and a child is written as its own delta only if it has the same type and is not
    /// default. The output follows the default list's order.
    /// </summary>
    protected override Util.JsonNode doToJson(Loadable defaultLoadable)
    {
      JsonNode data = Json.Create();
      LoadableObjectBase defaultLoadableObject = (LoadableObjectBase)defaultLoadable;
      data["N"] = name_;

      JsonNode paramList = new JsonArray();
      List<Loadable> defaultParams = defaultLoadableObject.loadables_;
      foreach (Loadable defaultParam in defaultParams)
      {
        foreach (Loadable loadable in loadables_)
        {
          if (loadable.name_ == defaultParam.name_)
          {
            // A child with the same name but a different type is skipped along with unchanged
            // ones.
            if (loadable.isSameType(defaultParam) && !loadable.isDefault(defaultParam))
            {
              paramList.Add(loadable.toJson(defaultParam));
            }
            break;
          }
        }
      }

      data["P"] = paramList;

      data["T"] = typeAsString_;
      
      data["F"] = foldout_.ToString();

      return data;
    }

    /// <summary>
    /// valueType_ is not set here; methods that need it resolve it from T later.
    /// </summary>
    public static Loadable FromJson(JsonNode data, bool loadForEditor)
    {
      LoadableObjectBase loadable = new LoadableObjectBase();

      if (loadForEditor)
      {
        // F is read only for the editor; otherwise foldout_ keeps its false default.
        loadable.foldout_ = bool.Parse((string)data["F"]);
      }
      
      loadable.name_ = (string)data["N"];
      loadable.loadables_ = new List<Loadable>();
      JsonNode paramNode = data["P"];
      foreach (JsonNode child in paramNode.Children)
      {
        loadable.loadables_.Add(Loadable.FromJson(child, loadForEditor));
      }

      loadable.typeAsString_ = (string)data["T"];
      return loadable;
    }
    
    /// <summary>
    /// Each child's iterator is read until it gives a non-null loadable, yielding null after every
    /// item; the finished object is yielded last.
    /// </summary>
    public static IEnumerable<Loadable> IterativeFromJson(JsonNode data, bool loadForEditor)
    {
      LoadableObjectBase res = new LoadableObjectBase();

      if (loadForEditor)
      {
        res.foldout_ = bool.Parse((string)data["F"]);
      }

      res.name_ = (string)data["N"];
      res.loadables_ = new List<Loadable>();
      JsonNode paramNode = data["P"];
      foreach (JsonNode child in paramNode.Children)
      {
        Loadable loadableChild = null;
        // A null item is a progress tick, and the first non-null item is the finished child.
        foreach (Loadable maybeLoadable in Loadable.IterativeFromJson(child, loadForEditor))
        {
          yield return null;
          if (maybeLoadable != null)
          {
            loadableChild = maybeLoadable;
            break;
          }
        }
        
        // If a child's iterator never gives a non-null item, null is added, so child positions
        // still line up with P.
        res.loadables_.Add(loadableChild);
      }

      res.typeAsString_ = (string)data["T"];
      yield return res;
    }
  }
}
