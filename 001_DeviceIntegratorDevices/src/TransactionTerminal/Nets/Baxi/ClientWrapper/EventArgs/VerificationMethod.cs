/*
 * Cardholder verification kinds, numbered 0 to 2: PIN, signature, or none (NoCVM).
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs
{
    public enum VerificationMethod
    {
        TransactionIsPINBased = 0,
        TransactionIsSignatureBased = 1,
        NoCVM = 2,
    }
}
