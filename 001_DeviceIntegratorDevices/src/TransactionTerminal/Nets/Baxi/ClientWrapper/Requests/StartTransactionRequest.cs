/*
 * Builds the TransferAmountArgs for a purchase, with the same layout as the return-of-goods
 * request except that slot 1 is typed PurchaseAmount.
 */
using DeviceIntegrator.Infrastructure.Extension;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests
{
    public sealed class StartTransactionRequest : IRequest<BBS.BAXI.TransferAmountArgs>
    {
        public StartTransactionRequest(decimal amount)
        {
            // Example: 12.34 becomes 1234, while 0.005 becomes 0.5 and truncates to 0, so amounts
            // below one hundredth are sent as zero.
            _amount = (int)(amount * CASH_MULTIPLIER);
        }

        public BBS.BAXI.TransferAmountArgs Transform()
        {
            // Type1 is the only field that differs from the return request; keep the two in step
            // when the argument layout changes.
            return new BBS.BAXI.TransferAmountArgs
            {
                OperID = "0000",
                Type1 = TransferAmountType1.PurchaseAmount.ToInt(),
                Amount1 = _amount,
                Type2 = TransferAmountType2.NotInUse.ToInt(),
                Amount2 = 0,
                Type3 = TransferAmountType3.NotInUse1.ToInt(),
                Amount3 = 0,
                HostData = "",
                ArticleDetails = "",
                PaymentConditionCode = "",
                AuthCode = ""
            };
        }

        private const int CASH_MULTIPLIER = 100;
        private readonly int _amount;
    }
}
