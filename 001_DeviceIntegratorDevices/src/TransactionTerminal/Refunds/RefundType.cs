/*
 * Flag values for refund kinds; Amount is zero and Transaction is bit one.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Refunds;

[Flags]
public enum RefundType : byte
{
    Amount = 0,
    Transaction = 1
}
