/*
 * Contract for producing the full set of device configurations without any input.
 */
namespace SignalRHost.Configuration.Handlers;

using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;

public interface IGetConfigurationHandler
{
    DeviceConfigurations Handle();
}
