using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    /// <summary>
    /// Read from app settings, with keys under the Update. prefix.
    /// </summary>
    [Settings("Update.", ConfigurationSource.AppSettings)]
    public interface IUpdateActionJsonPathSettings
    {
        string UpdateActionsJsonFilePath { get; }
    }
}
