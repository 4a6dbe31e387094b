/*
 * Extends the serialization type registry and its per-type info so that tuple types, and classes
 * deriving from them, can be written and rebuilt. Registering a generic type first registers its
 * closed type arguments, which ClassSerializationInfoEx's constructor then looks up through the
 * shared Instance collection. Types implementing an interface named ITuple get a
 * ClassSerializationInfoEx in Tuple mode backed by a TupleFactory. For a derived tuple class, its
 * topmost ITuple ancestor is registered too, because CreateObject builds that ancestor through the
 * factory and copies its fields into a fresh instance of the derived class.
 */
using QUADATO.Harness.Common.Persistence.Serialization.Formaters;
using QUADATO.Harness.Common.Persistence.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    public class ClassSerializationInfoCollectionEx : ClassSerializationInfoCollection
    {
        public ClassSerializationInfoCollectionEx()
        {
        }

        /// <summary>
        /// Open parameters such as the T of List&lt;T&gt; are skipped; only closed arguments like
        /// the int of List&lt;int&gt; name a concrete type to register.
        /// </summary>
        private void RegisterGenericParametersIfNeeded(Type type)
        {
            if (type != null && type.IsGenericType)
            {
                foreach (var genericParam in type.GetGenericArguments())
                {
                    // register type parameters which are not open generic parameters
                    if (genericParam.IsGenericParameter == false)
                    {
                        RegisterTypeIfNeeded(genericParam);
                    }
                }
            }
        }

        public override ClassSerializationInfo RegisterType(Type type)
        {
            // Type arguments are registered before the type itself, so their info is already
            // present when the ClassSerializationInfoEx constructor looks them up.
            RegisterGenericParametersIfNeeded(type);
            return base.RegisterType(type);
        }

        public override ClassSerializationInfo CreateSerializationInfo(Type type, string name, string keyProperty, SerializedClassAttribute attrib)
        {
            // Without an attribute tag name, the tag recorded for this name is replaced by one
            // that XmlFormatterEx derives from the type.
            if (attrib == null || string.IsNullOrWhiteSpace(attrib.TagName))
            {
                _tagNameReplacements[name] = XmlFormatterEx.GenerateTypeXmlSafeName(type);
            }

            // The interface is matched by simple name only, so an interface named ITuple in any
            // namespace qualifies.
            if (type.GetInterface("ITuple") != null)
            {
                var tupleBaseType = type;

                // The loop stops at the highest ancestor that still implements ITuple; a class
                // deriving directly from a generic tuple type stops at that tuple type, since
                // object does not implement it.
                while (tupleBaseType.BaseType != null
                    && tupleBaseType.BaseType.GetInterface("ITuple") != null)
                {
                    tupleBaseType = tupleBaseType.BaseType;
                }

                if (tupleBaseType != type) // Inherited tuple, expect non-generic
                {
                    // This gives CreateObject an info entry to fetch later for the base tuple's
                    // type arguments.
                    RegisterTypeIfNeeded(tupleBaseType);
                }

                // Tuples bypass the base info creation and always get Tuple mode with the caller's
                // key property.
                return new ClassSerializationInfoEx(type, name, SerializeType.Tuple, keyProperty);
            }

            return base.CreateSerializationInfo(type, name, keyProperty, attrib);
        }
    }

    public class ClassSerializationInfoEx : ClassSerializationInfo
    {
        /// <summary>
        /// Stays null for non-generic types; for generic ones it holds argument infos in
        /// declaration order, with open parameters left out.
        /// </summary>
        protected List<ClassSerializationInfo> genericParameters;

        /// <summary>
        /// Skip(0) hands out a sequence over the list rather than the list itself, so callers
        /// cannot add to it.
        /// </summary>
        public IEnumerable<ClassSerializationInfo> GenericParameters => genericParameters.Skip(0);

        public ClassSerializationInfoEx(Type type, string tagName, SerializeType mode, string keyPropertyName)
            : this(type, tagName, mode, null, null, keyPropertyName)
        {
        }

        public ClassSerializationInfoEx(Type type, string tagName, SerializeType mode)
            : this(type, tagName, mode, null, null, null)
        {
        }

        public ClassSerializationInfoEx(Type type, string tagName, SerializeType mode, IObjectFactory factory, Serialization.Parsers.IObjectParser parser, string keyPropertyName)
            : base(type, tagName, mode, factory, parser, keyPropertyName)
        {
            if (type.IsGenericType)
            {
                genericParameters = new List<ClassSerializationInfo>();

                foreach (var genericParam in type.GetGenericArguments())
                {
                    if (genericParam.IsGenericParameter == false)
                    {
                        // Looked up in the shared Instance collection, not necessarily the
                        // collection creating this info.
                        genericParameters.Add(ClassSerializationInfoCollection.Instance.GetClassInfo(genericParam));
                    }
                }
            }

            if (mode == SerializeType.Tuple)
            {
                // The TupleFactory's GetObjectData and CreateObject replace the base logic in the
                // overrides below.
                _serializeMode = SerializeMode.Tuple;
                _objectFactory = new TupleFactory();
            }
        }

        public override object GetSerializableData(object instance)
        {
            if (_serializeType == SerializeType.Tuple)
            {
                return _objectFactory.GetObjectData(instance);
            }

            return base.GetSerializableData(instance);
        }

        public override object CreateObject(object data)
        {
            // Null data returns null before it would be cast to a dictionary.
            if (data == null)
            {
                return null;
            }

            if (_serializeType == SerializeType.Tuple)
            {
                // Search for base class that has value tuple as base class. That is the object we are serializing.
                Type tupleBaseType = _targetType;
                while (tupleBaseType.BaseType != null
                    && tupleBaseType.BaseType.GetInterface("ITuple") != null)
                {
                    tupleBaseType = tupleBaseType.BaseType;
                }

                if (tupleBaseType == _targetType) // Target tuple is from object
                {
                    // The data must be a dictionary, or the cast throws; item types are added only
                    // when missing, so types already in the data take precedence.
                    var serializedObj = (IDictionary)data;
                    if (!serializedObj.Contains(TupleFactory.ORDERED_ITEMS_TYPES_KEY) && genericParameters != null)
                    {
                        // Item types follow the generic arguments in order, such as Int32 then
                        // String for a tuple of int and string.
                        serializedObj.Add(TupleFactory.ORDERED_ITEMS_TYPES_KEY, genericParameters.Select(info => info.TargetType).ToList());
                    }

                    return _objectFactory.CreateObject(serializedObj);
                }
                else
                {
                    // Use tuple information from base class (because inherited delegate is lost)
                    var classInfo = ClassSerializationInfoCollection.Instance.GetClassInfo(tupleBaseType) as ClassSerializationInfoEx;
                    var serializedObj = (IDictionary)data;

                    // Same fill-in as above, but using the base tuple's type arguments, since the
                    // derived class itself may have none.
                    if (!serializedObj.Contains(TupleFactory.ORDERED_ITEMS_TYPES_KEY) && classInfo.GenericParameters.Any())
                    {
                        serializedObj.Add(TupleFactory.ORDERED_ITEMS_TYPES_KEY, classInfo.GenericParameters.Select(info => info.TargetType).ToList());
                    }

                    // The factory builds an object from the tuple data, whose fields are then
                    // moved onto an instance of the derived class from CreateInstance.
                    var obj = _objectFactory.CreateObject(serializedObj);

                    var inheritedObj = CreateInstance();

                    // Copy fields
                    foreach (var field in obj.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                    {
                        // Only non-public instance fields reported for the built object's type are
                        // copied onto the derived instance.
                        field.SetValue(inheritedObj, field.GetValue(obj));
                    }

                    return inheritedObj;
                }
            }

            // Non-tuple modes use the base rebuild.
            return base.CreateObject(data);
        }
    }
}
