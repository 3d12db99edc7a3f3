/*
 * Returns the identity string of the configured fiscal printer. It fetches the string through a
 * remote command when the printer is remote and reads it from the device otherwise.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency]
public sealed class GetIdentityHandler : IGetIdentityHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public GetIdentityHandler(IReceiptPrinterFactory receiptPrinterFactory, IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public string Handle()
    {
        // The factory supplies a new printer on each call, so the choice between remote and local
        // is made per request.
        var receiptPrinter = _receiptPrinterFactory.CreateFiscalPrinter();
        return receiptPrinter.IsRemote()
            ? _remotePrinterCommandExecutor.Execute<string>(new RemoteCommand(RemoteMethod.GetIdentity))
            : receiptPrinter.GetDeviceIdentity();
    }
}
