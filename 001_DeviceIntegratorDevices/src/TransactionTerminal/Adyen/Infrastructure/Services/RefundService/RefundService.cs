/*
 * Runs refunds in two ways. A referenced refund sends a ReferencedRefundRequest built from the
 * refund request and wraps the reply in a RefundResult. An unreferenced refund sends a payment
 * request in refund form with the amount, the configured currency and the transaction id, and
 * wraps the reply in a TransactionResult. Both first store the user number and id in the
 * transaction data handler.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Payment;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Referenced;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Refund.Referenced;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.RefundService;

[Dependency]
public class RefundService : IRefundService
{
    private readonly IAdyenHttpService _adyenHttpService;
    private readonly ITransactionDataHandler _transactionDataHandler;
    private readonly IAdyenSettings _adyenSettings;

    public RefundService(IAdyenHttpService adyenHttpService, 
        ITransactionDataHandler transactionDataHandler,
        IAdyenSettings settings)
    {
        _adyenHttpService = adyenHttpService;
        _transactionDataHandler = transactionDataHandler;
        _adyenSettings = settings;
    }

    public ITransactionResult DoReferencedRefund(RefundRequest req)
    {
        _transactionDataHandler.Set(req);
        var adyenReq = new ReferencedRefundRequest(req);
        // The as-cast gives null when the reply is of another response type.
        return new RefundResult(_adyenHttpService.Execute(adyenReq) as ReferencedRefundResponse);
    }

    /// <summary>
    /// Unreferenced refund is a same as usual payment request request originalPSP is send as reference.
    /// </summary>
    public ITransactionResult DoUnreferencedRefund(RefundRequest req)
    {
        _transactionDataHandler.Set(req);

        // Only the unreferenced path needs the currency setting, so a missing currency fails just
        // this path, after the user data has already been stored.
        ContractValidation.Strings.IsNotEmpty(_adyenSettings.Currency, "Currency code settings is empty.");
        var adyenReq = AydenPaymentRequest.Refund(req.Amount, _adyenSettings.Currency, req.TransactionId);
        return new TransactionResult(_adyenHttpService.Execute(adyenReq) as PaymentResponse);
    }
}
