/*
 * Kinds of stored operations, stored as short values starting at 0.
 */
namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public enum OperationKind : short
    {
        CardPayment = 0,
        ReceiptPrint,
        CashRegister,
    }
}
