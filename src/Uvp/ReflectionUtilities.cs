using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using QUADATO.Harness.Common.Extensions;
using System.Linq;

namespace QUADATO.Harness.Common.Uvp
{
	/// <summary>
	/// This class contains methods for working with .NET reflection.
	/// </summary>
	public static class ReflectionUtilities
	{
		/// <summary>
		/// Types that implement IEnumerable but are to be treated as scalars; string would
		/// otherwise count as an enumerable of char.
		/// </summary>
		internal static List<Type> NotEnumerableTypes;

		static ReflectionUtilities()
		{
			NotEnumerableTypes = new List<Type>
				                     {
					                     typeof(String)
				                     };
		}

		#region Property Flags

		/// <summary>
		/// Property attributes; can be combined to describe specific kind of property.
		/// </summary>
		public enum PropertyFlags
		{
			/// <summary>
			/// Indicates that only the properties of the specified type must be taken into account,
			/// without regard to inheritance or implementation of interfaces.
			/// </summary>
			OnlyDirectMembers = 0x1,
			/// <summary>
			/// Indicates that evaluated property must have public getter.
			/// </summary>
			GetterRequired = 0x2,
			/// <summary>
			/// Indicates that evaluated property must have public setter.
			/// </summary>
			SetterRequired = 0x4
		}

		#endregion

		#region Examining Type Properties

		/// <summary>
		/// Gets the property.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="requirements">The requirements.</param>
		/// <returns></returns>
		public static PropertyInfo GetProperty(Type type, string propertyName, PropertyFlags requirements)
		{
			if ((type == null) || string.IsNullOrEmpty(propertyName))
				return null;

			// Type.GetProperty(name) searches only public instance and static members and throws
			// AmbiguousMatchException when several match, for example hidden or overloaded
			// indexers.
			var property = type.GetProperty(propertyName);
			if (property == null)
				return null;

			// The declaring type differs for inherited properties, so this flag rejects anything
			// defined on a base class.
			if (requirements.HasFlag(PropertyFlags.OnlyDirectMembers) && (type != property.DeclaringType))
				return null;

			// GetGetMethod and GetSetMethod return only public accessors, so a private getter or
			// setter fails these checks.
			if (requirements.HasFlag(PropertyFlags.GetterRequired) && (property.GetGetMethod() == null))
				return null;

			if (requirements.HasFlag(PropertyFlags.SetterRequired) && (property.GetSetMethod() == null))
				return null;

			return property;
		}

		/// <summary>
		/// Gets the <see cref="PropertyInfo"/> objects representing the properties of a specific type
		/// that has read and write methods and return or take a specific type as argument.
		/// </summary>
		/// <param name="type">The evaluated type.</param>
		/// <param name="propertyType">The needed <see cref="PropertyInfo.PropertyType"/> Type.</param>
		/// <returns></returns>
		public static PropertyInfo[] GetProperty(Type type, Type propertyType)
		{
			if ((type == null) || (propertyType == null))
				return SharedObjects.EmptyArrayPropertyInfo;

			// Requires an exact type match; properties of a derived type or of the nullable form
			// are not returned.
			return type.GetProperties()
			           .Where(property => (property.PropertyType == propertyType) &&
			                              (property.GetMethod != null) &&
			                              (property.SetMethod != null))
			           .ToArray();
		}

		/// <summary>
		/// Gets the custom attribute from type or the interfaces that type implements.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="attributeType">Type of the attribute.</param>
		/// <param name="searchInterfaces">if set to <c>true</c> [search interfaces].</param>
		/// <returns></returns>
		public static Attribute TypeGetCustomAttribute(Type type, Type attributeType, bool searchInterfaces)
		{
			if ((type == null) || (attributeType == null))
				return null;

			var attributes = type.GetCustomAttributes(attributeType,
				                                          false);
			// Looks only at attributes declared directly on the type. If more than one is found
			// (AllowMultiple), null is returned instead of picking one.
			if (attributes.Length == 1)
				return attributes[0] as Attribute;

			// Interfaces are consulted only when the type has none of its own. Their order comes
			// from GetInterfaces, which is not guaranteed, so with several candidates the first
			// found is arbitrary.
			if (((attributes.Length == 0) && type.IsClass) && searchInterfaces)
			{
				return type.GetInterfaces()
				           .Select(i => i.GetCustomAttribute(attributeType))
				           .WhereNotNull()
				           .FirstOrDefault();
			}

			return null;
		}

		/// <summary>
		/// Gets the custom attribute from a <see cref="PropertyInfo"/>.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="attributeType">Type of the attribute.</param>
		/// <returns></returns>
		public static Attribute PropertyGetCustomAttribute(PropertyInfo property, Type attributeType)
		{
			if ((property == null) || (attributeType == null))
				return null;

			// Inherited attributes are included; PropertyInfo.GetCustomAttributes would ignore the
			// inherit flag. As above, several matches yield null.
			var attributes = Attribute.GetCustomAttributes(property, attributeType, true);
			if (attributes.Length == 1)
				return attributes[0] as Attribute;

			return null;
		}

