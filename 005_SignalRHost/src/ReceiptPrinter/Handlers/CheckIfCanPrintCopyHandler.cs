/*
 * Answers whether the configured fiscal printer can print a receipt copy. Each call gets a printer
 * from the factory. If that printer is remote, the question goes out as a parameterless remote
 * command and its boolean reply is returned. Otherwise the local printer's CanPrintCopy property
 * is read directly.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency]
public sealed class CheckIfCanPrintCopyHandler : ICheckIfCanPrintCopyHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public CheckIfCanPrintCopyHandler(IReceiptPrinterFactory receiptPrinterFactory, IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public bool Handle()
    {
        var receiptPrinter = _receiptPrinterFactory.CreateFiscalPrinter();

        return receiptPrinter.IsRemote()
            ? _remotePrinterCommandExecutor.Execute<bool>(new RemoteCommand(RemoteMethod.CanPrintCopy))
            : receiptPrinter.CanPrintCopy;
    }
}
