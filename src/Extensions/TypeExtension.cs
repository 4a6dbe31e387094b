/*
 * Finds, through reflection, the types that can be assigned to a given type, and reads the
 * interfaces a type declares itself. Assemblies that are not passed in default to those loaded in
 * the current AppDomain.
 */
namespace QUADATO.Harness.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

	/// <summary>A type extension.</summary>
	public static class TypeExtension
    {
        /// <summary>
        /// Method vracia odvodené typy daného typu vnútri priložených alebo všetkých assemblies.
        /// </summary>
        public static IEnumerable<Type> GetDerivedTypes<T>(IEnumerable<Assembly> assemblies = null)
        {
            return GetDerivedTypes(typeof(T), assemblies);
        }

        public static IEnumerable<Type> GetDerivedTypes(this Type type, IEnumerable<Assembly> assemblies = null)
        {
            if (type == null)
            {
                return Enumerable.Empty<Type>();
            }

            // The type itself is excluded, while implementers of an interface count as derived.
            // Where is deferred, so the filter runs only when the result is enumerated.
            return (assemblies ?? AppDomain.CurrentDomain.GetAssemblies()).SelectManyTryCatch(a => a.GetTypes()).Where(t => type.IsAssignableFrom(t) && type != t);
        }

        public static IDictionary<Type, List<Type>> GetDerivedTypes(this IEnumerable<Type> types, IEnumerable<Assembly> assemblies = null)
        {
            // Distinct keeps ToDictionary from throwing on repeated types.
            var result = types.EmptyIfNull().Distinct().ToDictionary(t => t, t => new List<Type>());
            if (result.Count == 0)
            {
                // With no types there is nothing to match, so the assembly scan is skipped.
                return result;
            }

            // Each scanned type is tested against every key, so it can land in several lists:
            // FileStream goes under both Stream and IDisposable. Unlike the single-type overload,
            // a key type found in the assemblies is also listed under itself.
            foreach (var type in (assemblies ?? AppDomain.CurrentDomain.GetAssemblies()).SelectManyTryCatch(a => a.GetTypes()))
            {
                foreach (var key in result)
                {
                    if (key.Key.IsAssignableFrom(type))
                    {
                        key.Value.Add(type);
                    }
                }
            }

            return result;
        }

        public static bool ImplementsInterface<T>(this Type type)
        {
            // Null gives false, and an interface passed as its own T also gives false, because
            // GetInterfaces doesn't list the type itself.
            return type != null && type.GetInterfaces().Contains(typeof(T));
        }

        public static IEnumerable<Type> GetDirectInterfaces(this Type type)
        {
            // Removes what the base type implements, so interfaces pulled in through a direct
            // interface stay: for B : A, IX where IX : IY and A : IZ, the result is IX and IY. An
            // interface type has no base type and returns all of its interfaces.
            return (type.BaseType == null) ? type.GetInterfaces() : type.GetInterfaces().Except(type.BaseType.GetInterfaces());
        }

        public static IEnumerable<System.Type> GetDirectInterfacesWithAttribute(this System.Type type, System.Type attributeType)
        {
            return GetDirectInterfaces(type).Where(i => i.GetCustomAttribute(attributeType) != null);
        }

        public static T GetAttributeOfFirstDirectInterface<T>(this System.Type type) where T : System.Attribute
        {
            // "First" follows the order of GetInterfaces, which is not guaranteed, so a type with
            // several matching interfaces has no fixed winner.
            foreach (var interfaceType in GetDirectInterfaces(type))
            {
                var attribute = interfaceType.GetCustomAttribute<T>();
                if (attribute != null)
                {
                    return attribute;
                }
            }
            return null;
        }
    }
}
