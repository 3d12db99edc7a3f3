using System;
using System.Drawing.Printing;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.Wrappers;

[Dependency]
public sealed class SystemPrinterProvider : ISystemPrinterProvider
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Returned on failure so callers always get an array, never null.
    /// </summary>
    private static readonly string[] EmptyList = new string[0];

    public string[] TryGetAllInstalledPrintersOrDefault()
    {
        try
        {
            return PrinterSettings.InstalledPrinters.OfType<string>().ToArray();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on getting list of installed printers");
            return EmptyList;
        }
    }
}
