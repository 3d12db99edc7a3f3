/*
 * Declares two FiscalWire setting sets under the FiscalWire. prefix. Only the non-resident set
 * adds an executable location, and both sets carry an answer wait timeout.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;

[Settings("FiscalWire.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IFiscalWireNonResidentSettings
{
    /// <summary>
    /// The executable location defaults to empty text.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire executable location")]
    string FiscalWireExecutable { get; }
    
    /// <summary>
    /// The timeout defaults to 0.
    /// </summary>
    [DeviceKey("0", DeviceConfig.ConfigValueType.Integer, DisplayName = "FiscalWire printer answer timeout")]
    int AnswerWaitTimeout { get; }
}

[Settings("FiscalWire.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IFiscalWireResidentSettings
{
    /// <summary>
    /// This timeout has the same property name, prefix and default of 0 as the non-resident
    /// setting.
    /// </summary>
    [DeviceKey("0", DeviceConfig.ConfigValueType.Integer, DisplayName = "FiscalWire printer answer timeout")]
    int AnswerWaitTimeout { get; }
}
