/*
 * Holds shared values for the Uvp reflection code: zero-length arrays, cached Type handles, an
 * en-US culture, equality comparers, a name table for the aggregation enum and a registry of
 * processor types. The static constructor fills everything once, before first use. None of the
 * properties has a setter, so only the processor type list changes afterwards, through the add and
 * clear methods. GeneralUtilities.toString reads the name table, and ReflectionUtilities uses the
 * cached types and empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Common.Uvp
{

    public static class SharedObjects
    {
        /// <summary>
        /// This object serves as general collection of <see cref="UvProcessor" />-descendant types
        /// that are valid for <see cref="UvProcessor.FindUvProcessor(string, string, out UvProcessor, string)" />.
        /// </summary>
        private static List<Type> _UvProcessorTypes;

        static SharedObjects()
        {
            EmptyArrayType = new Type[0];
            EmptyArrayColor = new Color[0];
            EmptyArrayString = new String[0];
            EmptyArrayObject = new object[0];
            EmptyArrayUvpPropertyInfo = new UvpPropertyInfo[0];
            EmptyArrayPropertyInfo = new PropertyInfo[0];
            StringArrayType = typeof(string[]);
            ColorArrayType = typeof(Color[]);
            UvpUvProcessorAttributeType = typeof(UvpUvProcessorAttribute);
            ColorType = typeof(Color);
            UvpAttributeType = typeof(UvpAttribute);
            UvpClassAttributeType = typeof(UvpClassAttribute);
            UvcClassAttributeType = typeof(UvcClassAttribute);
            UvpPropertyAttributeType = typeof(UvpPropertyAttribute);
            UvcPropertyAttributeType = typeof(UvcPropertyAttribute);
            DcAggregationFunctionsType = typeof (DcAggregationFunctions);
            IntType = typeof(int);
            DoubleType = typeof(double);
            StringType = typeof(string);
            BooleanType = typeof(bool);
            ObjectType = typeof(object);
            // GetCultureInfo returns a cached, read-only instance, and culture names match
            // case-insensitively, so "en-Us" resolves to en-US.
            EnUsCulture = CultureInfo.GetCultureInfo("en-Us");
            UvpClassInfoEqualityComparer = new UvpClassInfoEqualityComparer();
            UvcClassAttributeEqualityComparer = new UvcClassAttributeEqualityComparer();

            _UvProcessorTypes = new List<Type>();

            // Add to AggregationFunctionsDictionary
            DcAggregationFunctionsNames = new Dictionary<DcAggregationFunctions, string>();

            foreach (DcAggregationFunctions dcAggregationFunction in Enum.GetValues(typeof(DcAggregationFunctions)))
            {
                // Enum.GetName uses DcAggregationFunctionsType, so this loop must stay after that
                // assignment; two enum names sharing one value would make Add throw and fail the
                // type initializer.
                DcAggregationFunctionsNames.Add(dcAggregationFunction, Enum.GetName(DcAggregationFunctionsType, dcAggregationFunction));
            }
        }

        #region Static Public Properties

        #region Reflection Static Properties

        /// <summary>
        /// Zero-length arrays let callers return an empty result without allocating; for example,
        /// ReflectionUtilities.GetProperty returns EmptyArrayPropertyInfo when either argument is
        /// null.
        /// </summary>
        public static Type[] EmptyArrayType { get; }

        public static Color[] EmptyArrayColor { get; }

        public static String[] EmptyArrayString { get; }

        public static UvpPropertyInfo[] EmptyArrayUvpPropertyInfo { get; }

        public static PropertyInfo[] EmptyArrayPropertyInfo { get; }

        public static Type StringArrayType { get; }

        public static Type ColorArrayType { get; }

        public static Type UvpUvProcessorAttributeType { get; }

        public static Type ColorType { get; }

        public static Type UvpAttributeType { get; }

        public static Type UvpClassAttributeType { get; }

        public static Type UvcClassAttributeType { get; }

        public static Type UvpPropertyAttributeType { get; }

        public static Type UvcPropertyAttributeType { get; }
        public static Type DcAggregationFunctionsType { get; }

        public static Type IntType { get; }

        public static Type DoubleType { get; }

        public static Type StringType { get; }

        public static Type BooleanType { get; }

        #endregion

        public static object[] EmptyArrayObject { get; }

        public static CultureInfo EnUsCulture { get; }

        /// <summary>
        /// ReflectionUtilities.GetEnumerableType stops climbing base types when it reaches this
        /// type.
        /// </summary>
        public static Type ObjectType { get; }

        public static UvpClassInfoEqualityComparer UvpClassInfoEqualityComparer { get; }

        public static UvcClassAttributeEqualityComparer UvcClassAttributeEqualityComparer { get; }

        /// <summary>
        /// Each read wraps the current list in a new read-only view, so callers see later additions
        /// but cannot add or remove entries.
        /// </summary>
        public static IList<Type> UvProcessorTypes => _UvProcessorTypes.AsReadOnly();

        #region AggregationDictionaries

        /// <summary>
        /// GeneralUtilities.toString looks up a value's name here before asking LRS for an alias.
        /// </summary>
        public static Dictionary<DcAggregationFunctions, string> DcAggregationFunctionsNames { get; }

        #endregion AggregationDictionaries

        #endregion Static Public Properties

        #region Static Internal Methods

        /// <summary>
        /// Views already returned by UvProcessorTypes wrap this same list, so they also show it
        /// empty.
        /// </summary>
        internal static void ClearUvProcessorTypes()
        {
            _UvProcessorTypes.Clear();
        }

        public static void AddUvProcessorType(Type UvProcessorType)
        {
            // Repeated registrations are ignored, so each type appears once; the check scans the
            // list linearly.
            if (_UvProcessorTypes.Contains(UvProcessorType))
                return;

            _UvProcessorTypes.Add(UvProcessorType);
        }

        #endregion Static Internal Methods
    }
}
