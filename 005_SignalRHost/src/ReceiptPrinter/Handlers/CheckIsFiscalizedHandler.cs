/*
 * Reports whether the configured fiscal printer is fiscalized. If the printer is remote, it sends
 * the CheckIsFiscalized remote command and returns its boolean reply; otherwise it asks the local
 * printer through GetIsFiscalized.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency]
public sealed class CheckIsFiscalizedHandler : ICheckIsFiscalizedHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public CheckIsFiscalizedHandler(IReceiptPrinterFactory receiptPrinterFactory, IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public bool Handle()
    {
        // The factory creates a printer on every call, so the choice between remote and local
        // follows whatever the factory returns at that moment.
        var receiptPrinter = _receiptPrinterFactory.CreateFiscalPrinter();

        return receiptPrinter.IsRemote()
            ? _remotePrinterCommandExecutor.Execute<bool>(new RemoteCommand(RemoteMethod.CheckIsFiscalized))
            : receiptPrinter.GetIsFiscalized();
    }
}
