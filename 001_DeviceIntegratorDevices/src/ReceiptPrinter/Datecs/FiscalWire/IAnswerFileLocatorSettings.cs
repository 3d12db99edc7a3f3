/*
 * Declares the settings that decide where FiscalWire answer files are written and how they are
 * named, read under the FiscalWire. prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

[Settings("FiscalWire.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IAnswerFileLocatorSettings
{
    /// <summary>
    /// The answer directory defaults to C:\FiscalWireAnswers.
    /// </summary>
    [DeviceKey(@"C:\FiscalWireAnswers", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire printer answer file directory")]
    string AnswerDirectoryOutput { get; }
    
    /// <summary>
    /// The default pattern joins the %%file%%, %%date%% and %%time%% placeholders with double
    /// underscores and ends in .txt.
    /// </summary>
    [DeviceKey(@"%%file%%__%%date%%__%%time%%.txt", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire answer file naming (default: %%file%%__%%date%%__%%time%%.txt)")]
    string AnswerFileNamingPattern { get; }
    
    /// <summary>
    /// yyyy-MM-dd is a .NET date format string that gives a four-digit year, a two-digit month and
    /// a two-digit day.
    /// </summary>
    [DeviceKey("yyyy-MM-dd", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire date format (default: yyyy-MM-dd)")]
    string DateFormat { get; }

    /// <summary>
    /// Has the same default, commands, as ICommandFilesSettings.CommandFileName.
    /// </summary>
    [DeviceKey("commands", DeviceConfig.ConfigValueType.Text, DisplayName = "FiscalWire command file name")]
    string CommandFileName { get; }
}
