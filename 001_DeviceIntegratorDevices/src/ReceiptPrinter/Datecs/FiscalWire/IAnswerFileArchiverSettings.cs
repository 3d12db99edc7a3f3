/*
 * Holds the directory where FiscalWire answer files are archived, read under the FiscalWire.
 * prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

[Settings("FiscalWire.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IAnswerFileArchiverSettings
{
    /// <summary>
    /// The archive directory defaults to C:\FiscalWireArchive.
    /// </summary>
    [DeviceKey(@"C:\FiscalWireArchive", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire printer answer file archive directory")]
    string AnswerFileArchiveDirectory { get; }
}
