using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.Uvp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Uvp
{
	/// <summary>
	/// This class contains methods for conversion and reflection handling.
	/// </summary>
    public static class GeneralUtilities
	{
		/// <summary>
		/// Converts an ArrayList to an array of the most-specific common Type of all the elements in the ArrayList.
		/// If the most-specific common type turns out to be Object, a simple object array is returned.
		/// </summary>
		/// <param name="Source">The source ArrayList.</param>
		/// <returns>Array.</returns>
        public static object ArrayListToTypedArray(ArrayList Source)
		{
			// Need to somehow find the common ancestor of all the ArrayList's items
			// that is not Object. Which is wicked hard because Microsoft didn't implement
			// this method in the VB library library. So do it myself...

			Type TypeToUse;
			// Starts as the first element's type and only moves up the hierarchy; for Circle,
			// Shape, Square (Square derived from Shape) it ends as Shape and the result is
			// Shape[].
			Array ReturnVal;
			int i;
			int n;

			if (Source == null)
				return null;

			// An empty list has no common type and gives an empty object array.
			if (Source.Count == 0)
				return Source.ToArray();

			// A null first element throws here.
			TypeToUse = Source[0].GetType();

			// look at ea item to find common ancestor
			for (i = 0, n = Source.Count; i < n; i++)
			{
				// A null element throws here, because GetType is called on every element.
				Type CurType = Source[i].GetType();

				// is CurType same as TypeToUse or FromBase a
				// descendent of TypeToUse?
				if (CurType == TypeToUse || ReflectionUtilities.IsTypeOrDescendant(CurType, TypeToUse))
				{
					// yes; no need to do anything special
				}
				// is TypeToUse a descendent of theNewBase?
				else if (ReflectionUtilities.IsTypeOrDescendant(TypeToUse, CurType))
				{
					// yes; theNewBase is as least as high in the hierarchy as t,
					// if not higher
					TypeToUse = CurType;
				}
				else
				{
					// Siblings: go up from TypeToUse to the first base CurType also descends from.
					while (!ReflectionUtilities.IsTypeOrDescendant(CurType, TypeToUse))
						TypeToUse = TypeToUse.BaseType;

					// have hit Object; that's as high as it goes
					if (TypeToUse == typeof(object))
						return Source.ToArray();
				}
			}

			// The element type is created at run time, so callers get an Array typed as TypeToUse
			// and must cast it themselves.
			ReturnVal = Array.CreateInstance(TypeToUse, Source.Count);

			// copy items over to return value
			for (i = 0, n = Source.Count; i < n; i++)
			{
				ReturnVal.SetValue(Source[i], i);
			}

			return ReturnVal;
		}

		/// <summary>
		/// Gets the assemblies.
		/// </summary>
		/// <param name="StartupAssembly">The startup assembly.</param>
		/// <returns></returns>
        public static List<Assembly> GetAssemblies(Assembly StartupAssembly)
        {
            // Holds full names of assemblies already loaded, the startup assembly's among them, so
            // a reference back to it does not add it a second time.
            List<string> namesList = new List<string> { StartupAssembly.FullName };
            Stack<Assembly> loadingStack = new Stack<Assembly>();
            List<Assembly> assemblies = new List<Assembly>();

            loadingStack.Push(StartupAssembly);
            assemblies.Add(StartupAssembly);

            do
            {
                // The walk is depth-first because of the stack; the result order follows
                // discovery, not dependency order.
                Assembly ass = loadingStack.Pop();
                foreach (AssemblyName assName in ass.GetReferencedAssemblies())
                {

                    if (!namesList.Contains(assName.FullName))
                    {
                        // Assembly.Load throws if a referenced assembly can't be resolved, and
                        // that aborts the whole walk.
                        Assembly newAssembly = Assembly.Load(assName);
                        loadingStack.Push(newAssembly);
                        assemblies.Add(newAssembly);
                        namesList.Add(assName.FullName);
                    }
                }
            }
            while (loadingStack.Count > 0);

            return assemblies;
        }

		/// <summary>
		/// Convert enumerated type <see cref="DcAggregationFunctions"/> to string.
		/// </summary>
		/// <param name="AggregationFunction"></param>
		/// <returns></returns>
        public static string toString(this DcAggregationFunctions AggregationFunction)
        {
            // The zero value of the enum always maps to an empty string and is never localized.
            if (AggregationFunction == default(DcAggregationFunctions))
                return string.Empty;

            // Throws KeyNotFoundException for a value that is not a declared member, such as a
            // combined or cast integer.
            var Name = SharedObjects.DcAggregationFunctionsNames[AggregationFunction];

            // A non-empty localized entry under the enum member's name wins. The switch below is
            // reached only when none is found, and it uses the English name as the fallback.
            var alias = Singleton<LRS>.Instance[LRS.NamespaceCore, Name, string.Empty];
            if (!string.IsNullOrEmpty(alias))
                return alias;

            switch (AggregationFunction)
            {
                case DcAggregationFunctions.All:    return Singleton<LRS>.Instance[LRS.NamespaceCore, "All",      "All"];
                case DcAggregationFunctions.Avg:    return Singleton<LRS>.Instance[LRS.NamespaceCore, "Avg",      "Avg"];
                case DcAggregationFunctions.Count:  return Singleton<LRS>.Instance[LRS.NamespaceCore, "Count",    "Count"];
                case DcAggregationFunctions.Max:    return Singleton<LRS>.Instance[LRS.NamespaceCore, "Max",      "Max"];
                case DcAggregationFunctions.Min:    return Singleton<LRS>.Instance[LRS.NamespaceCore, "Min",      "Min"];
                case DcAggregationFunctions.Sum:    return Singleton<LRS>.Instance[LRS.NamespaceCore, "Sum",      "Sum"];
                default: return string.Empty;
            }
        }
    }
}
