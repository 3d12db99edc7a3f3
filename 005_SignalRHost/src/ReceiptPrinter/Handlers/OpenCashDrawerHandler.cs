/*
 * Opens the cash drawer attached to the configured fiscal printer and returns the boolean outcome.
 * For a remote printer, the request goes out as a parameterless remote command and its boolean
 * reply is returned. For a local printer, the printer's OpenCashDrawer method is called directly.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency]
public sealed class OpenCashDrawerHandler : IOpenCashDrawerHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public OpenCashDrawerHandler(IReceiptPrinterFactory receiptPrinterFactory, IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public bool Handle()
    {
        var receiptPrinter = _receiptPrinterFactory.CreateFiscalPrinter();

        return receiptPrinter.IsRemote()
            ? _remotePrinterCommandExecutor.Execute<bool>(new RemoteCommand(RemoteMethod.OpenCashDrawer))
            : receiptPrinter.OpenCashDrawer();
    }
}
