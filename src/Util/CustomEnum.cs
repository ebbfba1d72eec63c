// Base of the enum-like classes (class X : CustomEnum<X>). Instances are numbered in the
// order they are built (val_); SIZE is the first instance built with a null name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Util {
  public abstract class CustomEnum<T> {
    private static readonly List<CustomEnum<T>> Values = new List<CustomEnum<T>>();
    private static CustomEnum<T> Sentinel;
    private static bool StaticsRun;

    public readonly int val_;
    public readonly string name_;

    protected CustomEnum(string name) {
      name_ = name;
      val_ = Values.Count;
      Values.Add(this);
      if (name == null && Sentinel == null) {
        Sentinel = this;
      }
    }

    /// <summary>
    /// When the subclass declares no instance with a null name, one is built here after all the
    /// others, through the constructor with the fewest parameters, given null/zero for each.
    /// </summary>
    public static T SIZE {
      get {
        if (Sentinel == null) {
          RunStatics();
          if (Sentinel == null) {
            ConstructorInfo[] ctors = typeof(T).GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Array.Sort(ctors, (lhs, rhs) => lhs.GetParameters().Length - rhs.GetParameters().Length);
            ctors[0].Invoke(new object[ctors[0].GetParameters().Length]);
          }
        }
        return (T)(object)Sentinel;
      }
    }

    public static T Typecast(int val) {
      RunStatics();
      return (T)(object)Values[val];
    }

    /// <summary>
    /// Null when no instance has that name.
    /// </summary>
    public static T Parse(string name) {
      RunStatics();
      return (T)(object)Values.Find(value => value.name_ == name);
    }

    public static string GetName(T value) {
      return ((CustomEnum<T>)(object)value).name_;
    }

    /// <summary>
    /// A new list of the names in declaration order, without the null-named SIZE.
    /// </summary>
    public static List<string> GetNames() {
      RunStatics();
      List<string> names = new List<string>();
      foreach (CustomEnum<T> value in Values) {
        if (value.name_ != null) {
          names.Add(value.name_);
        }
      }
      return names;
    }

    public static implicit operator int(CustomEnum<T> value) {
      return value.val_;
    }

    public static explicit operator CustomEnum<T>(int val) {
      return (CustomEnum<T>)(object)Typecast(val);
    }

    public override string ToString() {
      return name_;
    }

    /// <summary>
    /// The instances are static fields of T (and of the classes between T and this one), so their
    /// static initialisers must have run before the list is read. A run already in progress on
    /// this thread is left to finish.
    /// </summary>
    private static void RunStatics() {
      if (!StaticsRun) {
        StaticsRun = true;
        for (Type type = typeof(T); type != null && type != typeof(CustomEnum<T>); type = type.BaseType) {
          RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }
      }
    }
  }
}
