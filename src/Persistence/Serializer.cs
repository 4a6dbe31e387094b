using QUADATO.Harness.Common.Reflection;
namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Serialization hooks called around storing and loading an object. ShouldSerialize decides
    /// which fields are written, field by field.
    /// </summary>
    public interface ICustomSerializable
    {
        void BeforeSerialize();
        void AfterSerialize();
        void BeforeDeserialize();
        void AfterDeserialize();
        bool ShouldSerialize(string fieldName);
    }

    /// <summary>
    /// Types that dropped fields provide a handler that still reads the old data.
    /// </summary>
    public interface IWithRemovedFields
    {
        IVersionDeserializer RemovedFieldHandler { get; }
    }

    /// <summary>
    /// Stands in for a removed class: a tag read for it is looked up among its handler's removed
    /// fields first, then among its current members.
    /// </summary>
    public interface IWithRemovedFieldsGhost : IWithRemovedFields
    {
    }

    /// <summary>
    /// Receives the values of fields that were removed or are missing when older data is read.
    /// </summary>
    public interface IVersionDeserializer
    {
        System.Collections.Generic.Dictionary <string, RemovedSerializedFieldInfo> RemovedFields { get; }
        void HandleDeserVersion(string name, object value);
        System.Type GetTypeForMissingField(string name);
        void HandleMissingField(string name, object value );
    }
}
