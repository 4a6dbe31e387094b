using System;
using System.Reflection;
using QUADATO.Harness.Common.Persistence.Serialization.SpecialID;

namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// One serialized field or property: its tag, its declared type and how it is written.
    /// </summary>
    public class MemberSerializationInfo
    {
        private readonly Type _type;

        /// <summary>
        /// A member known only by tag and type, such as a removed field.
        /// </summary>
        public MemberSerializationInfo(string name, Type type)
        {
            Name = name;
            _type = type;
        }

        /// <summary>
        /// A tag starting with '@' stores the member as an XML attribute.
        /// </summary>
        public MemberSerializationInfo(MemberInfo target, SerializedAttribute attribute)
            : this(attribute.Name ?? target.Name, (target as FieldInfo)?.FieldType ?? ((PropertyInfo)target).PropertyType)
        {
            Target = target;
            XmlAttribute = Name.StartsWith("@");
            Name = Name.TrimStart('@');
            ShouldAskForSer = typeof(ICustomSerializable).IsAssignableFrom(target.DeclaringType);
            SpecialIDSer = target.IsDefined(typeof(SpecialIDAttribute), true);
        }

        public string Name { get; }

        public MemberInfo Target { get; }

        /// <summary>
        /// True when the declaring class decides through ICustomSerializable.ShouldSerialize.
        /// </summary>
        public bool ShouldAskForSer { get; }

        public bool XmlAttribute { get; }

        public bool SpecialIDSer { get; }

        public Type GetTargetType()
        {
            return _type;
        }

        internal object GetValue(object obj)
        {
            return Target is FieldInfo field ? field.GetValue(obj) : ((PropertyInfo)Target).GetValue(obj, null);
        }

        internal void SetValue(object obj, object value)
        {
            if (Target is FieldInfo field)
            {
                field.SetValue(obj, value);
            }
            else
            {
                ((PropertyInfo)Target).SetValue(obj, value, null);
            }
        }
    }
}
