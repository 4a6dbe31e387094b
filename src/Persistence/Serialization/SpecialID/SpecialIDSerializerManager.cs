namespace QUADATO.Harness.Common.Persistence.Serialization.SpecialID
{
    /// <summary>
    ///     Provides access to implementation specific serializer for special property
    /// </summary>
    public static class SpecialIDSerializerManager
    {
        /// <summary>
        ///     Represents currently used serializer, allows to set and retrieve current serializer.
        /// </summary>
        public static ISpecialIDSerializer CurrentSerializer { get; set; }

        /// <summary>
        ///     Invokes currently used serializer and calls
        ///     <see cref="ISpecialIDSerializer.CreatePersistableID(string, string, object)" />.
        /// </summary>
        /// <param name="originValue">
        ///     A value to be serialized.
        /// </param>
        /// <param name="propertyName">
        ///     The name of property.
        /// </param>
        /// <param name="container">
        ///     A container the property belongs to.
        /// </param>
        /// <returns>
        ///     A new , converted value or <paramref name="originValue" /> if the serializer fails to do so.
        ///     If there is now serializer set, originValue is returned as well.
        /// </returns>
        public static string CreatePersistableID(string originValue, string propertyName, object container)
        {
            // CurrentSerializer is shared by all callers, so setting it changes every later
            // conversion.
            if (CurrentSerializer == null)
                return originValue;

            var id = CurrentSerializer.CreatePersistableID(originValue, propertyName, container);

            // A null result keeps the original value. This method returns null only when
            // originValue is null.
            if (id != null)
                return id;

            return originValue;
        }

        /// <summary>
        ///     Invokes currently used serializer and calls
        ///     <see cref="ISpecialIDSerializer.RestoreRuntimeID(string, string, object)" />.
        /// </summary>
        /// <param name="value">
        ///     A value to be restored.
        /// </param>
        /// <param name="propertyName">
        ///     The name of property.
        /// </param>
        /// <param name="container">
        ///     A container the property belongs to.
        /// </param>
        /// <returns>
        ///     A new, restored value or <paramref name="value" />, if the serializer fails to do so.
        ///     If there is now serializer set, null is returned.
        /// </returns>
        public static string RestoreRuntimeID(string value, string propertyName, object container)
        {
            // Unlike CreatePersistableID, having no serializer yields null rather than the input,
            // so callers must handle null here.
            if (CurrentSerializer == null)
                return null;

            var id = CurrentSerializer.RestoreRuntimeID(value, propertyName, container);

            if (id != null)
                return id;

            // A serializer that returns null leaves the stored value unchanged.
            return value;
        }
    }
}
