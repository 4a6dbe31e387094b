using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// Registry of the serialization info of every type the formatters meet, found by type, by tag
    /// or by full type name.
    /// </summary>
    public class ClassSerializationInfoCollection
    {
        /// <summary>
        /// The shared registry. It is the extended collection, so generic arguments and tuples get
        /// their own info.
        /// </summary>
        public static readonly ClassSerializationInfoCollection Instance = new ClassSerializationInfoCollectionEx();

        private readonly Dictionary<Type, ClassSerializationInfo> _byType = new Dictionary<Type, ClassSerializationInfo>();
        private readonly Dictionary<string, ClassSerializationInfo> _byTag = new Dictionary<string, ClassSerializationInfo>();
        private readonly Dictionary<string, ClassSerializationInfo> _byFullName = new Dictionary<string, ClassSerializationInfo>();

        /// <summary>
        /// Registration name to the XML-safe tag used instead of it.
        /// </summary>
        protected readonly Dictionary<string, string> _tagNameReplacements = new Dictionary<string, string>();

        /// <summary>
        /// Registers every type of the assembly that carries SerializedClassAttribute.
        /// </summary>
        public void RegisterAssembly(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsDefined(typeof(SerializedClassAttribute), false)))
            {
                RegisterTypeIfNeeded(type);
            }
        }

        /// <summary>
        /// The tag is the attribute's tag name, or else the full type name, which the extended
        /// collection replaces by an XML-safe tag.
        /// </summary>
        public virtual ClassSerializationInfo RegisterType(Type type)
        {
            lock (_byType)
            {
                var attrib = type.GetCustomAttribute<SerializedClassAttribute>(false);
                var name = string.IsNullOrWhiteSpace(attrib?.TagName) ? type.FullName : attrib.TagName;
                var info = CreateSerializationInfo(type, name, attrib?.KeyProperty, attrib);
                info.TagName = _tagNameReplacements.TryGet(name) ?? name;

                _byType[type] = info;
                _byTag[info.TagName] = info;
                _byFullName[type.FullName] = info;
                return info;
            }
        }

        public ClassSerializationInfo RegisterTypeIfNeeded(Type type)
        {
            lock (_byType)
            {
                return _byType.TryGet(type) ?? RegisterType(type);
            }
        }

        public virtual ClassSerializationInfo CreateSerializationInfo(Type type, string name, string keyProperty, SerializedClassAttribute attrib)
        {
            var parser = GetParser(type);
            return new ClassSerializationInfo(type, name, GetSerializeType(type, parser), null, parser, keyProperty);
        }

        /// <summary>
        /// An unregistered type is registered on first use when it is serializable: it carries the
        /// class attribute or [Serialized] members, or it is a value, list, dictionary or tuple.
        /// Other types give null. A nullable type gives the info of its underlying type.
        /// </summary>
        public ClassSerializationInfo GetClassInfo(Type type)
        {
            if (type == null)
            {
                return null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            lock (_byType)
            {
                var info = _byType.TryGet(type);
                if (info == null && IsSerializable(type))
                {
                    info = RegisterType(type);
                }
                return info;
            }
        }

        /// <summary>
        /// Finds the info by tag, or by full type name; a type name not met before is resolved
        /// among the loaded assemblies.
        /// </summary>
        public ClassSerializationInfo GetClassInfo(string name)
        {
            if (name == null)
            {
                return null;
            }
            lock (_byType)
            {
                return _byTag.TryGet(name) ?? _byFullName.TryGet(name) ?? GetClassInfo(FindType(name));
            }
        }

        /// <summary>
        /// A type qualifier names the actual type of a derived value; without one the member's
        /// declared type decides, and without a member the tag.
        /// </summary>
        public ClassSerializationInfo GetClassInfo(MemberSerializationInfo member, string tag, string qualifier)
        {
            if (qualifier != null)
            {
                return GetClassInfo(qualifier);
            }
            return member != null ? GetClassInfo(member.GetTargetType()) : GetClassInfo(tag);
        }

        private static Type FindType(string fullName)
        {
            return Type.GetType(fullName, false)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
        }

        private static bool IsSerializable(Type type)
        {
            return !type.ContainsGenericParameters &&
                (type.IsDefined(typeof(SerializedClassAttribute), false)
                || GetSerializeType(type, GetParser(type)) != SerializeType.Custom
                || type.GetInterface("ITuple") != null
                || ClassSerializationInfo.GetSerializedMembers(type).Any());
        }

        private static Serialization.Parsers.IObjectParser GetParser(Type type)
        {
            if (type == typeof(Guid)) return new Serialization.Parsers.GuidParser();
            if (type == typeof(Color)) return new Serialization.Parsers.ColorParser();
            return null;
        }

        private static SerializeType GetSerializeType(Type type, Serialization.Parsers.IObjectParser parser)
        {
            if (parser != null) return SerializeType.Parser;
            if (type.IsEnum) return SerializeType.Enum;
            if (typeof(Serialization.IOwnSerialize).IsAssignableFrom(type)) return SerializeType.OwnSerialize;
            if (typeof(IParsable).IsAssignableFrom(type)) return SerializeType.Parsable;
            if (typeof(Serialization.ISelfDeserialized).IsAssignableFrom(type)) return SerializeType.SelfDeserialized;
            if (type.IsArray) return SerializeType.Array;
            if (typeof(IDictionary).IsAssignableFrom(type)) return SerializeType.KeyedList;
            if (typeof(IList).IsAssignableFrom(type)) return SerializeType.List;
            if (typeof(IConvertible).IsAssignableFrom(type)) return SerializeType.Convertable;
            return SerializeType.Custom;
        }
    }
}
