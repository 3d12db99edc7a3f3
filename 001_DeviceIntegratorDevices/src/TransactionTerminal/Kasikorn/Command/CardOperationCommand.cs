/*
 * Card commands add an amount to the merchant number. A refund always uses merchant 0 through the
 * one-argument constructor, while a sale must name its merchant.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command
{
    public abstract class CardOperationCommand : BaseCommand
    {
        public CardOperationCommand(long amount) 
            : this(amount, 0)
        {
        }

        public CardOperationCommand(long amount, int merchant) 
            : base(merchant)
        {
            Amount = amount;
        }

        /// <summary>
        /// The amount is set only through the constructor and cannot change afterwards.
        /// </summary>
        public long Amount { get; private set; }
    }

    public sealed class RefundCommand : CardOperationCommand
    {
        public RefundCommand(long amount) : base(amount)
        { }
    }

    public sealed class SaleCommand : CardOperationCommand
    {
        public SaleCommand(long amount, int merchant) : base(amount, merchant)
        { }
    }
}
