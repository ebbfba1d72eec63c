using System;
using System.Collections.Generic;
using System.Linq;

namespace Util {
    //=============================================================================
    /// Helper class for extending list functions
    //=============================================================================
    public static class ListUtil {

        /// <summary>
        /// Subtracts one list from another, leaving the set difference from both. Uses object.Equals within "Contains"
        /// </summary>
        /// <typeparam name="T">The generic type of the lists</typeparam>
        /// <param name="first">The lhs list</param>
        /// <param name="second">The rhs list, subtracted from first</param>
        /// <returns></returns>
        public static List<T> GetDifference<T>(this List<T> first, List<T> second) {
            // Only elements of first are kept; anything found only in second never appears.
            // Duplicates in first survive once per occurrence. Each Contains is a linear scan, so
            // the cost is first.Count times second.Count. Example: first {1,2,2,3} minus second
            // {2} gives {1,3}.
            List<T> result = new List<T>();
            foreach (T obj in first) {
                if (!second.Contains(obj)) {
                    result.Add(obj);
                }
            }
            return result;
        }


        //Creates an index list that contains the integers from 0 to indexCount (non-inclusive)
        public static List<int> CreateIndexList(int indexCount) {
            // A count of zero yields an empty list, and a negative count throws from the List
            // constructor. Example: 3 gives {0,1,2}.
            List<int> indexList = new List<int>(indexCount);
            for (int i = 0; i < indexCount; ++i) {
                indexList.Add(i);
            }
            return indexList;
        }




        //Dynamically creates an instance of List with the provided type
        public static object CreateListOf(Type containedType) {
            // Obtains a Type object that represents 
            // a generic version of List(Of T).
            Type generic = typeof(List<>);

            // Obtains a Type object that represents List<T>
            // for the provided contained type.
            Type listType = generic.MakeGenericType(new Type[] { containedType });

            // The result is an empty List of containedType, typed as object, so callers must cast
            // it or use it through the non-generic IList.
            object list = Activator.CreateInstance(listType);

            return list;
        }


        /// <summary>
        /// Creates a list that already contains length instances of type T within it.
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="length">The number of instances to be created</param>
        /// <returns></returns>
        public static List<T> Create<T>(int length) where T : new() {
            // Every slot gets its own new T(). A negative length throws from the List constructor.
            List<T> result = new List<T>(length);
            for (int i = 0; i < length; ++i) {
                result.Add(new T());
            }
            return result;
        }


        /// <summary>
        /// Creates a list that already contains length instances of type T within it.
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="length">The number of instances to be created</param>
        /// <param name="createFunc">A function that creates a new instance of T</param>
        /// <returns></returns>
        public static List<T> Create<T>(int length, Func<T> createFunc) {
            // createFunc is called exactly length times, in index order, so any side effects
            // happen in that order.
            List<T> result = new List<T>(length);
            for (int i = 0; i < length; ++i) {
                result.Add(createFunc());
            }
            return result;
        }


        /// <summary>
        /// Creates a list that already contains length instances of object baseObj within it.
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="length">The number of elements to be added</param>
        /// <param name="baseObj">The instance placed into every element of the list</param>
        /// <returns></returns>
        public static List<T> Create<T>(int length, T baseObj) {
            // For reference types every slot holds the same instance, so a change made through one
            // element shows in all of them. Value types are copied into each slot.
            List<T> result = new List<T>(length);
            for (int i = 0; i < length; ++i) {
                result.Add(baseObj);
            }
            return result;
        }


        /// <summary>
        /// Creates a list that will contain first, and all remaining variable number of elements
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="first"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<T> Create<T>(T first, params T[] list) {
            int length = list.Length;
            // Requiring first means the result always has at least one element. Capacity is 1 plus
            // the number of extra arguments.
            List<T> result = new List<T>(1 + length);
            result.Add(first);
            for (int i = 0; i < length; ++i) {
                result.Add(list[i]);
            }
            return result;
        }


        /// <summary>
        /// Creates a list that already contains length instances of type T within it, defaulting to null.
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="length">The number of instances to be created</param>
        /// <returns></returns>
        public static List<T> CreateNulled<T>(int length) where T : class {
            // Every slot starts null, so callers must assign each element before dereferencing it.
            List<T> result = new List<T>(length);
            for (int i = 0; i < length; ++i) {
                result.Add(null);
            }
            return result;
        }




        /// <summary>
        /// Sets every object in the container to the provided 'value' object.
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="container">A reference to the list</param>
        /// <param name="value">The value to be placed into all elements of the list</param>
        public static void Reset<T>(this IList<T> container, T value) {
            // Only the indexer is written, so Count cannot change and reading it once is enough.
            int count = container.Count;
            for (int i = 0; i < count; ++i) {
                container[i] = value;
            }
        }


        /// <summary>
        /// Removes an element from the provided list by swapping it for the last element before removing
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="container">The list</param>
        /// <param name="index">The index of the element to be removed</param>
        public static void RemoveAtWithLastSwap<T>(this IList<T> container, int index) {
            // O(1) removal that does not keep order. Example: [a,b,c,d] with index 1 becomes
            // [a,d,c]. Removing the last index also works, because it copies onto itself and is
            // then removed. An empty list throws.
            int lastIndex = container.Count - 1;
            //Extract the last object
            T tempObj = container[lastIndex];

            //overwrite the to-be-removed object with the last object
            //remove the last object
            container[index] = tempObj;
            container.RemoveAt(lastIndex);
        }


        /// <summary>
        /// Removes and returns the last element in the list
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="container">The list</param>
        /// <returns></returns>
        public static T Pop<T>(this IList<T> container) {
            // An empty list throws, because index -1 is read.
            int lastIndex = container.Count - 1;
            T tempObj = container[lastIndex];
            container.RemoveAt(lastIndex);
            return tempObj;
        }


