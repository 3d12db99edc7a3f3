
/*
 * Command '3' request of header only, with Length "0007"; the settlement handler sends one to
 * acknowledge each receipt event.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request
{
    [PCEftposMessage('3')]
    public class ReceiptEventRequest : RequestBase
    {
        public ReceiptEventRequest(string subCode = " ") : base(subCode)
        {
        }
    }
}
