/*
 * Runs an Adyen payment from a TransactionDto and returns its result.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.PaymentService;

public interface IAydenPaymentService
{
    TransactionResult ExecutePayment(TransactionDto request);
}
