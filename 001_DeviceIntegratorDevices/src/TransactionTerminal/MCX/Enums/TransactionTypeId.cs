/*
 * Transaction type codes with gaps in the numbering, such as 8, 11 and 12. Casting a missing
 * number gives an unnamed value.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public enum TransactionTypeId
    {
        Purchase = 1,
        CashAdvance = 2,
        Cashback = 3,
        PreAuthorization = 4,
        Completion = 5,
        Refund = 6,
        BalanceCheck = 7,
        OfflineArguments = 9,
        Reversal = 10,
        BillPayment = 13,
        EndOfDay = 31,
        NetworkDiagnose = 33,
        ParameterUpdate = 40
    }
}
