/*
 * Lifetime choices that a dependency registration can declare.
 */
namespace DeviceIntegrator.Infrastructure.DependencyInjection.Attributes
{
    public enum LifetimeScope
    {
        Transient,
        AlwaysUnique,
        Singleton,
        ContainerScoped,
        ThreadLocal
    }
}
