/*
 * Returns receipt information for a payment key, either from a remote printer host or from the
 * local receipt database. The factory's fiscal printer decides the route: a remote printer
 * receives the key in a remote command, while a local printer leads to a database query. The
 * printer device itself is never asked.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.Base;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

/// <summary>
/// Carries the payment key that identifies the receipt in both the remote command and the local
/// lookup.
/// </summary>
public sealed class GetReceiptInfoRequest
{
    public GetReceiptInfoRequest(string paymentKey)
    {
        PaymentKey = paymentKey;
    }

    public string PaymentKey { get; }
}

[Dependency]
public sealed class GetReceiptInfoHandler : IGetReceiptInfoHandler
{
    private readonly IReceiptDbService _receiptLocalDbService;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;

    public GetReceiptInfoHandler(IReceiptDbService receiptLocalDbService, IRemotePrinterCommandExecutor remotePrinterCommandExecutor, IReceiptPrinterFactory receiptPrinterFactory)
    {
        _receiptLocalDbService = receiptLocalDbService;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
        _receiptPrinterFactory = receiptPrinterFactory;
    }

    public ReceiptInfoDto Handle(GetReceiptInfoRequest input)
    {
        var receiptPrinter = _receiptPrinterFactory.CreateFiscalPrinter();
        return receiptPrinter.IsRemote()
            ? _remotePrinterCommandExecutor.Execute<string, ReceiptInfoDto>(new RemoteCommand<string>(input.PaymentKey, RemoteMethod.GetReceiptInfo))
            : _receiptLocalDbService.GetReceiptInfo(input.PaymentKey);
    }
}
