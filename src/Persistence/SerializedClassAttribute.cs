/*
 * Marks a class, struct or enum with the tag name it is serialized under and, optionally, a key
 * property name. The one-argument constructor leaves KeyProperty null.
 */
using System;

namespace QUADATO.Harness.Common.Persistence
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public class SerializedClassAttribute : Attribute
    {
        public SerializedClassAttribute(string tagName)
            : this(tagName, null)
        {
        }

        public SerializedClassAttribute(string tagName, string keyXmlTagName)
        {
            this.keyProperty = keyXmlTagName;
            this.tagName = tagName;
        }

        /// <summary>
        /// These fields are protected, so derived attributes can set them; the public properties
        /// only read them.
        /// </summary>
        protected string keyProperty;
        protected string tagName;

        public string TagName => this.tagName;

        public string KeyProperty => this.keyProperty;
    }
}
