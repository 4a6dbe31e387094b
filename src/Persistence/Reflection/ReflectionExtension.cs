using System;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    public static class ReflectionExtension
    {
        /// <summary>
        /// The method of the same name, parameter types and return type on another type, or null.
        /// </summary>
        public static MethodInfo FindCompatibleMethod(this Type type, MethodInfo method)
        {
            var found = type.GetMethod(method.Name,
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                null, method.GetParameters().Select(p => p.ParameterType).ToArray(), null);
            return found != null && found.ReturnType == method.ReturnType ? found : null;
        }
    }
}
