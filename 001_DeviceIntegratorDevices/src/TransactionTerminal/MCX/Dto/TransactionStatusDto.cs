/*
 * Pairs a status name with its description text.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto
{
    public class TransactionStatusDto
    {
        public string StatusName { get; set; }
        public string Description { get; set; }
    }
}
