/*
 * Returns the additional key-value data stored for a receipt, looked up by payment key. When the
 * configured fiscal printer is remote, the payment key is sent in a remote command and the remote
 * collection is returned. Otherwise the local receipt database is queried, using the payment key
 * as the transaction id.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using SignalRHost.Base;
using SignalRHost.ReceiptPrinter.Factories;
using System.Collections.Generic;

namespace SignalRHost.ReceiptPrinter.Handlers;

/// <summary>
/// Wraps the payment key that serves as the transaction id for the lookup.
/// </summary>
public sealed class GetReceiptAdditionalDataRequest
{
    public GetReceiptAdditionalDataRequest(string paymentKey)
    {
        PaymentKey = paymentKey;
    }

    public string PaymentKey { get; }
}

[Dependency]
public sealed class GetReceiptAdditionalDataHandler : IGetReceiptAdditionalDataHandler
{
    private readonly IReceiptDbService _receiptLocalDbService;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;

    public GetReceiptAdditionalDataHandler(IReceiptDbService receiptLocalDbService, IRemotePrinterCommandExecutor remotePrinterCommandExecutor, IReceiptPrinterFactory receiptPrinterFactory)
    {
        _receiptLocalDbService = receiptLocalDbService;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
        _receiptPrinterFactory = receiptPrinterFactory;
    }

    public ICollection<KeyValueStruct> Handle(GetReceiptAdditionalDataRequest request)
    {
        var printer = _receiptPrinterFactory.CreateFiscalPrinter();
        return printer.IsRemote()
            ? _remotePrinterCommandExecutor.Execute<string, ICollection<KeyValueStruct>>(new RemoteCommand<string>(request.PaymentKey, RemoteMethod.GetReceiptAdditionalData))
            : GetAdditionalData();

        // Both validations apply only to the local path and run before the database lookup. They
        // reject a null request and an empty payment key, while the remote branch forwards the key
        // as given.
        ICollection<KeyValueStruct> GetAdditionalData()
        {
            ContractValidation.IsNotNull(request, "Received request is NULL.");
            ContractValidation.Strings.IsNotEmpty(request.PaymentKey, "Parameter cannot be empty");
            return _receiptLocalDbService.GetAdditionalDataByTransactionId(request.PaymentKey);
        }
    }
}
