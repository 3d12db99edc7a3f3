/*
 * Builds the terminal's TransferAmountArgs for a return of goods, converting a decimal amount into
 * an integer count of hundredths placed in the first amount slot.
 */
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests
{
    public class ReturnOfGoodsRequest : IRequest<BBS.BAXI.TransferAmountArgs>
    {
        public ReturnOfGoodsRequest(decimal amount)
        {
            // Multiplying by 100 then casting truncates toward zero: 19.999 gives 1999.9 and then
            // 1999, and -5.5 gives -550; a product outside the int range makes the cast throw
            // OverflowException.
            _amount = (int)(amount * CASH_MULTIPLIER);
        }
        public BBS.BAXI.TransferAmountArgs Transform()
        {
            // Only slot 1 carries a value; slots 2 and 3 are marked not in use with zero amounts,
            // and the text fields are sent empty.
            return new BBS.BAXI.TransferAmountArgs
            {
                OperID = "0000",
                Type1 = TransferAmountType1.ReturnOfGoods.ToInt(),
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
