/*
 * Lists the configuration operations a client can call: reading device configurations, restarting,
 * saving station settings and checking whether a device is selected.
 */
namespace SignalRHost.Configuration;

using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using Request;

public interface IConfigurationFacade
{
    Task<DeviceConfigurations> GetDevicesConfigurationAsync();

    Task RestartApplication();

    Task SaveConfiguration(ConfigurationRequest request);

    Task<bool> CheckIfDeviceIsSelected(CheckIfDeviceIsSelectedRequest request);
}
