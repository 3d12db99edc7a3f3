using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// Where the report print stand-in (ReportPrintFolder) puts the prints; empty means the
/// DEVICE_INTEGRATOR_PRINT_FOLDER variable, else a folder under the temp folder.
/// </summary>
[Settings("RdlcPrinting.", ConfigurationSource.AppSettings)]
public interface IRdlcPrintSettings
{
    string PrintFolder { get; }
}
