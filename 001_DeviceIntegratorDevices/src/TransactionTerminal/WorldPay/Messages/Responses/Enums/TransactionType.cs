/*
 * Response transaction types, whose values equal the request-side Sale, CancelTransaction and
 * Returns.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;

public enum TransactionType
{
    Sale = 0,
    Cancel = 3,
    Returns = 20
}
