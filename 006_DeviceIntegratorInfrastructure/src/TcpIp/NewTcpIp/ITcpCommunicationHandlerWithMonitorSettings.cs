using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    /// <summary>
    /// Keys start with this prefix. The attribute allows defaults when no external settings exist.
    /// </summary>
    [Settings("DeviceIntegrator.TcpCommunicationHandlerWithMonitor.", ConfigurationSource.ConfigurationProvider)]
    [CanBeDefaultedIfNoExternalSettings]
    public interface ITcpCommunicationHandlerWithMonitorSettings
    {
    }
}
