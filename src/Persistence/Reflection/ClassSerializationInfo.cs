using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Common.Persistence.Serialization.Parsers;
using QUADATO.Harness.Common.Persistence.Serialization.SpecialID;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// How one type is serialized: its tag, its mode and its [Serialized] members, with the
    /// reflection that reads, writes and creates its instances.
    /// </summary>
    public class ClassSerializationInfo
    {
        /// <summary>
        /// Separates the type qualifier from the member name in "qualifier:member" tags.
        /// </summary>
        internal static readonly char _typeDelimiter = ':';

        protected Type _targetType;
        protected SerializeType _serializeType;
        protected SerializeMode _serializeMode;
        protected IObjectFactory _objectFactory;
        protected IObjectParser _objectParser;

        private readonly Dictionary<string, MemberSerializationInfo> _members;

        public ClassSerializationInfo(Type type, string tagName, SerializeType mode, IObjectFactory factory, IObjectParser parser, string keyPropertyName)
        {
            _targetType = type;
            _serializeType = mode;
            _serializeMode = GetSerializeMode(mode);
            _objectFactory = factory;
            _objectParser = parser;
            TagName = tagName;
            KeyPropertyName = keyPropertyName;
            _members = GetSerializedMembers(type).ToDictionary(m => m.Name);
        }

        public Type TargetType => _targetType;

        public string TagName { get; internal set; }

        public string KeyPropertyName { get; }

        public SerializeMode SerializationMode => _serializeMode;

        public IObjectParser ObjectParser => _objectParser;

        public IEnumerable<MemberSerializationInfo> Members => _members.Values;

        /// <summary>
        /// Fields and properties marked [Serialized], the base classes' ones included.
        /// </summary>
        internal static IEnumerable<MemberSerializationInfo> GetSerializedMembers(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var member in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags)))
                {
                    var attribute = member.GetCustomAttribute<SerializedAttribute>(false);
                    if (attribute != null)
                    {
                        yield return new MemberSerializationInfo(member, attribute);
                    }
                }
            }
        }

        private static SerializeMode GetSerializeMode(SerializeType type)
        {
            switch (type)
            {
                case SerializeType.Enum:
                case SerializeType.Convertable:
                case SerializeType.Parser:
                case SerializeType.Parsable:
                    return SerializeMode.Text;
                case SerializeType.List:
                    return SerializeMode.List;
                case SerializeType.KeyedList:
                    return SerializeMode.KeyedList;
                case SerializeType.Factory:
                case SerializeType.SelfDeserialized:
                    return SerializeMode.MemberTable;
                case SerializeType.OwnSerialize:
                    return SerializeMode.OwnSerialize;
                case SerializeType.Tuple:
                    return SerializeMode.Tuple;
                case SerializeType.Array:
                    return SerializeMode.Array;
                default:
                    return SerializeMode.Normal;
            }
        }

        /// <summary>
        /// The class tag without a member; the member name, or "actualTag:member" when the value is
        /// of another type than the member declares.
        /// </summary>
        public string GetTagName(MemberSerializationInfo info, object obj)
        {
            if (info == null)
            {
                return TagName;
            }
            return obj != null && obj.GetType() != info.GetTargetType() ? TagName + _typeDelimiter + info.Name : info.Name;
        }

        public MemberSerializationInfo GetMemberInfo(string name)
        {
            return name == null ? null : _members.TryGet(name);
        }

        /// <summary>
        /// The type recorded for a tag that is no longer a member, from the removed-field handler
        /// of a new instance; null when there is none.
        /// </summary>
        public Type RequestMissingType(string name)
        {
            if (!typeof(IWithRemovedFields).IsAssignableFrom(_targetType))
            {
                return null;
            }
            return ((IWithRemovedFields)CreateInstance()).RemovedFieldHandler?.GetTypeForMissingField(name);
        }

        public object GetMemberValue(object obj, string name)
        {
            return GetMemberInfo(name)?.GetValue(obj);
        }

        /// <summary>
        /// A tag that is no member, or a value that no longer fits the member's type, goes to the
        /// removed-field handler. With restoreID, for a value that the save translated, a SpecialID
        /// member takes the runtime ID restored from the value, or the value itself when nothing
        /// restores it.
        /// </summary>
        public void SetMemberValue(object obj, string name, object value, bool restoreID = false)
        {
            var member = GetMemberInfo(name);
            var handler = (obj as IWithRemovedFields)?.RemovedFieldHandler;
            if (member == null)
            {
                handler?.HandleMissingField(name, value);
                return;
            }
            if (restoreID && member.SpecialIDSer)
            {
                value = SpecialIDSerializerManager.RestoreRuntimeID(value as string, name, obj) ?? value;
            }
            if (handler != null && value != null && !member.GetTargetType().IsInstanceOfType(value))
            {
                handler.HandleDeserVersion(name, value);
                return;
            }
            member.SetValue(obj, value);
        }

        public object CreateInstance()
        {
            return Activator.CreateInstance(_targetType, true);
        }

        /// <summary>
        /// Text types give their string, member-table types the dictionary of their members, and
        /// other types the object itself.
        /// </summary>
        public virtual object GetSerializableData(object instance)
        {
            switch (_serializeType)
            {
                case SerializeType.Parser:
                    return _objectParser.GetParsableText(instance);
                case SerializeType.Parsable:
                    return ((IParsable)instance).GetParsableText();
                case SerializeType.Enum:
                    return instance.ToString();
                case SerializeType.Convertable:
                    return instance is double || instance is float
                        ? ((IFormattable)instance).ToString("R", CultureInfo.InvariantCulture)
                        : instance is DateTime
                        ? ((DateTime)instance).ToString("o", CultureInfo.InvariantCulture)
                        : ((IConvertible)instance).ToString(CultureInfo.InvariantCulture);
                case SerializeType.Factory:
                    return _objectFactory.GetObjectData(instance);
                case SerializeType.SelfDeserialized:
                    return ((ISelfDeserialized)instance).GetSerializedMembers();
                default:
                    return instance;
            }
        }

        /// <summary>
        /// The way back from GetSerializableData.
        /// </summary>
        public virtual object CreateObject(object data)
        {
            switch (_serializeType)
            {
                case SerializeType.Parser:
                    return _objectParser.ParseObject((string)data);
                case SerializeType.Parsable:
                    var parsable = (IParsable)CreateInstance();
                    parsable.Parse((string)data);
                    return parsable;
                case SerializeType.Enum:
                    return Enum.Parse(_targetType, (string)data);
                case SerializeType.Convertable:
                    return _targetType == typeof(DateTime)
                        ? DateTime.Parse((string)data, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                        : Convert.ChangeType(data, _targetType, CultureInfo.InvariantCulture);
                case SerializeType.Factory:
                    return _objectFactory.CreateObject((IDictionary)data);
                case SerializeType.SelfDeserialized:
                    var instance = CreateInstance();
                    foreach (DictionaryEntry entry in (IDictionary)data)
                    {
                        SetMemberValue(instance, (string)entry.Key, entry.Value);
                    }
                    return instance;
                default:
                    return data;
            }
        }
    }
}