		/// <summary>
		/// Gets the class members that are to be exported (which equals reading Uvp Properties).
		/// Attribute:UvpPropertyAttribute
		/// </summary>
        /// <param name="uvpClass">UvpClassInfo.</param>
        /// <param name="searchInterfaces">If the search algorithm should look in inherited interfaces.</param>
        /// <returns>List of Uvp properties.</returns>
		public static List<UvpPropertyInfo> GetClassProperties(UvpClassInfo uvpClass, bool searchInterfaces)
		{
			// Any reflection failure, including a null uvpClass, makes the method return null
			// rather than an empty list; callers must check for it.
			try
			{
				var propReturnList = new List<UvpPropertyInfo>();
                
                //Get the properties in the specific class
                var allProps = uvpClass.Type.GetProperties().Union(uvpClass.Type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic)).ToList();

				// Runs backwards so that RemoveAt does not shift the elements not yet visited.
				for (var i = allProps.Count-1; i >= 0; i--)
				{
					//Remove properties without get accessor, public or not
					var prop = allProps[i];
					if (prop.GetGetMethod(true) == null)
					{
						allProps.RemoveAt(i);
						continue;
					}

					//Remove properties that doesn't have the correct attribute
					var atts = PropertyGetCustomAttribute(prop, SharedObjects.UvpPropertyAttributeType);
					// PropertyGetCustomAttribute returns null for zero or several attributes, so
					// properties carrying more than one are dropped.
					if (!(atts is UvpPropertyAttribute))
						allProps.RemoveAt(i);
				}

				//Iterate the remaining properties
				foreach (var p in allProps)
				{
					var info = new UvpPropertyInfo(p,
                                                   uvpClass,
												   PropertyGetCustomAttribute(p, SharedObjects.UvpPropertyAttributeType) as UvpPropertyAttribute);
					propReturnList.Add(info);
				}

				//If you want to search for Uvp Attributes implemented in interfaces implemented by the class
				if (searchInterfaces)
					propReturnList.AddRange(GetUvpPropertiesInInterfaces(uvpClass));

				return propReturnList;
			}
			catch (Exception)
			{
				return null;
			}
		}

        /// <summary>
        /// Gets all UvpProperties defined in the provided UvpClassInfos Interfaces
        /// </summary>
        /// <param name="uvpClass"></param>
        /// <returns>List of Uvp Property Info</returns>
        public static List<UvpPropertyInfo> GetUvpPropertiesInInterfaces(UvpClassInfo uvpClass)
        {
            if (uvpClass == null) return new List<UvpPropertyInfo>();

            // Only directly listed interfaces are searched, and the attribute itself is not passed
            // to UvpPropertyInfo, unlike in GetClassProperties.
            return uvpClass.Type
                .GetInterfaces()
                .Select(i => i.GetTypeInfo())
                .SelectMany(tI => tI.GetProperties())
                .Select(p => Tuple.Create(p, p.GetCustomAttribute(SharedObjects.UvpPropertyAttributeType, false) as UvpPropertyAttribute))
                .Where(t => t.Item2 != null)
                .Select(t => new UvpPropertyInfo(t.Item1, uvpClass))
                .ToList();
        }

