/*
 * Lifetime choice for a registration: Singleton or Instance.
 */
namespace QUADATO.Harness.Common.IoC
{
    public enum LifeDefinition
    {
        Singleton,
        Instance
    }
}
