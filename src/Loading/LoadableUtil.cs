/*
 * Shared helpers for the loading code: the short JSON keys, asset paths derived from a type's
 * name, and reflection lookups of a type's static GetLoadables, GetLoadableParams, GetLoadBehavior
 * and GetLoadPriority methods. Declaration lists, behaviors and priorities are cached per type.
 * GettingCachedCount is raised while cached declarations are built or merged, so other code can
 * query IsGettingCachedParams. CompareLoadableDataObject uses the cached behavior and priority to
 * order types for loading.
 */
using System;
using System.Collections.Generic;

using Util;
using Math;

namespace Loading
{
public static class LoadableUtil
{
    public const string NAME_KEY = "N";
    public const string PARAM_KEY = "P";
    public const string DEFAULT_KEY = "D";
    public const string TYPE_KEY = "T";
    public const string FOLDOUT_KEY = "F";
    public const string LOADABLE_KEY = "L";
    public const string VALUE_KEY = "V";
    public const string CLASS_KEY = "C";
    public const string EXISTED_KEY = "E";

    /// <summary>
    /// A nesting counter rather than a flag, so overlapping increments from LoadableData and the
    /// cache getters each undo only their own step.
    /// </summary>
    internal static int GettingCachedCount = 0;
    public static bool IsGettingCachedParams { get {return GettingCachedCount > 0;} }
    
    private static readonly Dictionary<Type, List<Loadable>> LoadablesCache =
        new Dictionary<Type, List<Loadable>>();
    private static readonly Dictionary<Type, List<Loadable>> LoadableParamsCache =
        new Dictionary<Type, List<Loadable>>();

    private static readonly Dictionary<Type, LoadBehavior> LoadBehaviorCache =
        new Dictionary<Type, LoadBehavior>();
    private static readonly Dictionary<Type, int> LoadPriorityCache =
        new Dictionary<Type, int>();

    public static string GetDefaultAssetPath<T>() where T : LoadableDataObject 
    { return "Assets/Resources/Data/" + typeof(T).Name + ".asset"; }
    /// <summary>
    /// For a type named Foo, these give Assets/Resources/Data/Foo.asset and
    /// Assets/Resources/Data/FooJson.txt.
    /// </summary>
    public static string GetDefaultAssetPath(this Type objType)
    { return "Assets/Resources/Data/" + objType.Name + ".asset"; }
    public static string GetDefaultJsonPath(this Type objType)
    { return "Assets/Resources/Data/" + objType.Name + "Json.txt"; }

    public static List<Loadable> GetLoadables(this Type objType)
    {
        // Invokes the type's static GetLoadables with no arguments. A result that is not a
        // List<Loadable> becomes null.
        return ReflectionUtil.GetAnyMethod(objType, "GetLoadables").Invoke(null, new object[]{}) as List<Loadable>;
    }
    public static List<Loadable> GetCachedLoadables(this Type objType)
    {
        List<Loadable> res;
        if (LoadablesCache.ContainsKey(objType))
        {
            res = LoadablesCache[objType];
        }
        else
        {
            ++GettingCachedCount;
            res = GetLoadables(objType);
            LoadablesCache.Add(objType, res);
            --GettingCachedCount;
        }
        // The first call for a type builds and stores the list. Every call returns a new list
        // holding the same Loadable objects, so callers may replace entries without changing the
        // cache, though the objects themselves are shared.
        return new List<Loadable>(res);
    }

    public static List<Loadable> GetLoadableParams(this Type objType)
    {
        return ReflectionUtil.GetAnyMethod(objType, "GetLoadableParams").Invoke(null, new object[]{}) as List<Loadable>;
    }
    public static List<Loadable> GetCachedLoadableParams(this Type objType)
    {
        List<Loadable> res;
        if (LoadableParamsCache.ContainsKey(objType))
        {
            res = LoadableParamsCache[objType];
        }
        else
        {
            ++GettingCachedCount;
            res = GetLoadableParams(objType);
            LoadableParamsCache.Add(objType, res);
            --GettingCachedCount;
        }
        return new List<Loadable>(res);
    }

    public static Action<object, ValueType> SetVarByNameCallback<TargetType, ValueType>(string varName)
    {
        Action<object, ValueType> ret = FunctionUtil.BindLast<object, ValueType, string>(ReflectionUtil.SetVarByName<TargetType, ValueType>, varName);
        return ret;
    }

    public static bool IsLoadableDataObject(this Type type)
    {
        bool result = typeof(LoadableDataObject).IsAssignableFrom(type); // Need this base class check because only LoadableDataObjects have GetLoadables
        result = result && ReflectionUtil.GetAnyMethod(type, "GetLoadables") != null;
        return result;
    }
    public static LoadBehavior GetLoadBehavior(this Type type)
    {
        LoadBehavior resultBehavior;

        if (LoadBehaviorCache.ContainsKey(type))
        {
            resultBehavior = LoadBehaviorCache[type];
        }
        else
        {
            System.Reflection.MethodInfo getLoadBehaviorFn =
                ReflectionUtil.GetAnyMethod(type, "GetLoadBehavior");
            if (getLoadBehaviorFn == null)
            {
                // Types without a GetLoadBehavior method count as NORMAL, and the result is cached
                // either way.
                resultBehavior = LoadBehavior.NORMAL;
            }
            else
            {
                 resultBehavior = getLoadBehaviorFn.Invoke(null, null) as LoadBehavior;
            }
            LoadBehaviorCache[type] = resultBehavior;
        }
        return resultBehavior;
    }

    public static int GetLoadPriority(this Type type)
    {
        int res = 0;
        if (LoadPriorityCache.ContainsKey(type))
        {
            res = LoadPriorityCache[type];
        }
        else
        {
            System.Reflection.MethodInfo getPriorityFn =
                ReflectionUtil.GetAnyMethod(type, "GetLoadPriority");
            // Types without GetLoadPriority get priority 0, which is cached as well.
            if (getPriorityFn != null)
            {
                res = (int)getPriorityFn.Invoke(null, null);
            }
            LoadPriorityCache[type] = res;
        }
        return res;
    }

    public static bool IsLoadableObject(this Type type)
    {
        return ReflectionUtil.GetAnyMethod(type, "GetLoadableParams") != null;
    }

    public static bool IsLoadableSubclassedObject(this Type type)
    {
        // Recurses through subclasses, so a loadable type any number of levels down makes this
        // type count.
        List<Type> subclasses = ReflectionUtil.GetSubclasses(type);
        foreach (Type subclass in subclasses)
        {
            if (IsLoadableObject(subclass) || IsLoadableSubclassedObject(subclass))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Orders first by the behavior's val_ ascending, then by priority descending, then by type
    /// name. For example, equal behaviors with priorities 5 and 2 give -(5.CompareTo(2)) = -1, so
    /// the priority-5 type comes first.
    /// </summary>
    public static int CompareLoadableDataObject(Type lhs, Type rhs)
    {
        LoadBehavior lb = GetLoadBehavior(lhs);
        LoadBehavior rb = GetLoadBehavior(rhs);
        if (lb == rb)
        {
            int lp = GetLoadPriority(lhs);
            int rp = GetLoadPriority(rhs);
            if (lp == rp)
            {
                return lhs.Name.CompareTo(rhs.Name);
            }
            else
            {
                return -lp.CompareTo(rp);
            }
        }
        else
        {
            int lv = lb.val_;
            return lv.CompareTo(rb.val_);
        }
    }
}
}