        /// <summary>
        /// Gets a list of the Uvc properties
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetUvcProperties(Type type)
        {
            // A null type or a reflection failure returns null. Both public and non-public
            // instance properties are scanned.
            try
            {
                //Get the properties in the specific class
                var allProps = type.GetProperties().Union(type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic));
                var result = allProps.Where(pInfo => PropertyGetCustomAttribute(pInfo, typeof(UvcPropertyAttribute)) != null);
                return result.Select(pInfo => pInfo.Name).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Getting/Setting Properties of an Object

        /// <summary>
        /// Sets the property named <c>propertyName</c> of the given object with <c>value</c>.
        /// </summary>
        /// <param name="objectToModify">The object to modify.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static bool SetProperty(object objectToModify, string propertyName, object value)
        {
            // A null value is refused, so this method can never clear a property to null.
            if (objectToModify == null ||
                string.IsNullOrEmpty(propertyName) ||
                value == null)
                return false;

            var property = objectToModify.GetType().GetProperty(propertyName);
            // GetSetMethod() without arguments returns only a public setter, so read-only or
            // privately set properties return false.
            return (property?.GetSetMethod() != null) &&
                   SetProperty(objectToModify, property, value);
        }

        /// <summary>
        /// Sets the given property of the specified object with <paramref name="value" />.
        /// </summary>
        /// <param name="objectToModify">The object to modify.</param>
        /// <param name="property">The <see cref="System.Reflection.PropertyInfo" /> representing property to modify.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static bool SetProperty(object objectToModify, PropertyInfo property, object value)
        {
            var setMethod = property?.GetSetMethod();
            if ((objectToModify == null) || (setMethod == null) || (value == null))
                return false;

            try
            {
                // Exceptions thrown inside the setter or from a type mismatch arrive wrapped and
                // are reported only as false.
                setMethod.Invoke(objectToModify,
                                 new[]
                                 {
                                     value
                                 });

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Type validity checking

        /// <summary>
        /// Determines whether the specified property represents numeral type.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        public static bool? PropertyIsNumeric(PropertyInfo property)
        {
            // Null means no public getter or no property, which is distinct from false (not
            // numeric).
            if (property?.GetGetMethod() == null)
                return null;

            return IsNumeric(property.GetGetMethod().ReturnType);
        }

        /// <summary>
        /// Determines whether the specified type represents numeral type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static bool IsNumeric(Type type)
        {
            return IsFloat(type) ||
                   IsInteger(type);
        }

        /// <summary>
        /// Determines whether the specified type represents integer numeral type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static bool IsInteger(Type type)
        {
            // Enums report their underlying TypeCode, so an enum with an int base counts as
            // integer; a null type gives Empty and returns false.
            var typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                return true;
                case TypeCode.Object:
                // Nullable<T> reports TypeCode.Object, so it is unwrapped once and its underlying
                // type is checked.
                return type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)) && IsInteger(Nullable.GetUnderlyingType(type));
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified type represents floating-point numeral type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static bool IsFloat(Type type)
        {
            var typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                return true;
                case TypeCode.Object:
                return type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)) && IsFloat(Nullable.GetUnderlyingType(type));
            }

