/*
 * Mutable pair of result code and amount, filled in by the response parser.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    public class VX520TransactionResult
    {
        public VX520TransactionResultCode TransactionResult;
        public decimal Amount;
    }
}
