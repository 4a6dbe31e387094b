/*
 * Whether a type match needs the exact type or also accepts inherited types.
 */
namespace QUADATO.Harness.Common.Reflection
{
    public enum MatchType
    {
        ExactType,
        InheritedType
    }
}
