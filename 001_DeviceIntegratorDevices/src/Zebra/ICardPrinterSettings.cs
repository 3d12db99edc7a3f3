/*
 * Card printer choice, system printer name and card template, read under the "CardPrinter."
 * prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.Zebra;

[Settings("CardPrinter.", ConfigurationSource.ConfigurationProvider, DeviceKind.CardPrinter)]
public interface ICardPrinterSettings
{
    /// <summary>
    /// Every key here has a RenameDeviceKey, and this one is the only non-manual setting.
    /// </summary>
    [RenameDeviceKey("ICardPrinter")]
    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        IsManualSetting = false, DisplayName = "Card printer")]
    string SelectedCardPrinter { get; }

    /// <summary>
    /// This key is typed SystemPrinter, unlike the other two keys, which are Text.
    /// </summary>
    [RenameDeviceKey("CARD printer name")]
    [DeviceKey("", DeviceConfig.ConfigValueType.SystemPrinter,
        IsManualSetting = true, DisplayName = "CARD printer name")]
    string CardPrinterName { get; }

    /// <summary>
    /// The template is held as Text.
    /// </summary>
    [RenameDeviceKey("CardTemplate")]
    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        IsManualSetting = true, DisplayName = "Card template")]
    string CardTemplate { get; }
}
