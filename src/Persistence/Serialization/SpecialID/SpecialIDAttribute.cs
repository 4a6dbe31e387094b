using System;

namespace QUADATO.Harness.Common.Persistence.Serialization.SpecialID
{
    /// <summary>
    ///     Simple attribute to mark special ID property.
    ///     Its value will be serialized using <see cref="ISpecialIDSerializer" />.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SpecialIDAttribute : Attribute
    {
        /// <summary>
        /// At most one per property or field; the marker carries no data of its own.
        /// </summary>
        public SpecialIDAttribute()
        {
        }
    }
}
