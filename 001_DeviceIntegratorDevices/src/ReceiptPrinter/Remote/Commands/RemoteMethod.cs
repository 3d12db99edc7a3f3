/*
 * Names fifteen remote printer operations; their implicit values run from 0 to 14 in declaration
 * order, so reordering or inserting members changes their numbers.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands
{
    public enum RemoteMethod
    {
        CanPrintCopy,
        CheckIsFiscalized,
        CloseFiscalDay,
        CloseFiscalShift,
        GetIdentity,
        GetReceiptAdditionalData,
        GetReceiptInfo,
        OpenCashDrawer,
        PrintCashDeposit,
        PrintCashWithdraw,
        PrintConfirmation,
        PrintFiscalState,
        PrintReceipt,
        PrintRefund,
        TryRepairReceipt
    }
}
