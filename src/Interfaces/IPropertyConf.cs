/*
 * Maps a property name to a user name with a raw type string.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    public interface IPropertyConf
    {
        string PropertyName { get; }

        string UserPropertyName { get; }

        string PropertyType { get; }
    }
}
