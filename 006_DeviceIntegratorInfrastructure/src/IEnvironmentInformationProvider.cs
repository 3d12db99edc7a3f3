/*
 * Tries to gather EnvironmentInformation, returning false when it cannot.
 */
namespace DeviceIntegrator.Infrastructure
{
    public interface IEnvironmentInformationProvider
    {
        bool TryGet(out EnvironmentInformation environmentInformation);
    }
}
