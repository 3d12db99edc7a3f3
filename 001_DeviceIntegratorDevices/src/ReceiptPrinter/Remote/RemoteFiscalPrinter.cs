/*
 * Represents a remote fiscal printer as a device whose work goes over the shared hub connection.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using NLog;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote;

[Device(DeviceKind.ReceiptPrinter, "RemoteFiscalPrinter", "Remote fiscal printer",
    typeof(IReceiptPrinterSettings), typeof(IRemoteFiscalPrinterSettings))]
public sealed class RemoteFiscalPrinter : IRemoteFiscalPrinter
{
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IRemotePrinterConnection _connection;
    
    public RemoteFiscalPrinter(IRemotePrinterConnection connection)
    {
        _connection = connection;
    }
    
    public void Dispose()
    {
        try
        {
            // The connection's disposal releases the singleton hub provider; exceptions thrown
            // here are logged, not rethrown.
            _connection.DisposeAsync();
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Failed do end connection to the remote fiscal printer.");
        }
    }

    /// <summary>
    /// Nothing to set up here: the hub connection is built when the first command is invoked.
    /// </summary>
    public bool Initialize() => true;
}
