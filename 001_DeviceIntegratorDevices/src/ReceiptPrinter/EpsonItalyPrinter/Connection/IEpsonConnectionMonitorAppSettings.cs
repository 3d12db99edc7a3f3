/*
 * Binds one integer setting, read from application settings under the EpsonItalyPrinter. key
 * prefix.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System.ComponentModel;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.Connection
{
    [Settings("EpsonItalyPrinter.", ConfigurationSource.AppSettings)]
    public interface IEpsonConnectionMonitorAppSettings
    {
        /// <summary>
        /// Falls back to 30 seconds when the setting is absent.
        /// </summary>
        [DefaultValue(30)]
        public int CheckConnectionIntervalInSeconds { get; }
    }
}
