/*
 * Maps a property name to a user property name, with a raw type string.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDMetadata
    {
        string PropertyName { get; }

        string UserPropertyName { get; }

        string PropertyType { get; }
    }
}
