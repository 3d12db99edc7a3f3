/*
 * Carries the amount of a payment request.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto
{
    public class TransactionDto
    {
        public decimal Amount { get; set; }
    }
}
