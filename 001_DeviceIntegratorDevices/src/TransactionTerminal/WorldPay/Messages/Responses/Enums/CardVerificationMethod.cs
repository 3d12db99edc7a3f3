/*
 * Card verification methods reported by Worldpay.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;

public enum CardVerificationMethod
{
    /// <summary>
    /// No member is 0, so a default value matches no name.
    /// </summary>
    SignatureVerified = 1,
    PinVerifiedCvmPerformedOnConsumerDeviceInContactlessTransaction = 2,
    CardholderNotPresent = 7,
    NoCvm = 8,
    UnknownCvm = 9,
    SignatureAndPinVerified = 10
}
