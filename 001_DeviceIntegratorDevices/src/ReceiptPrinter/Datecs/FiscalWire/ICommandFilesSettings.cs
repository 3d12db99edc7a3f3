/*
 * Holds the directory, base name and extension of the FiscalWire command file, read under the
 * FiscalWire. prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

[Settings("FiscalWire.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface ICommandFilesSettings
{
    /// <summary>
    /// The command directory defaults to C:\FiscalWireCommands.
    /// </summary>
    [DeviceKey(@"C:\FiscalWireCommands", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire command file directory")]
    string CommandFileDirectory { get; }
    
    [DeviceKey("commands", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire command file name")]
    string CommandFileName { get; }

    /// <summary>
    /// The default extension, inp, has no leading dot.
    /// </summary>
    [DeviceKey("inp", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire command file extension")]
    string CommandFileExtension { get; }
}
