/*
 * Walks a type's inheritance chain. IterateBaseTypes yields every ancestor up to object, excluding
 * the type itself. IterateTypes adds the type in front. GetTypes returns the runtime type's
 * interfaces, then the type, then its ancestors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Common.Utils
{
    static internal class ReflectionUtils
    {
        public static IEnumerable<Type> IterateBaseTypes(Type t)
        {
            // Skipping t itself means a type with no base, such as object, yields nothing.
            t = t.BaseType;
            while (t != null)
            {
                yield return t;
                t = t.BaseType;
            }
        }

        public static IEnumerable<Type> IterateTypes(Type t)
        {
            return IterateBaseTypes(t).Prepend(t);
        }

        public static Type[] GetTypes(object obj)
        {
            var t = obj.GetType();
            // The interfaces come first and the type follows, so the order is interfaces, type,
            // then ancestors.
            var types = new List<Type>(t.GetInterfaces()) { t };
            types.AddRange(IterateBaseTypes(t));
            return types.ToArray();
        }
    }
}
