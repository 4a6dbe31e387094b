/*
 * Converts System.Tuple instances to and from a member dictionary for the serializer.
 * GetObjectData reads a tuple's private instance fields into a list under ORDERED_ITEMS_KEY.
 * CreateObject reads that list back and takes item types from ORDERED_ITEMS_TYPES_KEY or from each
 * item's runtime type. It then calls the matching MakeTupleN by reflection with those types as
 * generic arguments. CreateTupleType separately builds a closed tuple type from 1 to 8 type
 * arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    internal class TupleFactory : IObjectFactory
    {
        #region Private static methods

        /// <summary>
        /// CreateObject reaches each MakeTupleN only by reflection, looking it up by "MakeTuple"
        /// plus the item count, so renaming these breaks that lookup. An item that doesn't match
        /// its generic argument fails the cast with InvalidCastException.
        /// </summary>
        private static Tuple<T> MakeTuple1<T>(params object[] items)
        {
            if (items == null || items.Length != 1)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return Tuple.Create<T>((T)items[0]);
        }

        private static Tuple<T1, T2> MakeTuple2<T1, T2>(params object[] items)
        {
            if (items == null || items.Length != 2)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return Tuple.Create<T1, T2>((T1)items[0], (T2)items[1]);
        }

        private static Tuple<T1, T2, T3> MakeTuple3<T1, T2, T3>(params object[] items)
        {
            if (items == null || items.Length != 3)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return Tuple.Create<T1, T2, T3>((T1)items[0], (T2)items[1], (T3)items[2]);
        }

        private static Tuple<T1, T2, T3, T4> MakeTuple4<T1, T2, T3, T4>(params object[] items)
        {
            if (items == null || items.Length != 4)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return Tuple.Create<T1, T2, T3, T4>((T1)items[0], (T2)items[1], (T3)items[2], (T4)items[3]);
        }

        private static Tuple<T1, T2, T3, T4, T5> MakeTuple5<T1, T2, T3, T4, T5>(params object[] items)
        {
            if (items == null || items.Length != 5)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return Tuple.Create<T1, T2, T3, T4, T5>((T1)items[0], (T2)items[1], (T3)items[2], (T4)items[3], (T5)items[4]);
        }

        private static Tuple<T1, T2, T3, T4, T5, T6> MakeTuple6<T1, T2, T3, T4, T5, T6>(params object[] items)
        {
            if (items == null || items.Length != 6)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return Tuple.Create<T1, T2, T3, T4, T5, T6>((T1)items[0], (T2)items[1], (T3)items[2], (T4)items[3], (T5)items[4], (T6)items[5]);
        }

        private static Tuple<T1, T2, T3, T4, T5, T6, T7> MakeTuple7<T1, T2, T3, T4, T5, T6, T7>(params object[] items)
        {
            if (items == null || items.Length != 7)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return Tuple.Create<T1, T2, T3, T4, T5, T6, T7>((T1)items[0], (T2)items[1], (T3)items[2], (T4)items[3], (T5)items[4], (T6)items[5], (T7)items[6]);
        }

        /// <summary>
        /// The constructor is used because Tuple.Create with eight arguments would wrap the last
        /// value in a new one-item Rest tuple.
        /// </summary>
        private static Tuple<T1, T2, T3, T4, T5, T6, T7, TRest> MakeTuple8<T1, T2, T3, T4, T5, T6, T7, TRest>(params object[] items)
        {
            // The eighth item is already the Rest tuple, so it is not wrapped again.
            if (items == null || items.Length != 8)
                throw new ArgumentException("Number of item values is not of expected count.");
            else
                return new Tuple<T1, T2, T3, T4, T5, T6, T7, TRest>((T1)items[0], (T2)items[1], (T3)items[2], (T4)items[3], (T5)items[4], (T6)items[5], (T7)items[6], (TRest)items[7]);
        }

        /// <summary>
        /// Maps an argument count to the open generic Tuple definition; for example 3 gives
        /// Tuple&lt;,,&gt;, which CreateTupleType then closes. A count of 0 or above 8 throws.
        /// </summary>
        private static Type GetTupleType(int numberOfGenericParameters)
        {
            switch (numberOfGenericParameters)
            {
                case 1:
                    return typeof(Tuple<>);
                case 2:
                    return typeof(Tuple<, >);
                case 3:
                    return typeof(Tuple<, , >);
                case 4:
                    return typeof(Tuple<, , , >);
                case 5:
                    return typeof(Tuple<, , , , >);
                case 6:
                    return typeof(Tuple<, , , , , >);
                case 7:
                    return typeof(Tuple<, , , , , , >);
                case 8:
                    return typeof(Tuple<, , , , , , , >);
                default:
                    throw new ArgumentException("Tuple factory is designed only for tuples of 1 to 8 generic parameters.");
            }
        }

        #endregion

        #region Internal static methods

        /// <summary>
        /// These keys must match between GetObjectData, which writes only the items list, and
        /// CreateObject, which also accepts an optional type list.
        /// </summary>
        internal const string ORDERED_ITEMS_KEY = "orderedList";

        internal const string ORDERED_ITEMS_TYPES_KEY = "orderedItemsTypes";

        public static Type CreateTupleType(params Type[] genericParametersTypes)
        {
            if (genericParametersTypes == null)
                throw new ArgumentNullException("genericParametersTypes");
            // For example, typeof(int) and typeof(string) give Tuple<int, string>; an empty array
            // reaches GetTupleType with 0 and throws ArgumentException.
            return GetTupleType(genericParametersTypes.Length).MakeGenericType(genericParametersTypes);
        }
        #endregion

        #region IObjectFactory Members
        public object CreateObject(IDictionary members)
        {
            // The ordered item list is required and must be an IList; the type list below is
            // optional.
            if (!members.Contains(ORDERED_ITEMS_KEY) || !(members[ORDERED_ITEMS_KEY] is IList))
                throw new ArgumentException("Cannot create tuple from input argument, expected item is not available.");

            List<Type> itemsTypes = null;
            if (members.Contains(ORDERED_ITEMS_TYPES_KEY))
                itemsTypes = (List<Type>)members[ORDERED_ITEMS_TYPES_KEY];

            IList myItems = (IList)members[ORDERED_ITEMS_KEY];
            List<Type> objectTypes = new List<Type>();
            // When a type list is given, it fixes each generic argument and must have one type per
            // item.
            if (itemsTypes != null && itemsTypes.Count != myItems.Count)
                throw new InvalidOperationException("Number of items and generic parameter definition types must match.");

            for (int i = 0; i < myItems.Count; i++)
            {
                // Without a type list, runtime types decide the tuple type, so items [1, "a"] give
                // Tuple<int, string>. A null item has no runtime type and throws here.
                objectTypes.Add(itemsTypes == null ? myItems[i].GetType() : itemsTypes[i]);
            }

            // The method name comes from the item count; three items give MakeTuple3 closed over
            // their three types. Counts outside 1 to 8 find no such method.
            MethodInfo factoryMethod = this.GetType().GetMethod("MakeTuple" + objectTypes.Count, BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(objectTypes.ToArray());
            // The items go in as one object[] inside the argument array, filling the single params
            // parameter. Exceptions thrown inside MakeTupleN arrive wrapped in
            // TargetInvocationException.
            return factoryMethod.Invoke(null, new object[] { myItems.Cast<object>().ToArray() });
        }

        public IDictionary GetObjectData(object instance)
        {
            List<object> myItems = new List<object>();
            Type instanceType = instance.GetType();

            // Climbs to the topmost base type that still implements ITuple. A type derived from a
            // tuple is then read through the tuple's own item fields rather than its own.
            while (instanceType.BaseType != null && instanceType.BaseType.GetInterface("ITuple") != null)
                instanceType = instanceType.BaseType;

            // Item order is the order reflection returns these private fields. For an
            // eight-argument tuple, the Rest field supplies the nested tuple as the eighth item,
            // matching MakeTuple8.
            foreach (FieldInfo field in instanceType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                myItems.Add(field.GetValue(instance));
            }

            return new Dictionary<string, object> { { ORDERED_ITEMS_KEY, myItems } };
        }
        #endregion
    }
}
