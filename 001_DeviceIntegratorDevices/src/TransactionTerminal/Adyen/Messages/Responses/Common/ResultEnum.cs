/*
 * Outcome of an Adyen response: Success, Fail or Reject.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;

public enum ResultEnum
{
    Success,
    Fail,
    Reject
}
