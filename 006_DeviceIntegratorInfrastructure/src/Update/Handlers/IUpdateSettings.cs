using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    /// <summary>
    /// CurrentVersionCheckUrl is relative to the station context host.
    /// </summary>
    [Settings("Update.", ConfigurationSource.AppSettings)]
    public interface IUpdateSettings
    {
        string CurrentVersionCheckUrl { get; }

        string UpdateDirectory { get; }
    }
}
