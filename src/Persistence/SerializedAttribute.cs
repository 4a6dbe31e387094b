using System;

namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Marks a field or property as serialized under the given tag; a leading '@' stores it as an
    /// XML attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializedAttribute : Attribute
    {
        public SerializedAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
