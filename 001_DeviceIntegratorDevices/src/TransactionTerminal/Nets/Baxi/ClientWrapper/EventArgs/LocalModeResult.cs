/*
 * Result categories for a local-mode outcome; Unknown sits apart at 99, outside the contiguous 0
 * to 3 range.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs
{
    public enum LocalModeResult
    {
        FinancialTransactionOK = 0,
        AdministrativeTransactionOK = 1,
        TransactionRejected = 2,
        TransactionIsLoyaltyTransaction = 3,
        Unknown = 99, // 0x00000063
    }
}
