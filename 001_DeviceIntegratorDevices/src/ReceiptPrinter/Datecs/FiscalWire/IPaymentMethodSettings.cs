/*
 * Holds the text that maps payment methods to FiscalWire payment codes.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

[Settings("FiscalWire.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IPaymentMethodSettings
{
    /// <summary>
    /// Pairs take the form enum name, colon, integer, and are separated by semicolons. By default
    /// Cash maps to 0, Other to 1, Check to 2 and Card to 3.
    /// </summary>
    [DeviceKey("Cash:0;Other:1;Check:2;Card:3", DeviceConfig.ConfigValueType.Text, DisplayName = "Configuration string format: (enum_value1:mapping_int1;enum_value2:mapping_int2;..)")]
    string PaymentMethodConfiguration { get; }
}