            return false;
        }

        /// <summary>
        /// Determines the specified type implement IEnumerable and returns its
        /// element type if so.
        /// </summary>
        /// <param name="enumerationImplementer"></param>
        /// <returns></returns>
        public static Type GetEnumeratedType(Type enumerationImplementer)
        {
            if (enumerationImplementer == null ||
                NotEnumerableTypes.Contains(enumerationImplementer))
            {
                return null;
            }

            // We need to take a bit of extra care to make this method work with
            // arrays (each of which corresponds to a type of its own).
            Type result = enumerationImplementer.GetElementType();

            // Non-array types may implement the IEnumerable<T> interface.
            if (result == null)
            {
                // Looked up by metadata name; a type that implements IEnumerable<T> for several T
                // throws AmbiguousMatchException here. The interface itself does not list itself.
                result = enumerationImplementer.IsGenericType && enumerationImplementer.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                    ? enumerationImplementer
                    : enumerationImplementer.GetInterface("IEnumerable`1");

                if (result == null)
                {
                    return null;
                }

                Type[] parameters = result.GetGenericArguments();

                if (parameters.Length != 1)
                {
                    return null;
                }

                result = parameters[0];
            }

            return result;
        }

        #endregion

        public static Type GetEnumerableType(Type typeOfTheSet)
        {
            // String is returned as itself, not as an enumerable of char.
            if (NotEnumerableTypes.Contains(typeOfTheSet))
                return typeOfTheSet;

            // find if any of the type's ancestors is an enumerable
            // (if typeOfTheSet is actually an array, this is peanuts; just use ElementType)
            if (typeOfTheSet.IsArray)
                return typeOfTheSet.GetElementType();

            if (IsEnumerable(typeOfTheSet))
            {
                // nope, it isn't an array
                do
                {
                    // look for ancestors whose first parameterized
                    // type is our ancestor
                    var args = typeOfTheSet.GetGenericArguments();
                    // For List<int> this returns int at once. For a non-generic subclass of
                    // List<int> the loop climbs to the base and returns int.
                    if (args.Length == 1)
                        return args[0];

                    // move up a level
                    typeOfTheSet = typeOfTheSet.BaseType;
                    // Only single-argument generics are recognised; Dictionary<K,V> walks up to
                    // object and ends as typeof(Object).
                    args = typeOfTheSet?.GetGenericArguments();
                    if (args != null && args.Length == 1)
                        return args[0];
                } while (typeOfTheSet != null && typeOfTheSet != SharedObjects.ObjectType);

                // downcast to object if all else fails
                return typeof(Object);
            }

            // Non-enumerable types are returned unchanged, so the caller cannot tell an element
            // type from a scalar.
            return typeOfTheSet;
        }

        public static Type CreateArrayType(Type arrayItemType)
        {
            if (arrayItemType == null)
                return null;

            //very simple method
            var prototype = Array.CreateInstance(arrayItemType, 0);
            return prototype.GetType();
        }

        /// <summary>
        /// Counts jagged nesting: int[][] gives 2. A rank-2 array such as int[,] gives 1. A null
        /// argument throws.
        /// </summary>
        public static int GetArrayOfArraysRank(Type array)
        {
            int depth = 0;

            var arrayType = array;
            while (arrayType.IsArray)
            {
                depth += 1;
                arrayType = arrayType.GetElementType();
            }

            return depth;
        }

        public static Type GetArrayOfArraysType(Type array)
        {
            if (array == null)
                return null;

            while (array.IsArray)
                array = array.GetElementType();

            return array;
        }

        /// <summary>
        /// Returns true if the examined type is the same or a decendant from the base.
        /// </summary>
        /// <param name="examinedType"></param>
        /// <param name="examinedBase"></param>
        /// <returns></returns>
        public static bool IsTypeOrDescendant(Type examinedType, Type examinedBase)
        {
            if (examinedType == examinedBase) return true;

            // Walks base classes only, so an interface as examinedBase never matches unless the
            // types are equal. A null examinedType throws.
            while (examinedType.BaseType != null)
            {
                examinedType = examinedType.BaseType;
                if (examinedType == examinedBase) return true;
            }

            return false;
        }
        
        public static bool IsTypeDescendantOrInterface(Type examinedType, Type examinedBase)
        {
            // Value types are not classes, so a struct or enum base goes down the interface path
            // and fails unless examinedType is the same type.
            if (examinedBase.IsClass)
                return IsTypeOrDescendant(examinedType, examinedBase);

            if (examinedType.GetInterfaces().Contains(examinedBase))
                return true;

            var examinedAncestor = examinedType.BaseType;
            while (examinedAncestor != null )
            {
                if (examinedAncestor.GetInterfaces().Contains(examinedBase))
                    return true;

                examinedAncestor = examinedAncestor.BaseType;
            }

            return false;
        }

        public static bool IsPropertyInvokable(PropertyInfo property, Type invokedOn)
        {
            if ((property.DeclaringType.IsClass || property.DeclaringType.IsValueType) &&
                (invokedOn.IsClass || invokedOn.IsValueType))
                return IsTypeOrDescendant(invokedOn, property.DeclaringType);

            if (property.DeclaringType.IsInterface &&
                invokedOn.IsInterface)
                return IsInterfaceDescendant(invokedOn, property.DeclaringType);

            if (invokedOn.IsInterface && property.DeclaringType.IsClass)
            {
                // Matches by name and getter return type only. A property without a getter on
                // either side throws NullReferenceException.
                return invokedOn.GetProperties().Any(propInInterface => (propInInterface.Name == property.Name) && (propInInterface.GetGetMethod().ReturnType == property.GetGetMethod().ReturnType));
            }

            if (invokedOn.IsClass && property.DeclaringType.IsInterface)
                return invokedOn.GetInterfaces().Contains(property.DeclaringType);

            return false;
        }

        public static bool IsInterfaceDescendant(Type examinedInterface, Type baseInterface)
        {
            if (examinedInterface == baseInterface)
                return true;

            // Recursion keeps going while a match is found; GetInterfaces already returns
            // inherited interfaces, so the deeper calls mostly repeat work.
            return examinedInterface.GetInterfaces()
                                    .Select(i => i.GetTypeInfo())
                                    .Any(tI => ((Type)tI == baseInterface) ||
                                               IsInterfaceDescendant(tI, baseInterface));
        }

        public static bool IsEnumerable(Type examinedType)
        {
            if (NotEnumerableTypes.Contains(examinedType))
                return false;

            // Matched by full name; arrays and strings implement IEnumerable, which is why string
            // is excluded above.
            return examinedType?.GetInterface("System.Collections.IEnumerable") != null;
        }


        #region Private Static Methods

        /// <summary>
        /// Gets the UVP properties in the given interface.
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="listToAddTo"></param>
        /// <returns></returns>
        private static bool GetUvpPropertiesInInterface(Type interfaceType, List<PropertyInfo> listToAddTo)
        {
            if ((interfaceType == null) || (listToAddTo == null) || !interfaceType.IsInterface)
                return false;

            interfaceType.GetProperties()
                            .Where(p => p.GetGetMethod() != null)
                            .Select(
                                p => Tuple.Create(p, p.GetCustomAttribute(SharedObjects.UvpPropertyAttributeType) as UvpPropertyAttribute))
                            .Where(t => t.Item2 != null)
                            .Select(t => t.Item1)
                            .ForEach(listToAddTo.Add);

            // Recurses into inherited interfaces and stops at the first one that returns false. A
            // property reachable through two paths is added twice.
            return interfaceType.GetInterfaces()
                                .All(i => GetUvpPropertiesInInterface(i, listToAddTo));
        }

        #endregion
    }
}
