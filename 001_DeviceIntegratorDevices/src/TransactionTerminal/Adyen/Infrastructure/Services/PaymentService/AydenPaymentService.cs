/*
 * Runs a card payment. The transaction data handler first stores the user number from the DTO. A
 * payment request is then built from the amount and the configured currency and sent through the
 * HTTP service, and the response is wrapped in a TransactionResult.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Payment;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Referenced;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation; 

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.PaymentService;

[Dependency]
public class AydenPaymentService : IAydenPaymentService
{
    private readonly IAdyenHttpService _adyenHttpService;
    private readonly IAdyenSettings _adyenSettings;
    private readonly ITransactionDataHandler _transactionDataHandler;

    public AydenPaymentService(IAdyenHttpService adyenHttpService, IAdyenSettings adyenSettings, ITransactionDataHandler transactionDataHandler)
    {
        _adyenHttpService = adyenHttpService;
        _adyenSettings = adyenSettings;
        _transactionDataHandler = transactionDataHandler;
    }

    public TransactionResult ExecutePayment(TransactionDto dto)
    {
        // This runs before the currency check, so the user number is stored even when that check
        // fails.
        _transactionDataHandler.Set(dto);

        ContractValidation.Strings.IsNotEmpty(_adyenSettings.Currency, "Currency code settings is empty.");
        var adyenReq = AydenPaymentRequest.Payment(dto.Amount, _adyenSettings.Currency);
        // The as-cast gives null when the response is not a PaymentResponse, and TransactionResult
        // then receives that null.
        return new TransactionResult(_adyenHttpService.Execute(adyenReq) as PaymentResponse);
    }
}
