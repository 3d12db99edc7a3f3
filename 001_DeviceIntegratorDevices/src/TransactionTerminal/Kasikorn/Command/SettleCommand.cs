/*
 * Settlement command that carries a merchant number but no amount.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command
{
    public sealed class SettleCommand : BaseCommand
    {
        public SettleCommand(int merchant) : base(merchant)
        {
           
        }
    }
}