        /// <summary>
        /// Adds an object to the front of the list
        /// </summary>
        /// <typeparam name="T">Type of the list</typeparam>
        /// <param name="container">The list</param>
        /// <param name="obj">The object being added</param>
        public static void Unshift<T>(this IList<T> container, T obj) {
            // Every existing element moves up one slot, so on a List this costs O(n).
            container.Insert(0, obj);
        }


        /// <summary>
        /// Removes the first element in the list and returns it
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="container">The list</param>
        /// <returns></returns>
        public static T Shift<T>(this IList<T> container) {
            // An empty list throws. Removing index 0 shifts the whole list down, O(n) on a List.
            T tempObj = container[0];
            container.RemoveAt(0);
            return tempObj;
        }


        /// <summary>
        /// Returns the last element in the list
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="container">The list</param>
        /// <returns></returns>
        public static T Back<T>(this IList<T> container) {
            // No empty check is made; an empty list throws on index -1.
            return container[container.Count - 1];
        }



        /// <summary>
        /// Calls free on all elements in the provided container then clears it
        /// </summary>
        /// <typeparam name="T">The type of the elements in the list</typeparam>
        /// <param name="container">The container</param>
        public static void ClearAndFree<T>(this IList<T> container) where T : IFreeable {
            // Count is read once, so free() must not add to or remove from this container. If a
            // free() throws, the elements before it are already freed and the list is not cleared.
            int count = container.Count;
            for (int i = 0; i < count; ++i) {
                container[i].free();
            }
            container.Clear();
        }



        /// <summary>
        /// Clones all elements of the 'from' list and places them at the back of the 'to' list
        /// </summary>
        /// <typeparam name="T">The type of both lists</typeparam>
        /// <param name="from">The list that will be cloned from</param>
        /// <param name="to">The list that will have the clones added to the back</param>
        public static void CloneInto<T>(this IList<T> from, IList<T> to) where T : ICloneable {
            // Capturing the count first means that when from and to are the same list, only the
            // original elements are cloned, once each. Clone() must return a T or the cast throws.
            int length = from.Count;
            for (int i = 0; i < length; ++i) {
                T t = from[i];
                t = (T)t.Clone();
                to.Add(t);
            }
        }


        /// <summary>
        /// Creates a new List of the same type and clones all values in the provided list into it
        /// </summary>
        /// <typeparam name="T">The storage type of the list</typeparam>
        /// <param name="container">The list cloning from</param>
        /// <returns></returns>
        public static object Clone<T>(this IList<T> container) where T : ICloneable {
            // The new list is built with the runtime type's parameterless constructor. A type
            // without one, such as an array, throws here. The result matches the source's concrete
            // type but is returned as object.
            Type type = container.GetType();
            IList<T> newList = Activator.CreateInstance(type) as IList<T>;

            int count = container.Count;
            for (int i = 0; i < count; ++i) {
                T temp = container[i];
                newList.Add((T)temp.Clone());
            }

            return newList;
        }


        /// <summary>
        /// Takes an input list and appends all elements onto the back of the container
        /// </summary>
        /// <typeparam name="T">The type of the lists</typeparam>
        /// <param name="to">The target list</param>
        /// <param name="from">The list whose contents will be added</param>
        public static void Append<T>(this IList<T> to, IList<T> from) {
            // Capturing the count first lets a list be appended to itself, which doubles it once
            // instead of looping forever.
            int length = from.Count;
            for (int i = 0; i < length; ++i) {
                T element = from[i];
                to.Add(element);
            }
        }


        /// <summary>
        /// Takes an input list and appends all elements onto the back of the container
        /// </summary>
        /// <typeparam name="T">The type of the lists</typeparam>
        /// <param name="from">The list whose contents will be added</param>
        /// <param name="to">The target list</param>
        public static void AppendTo<T>(this IList<T> from, IList<T> to) {
            // Same as Append with the arguments swapped; capturing the count first likewise allows
            // from and to to be the same list.
            int length = from.Count;
            for (int i = 0; i < length; ++i) {
                T element = from[i];
                to.Add(element);
            }
        }


        /// <summary>
        /// Adds the provided object(s) into the list
        /// </summary>
        /// <typeparam name="T">The type of the list being added to</typeparam>
        /// <param name="container">The list being added to</param>
        /// <param name="first">The first element to be added</param>
        /// <param name="objects">Any remaining elements to be added</param>
        public static void Add<T>(this IList<T> container, T first, params T[] objects) {
            // A call with a single value binds to the list's own Add, because instance methods win
            // over extensions. This overload is reached only with two or more values.
            container.Add(first);
            foreach (T obj in objects) {
                container.Add(obj);
            }
        }


        /// <summary>
        /// Create an array from the provided collection
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="container">The collection to be converted to an array</param>
        /// <returns></returns>
        public static T[] ToArray<T>(this IList<T> container) where T : new() {
            int count = container.Count;
            // This is a shallow copy: reference-type elements are shared with the source list, not
            // cloned.
            T[] result = new T[count];
            for (int i = 0; i < count; ++i) {
                result[i] = container[i];
            }
            return result;
        }

        /// <summary>
        /// Returns the last element in the list
        /// </summary>
        /// <typeparam name="T">The type of the list</typeparam>
        /// <param name="container">The list</param>
        /// <returns></returns>
        public static T Last<T>(this IList<T> container) {
            // For an IList receiver this is more specific than LINQ's Last on IEnumerable, so it
            // is the one chosen. It throws on an empty list.
            return container[container.Count - 1];
        }
    }
}
