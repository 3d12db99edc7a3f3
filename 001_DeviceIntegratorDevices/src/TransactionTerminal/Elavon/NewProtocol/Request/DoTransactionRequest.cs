/*
 * Builds the payload of a sale request as a fixed sequence of tags: message number, amount, amount
 * label, transaction type and custom line. The label and the custom line both carry the same
 * description. The amount is held in minor units and sent as zero-padded digits.
 */
using System.Linq;

using DeviceIntegrator.Infrastructure.Extension;

using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request
{
    public class DoTransactionRequest : IRequest
    {
        private const int BASE_CURRENCY_MULTIPLIER = 100;

        private readonly int _amount;
        private readonly string _description;

        public DoTransactionRequest(decimal amount, string description)
        {
            // Scales to minor units and truncates, so 12.34 becomes 1234 and 12.345 also becomes
            // 1234; a result outside int range throws OverflowException.
            _amount      = (int) (amount * BASE_CURRENCY_MULTIPLIER);
            _description = description;
        }

        public TcpFrame GetTcpFrame(ITagsByteFactory factory)
        {
            var transactionId = factory.CreateWithCharTag(EFTTags.TAG_EFT_MESSAGE_NUMBER, new[] {'0', '1'});
            // Pads to the tag's fixed length, so 1234 with a length of 8 gives "00001234"; a
            // longer string is not cut here.
            var amount        = _amount.ToString().PadLeft(EFTTags.TAG_EFT_AMOUNT1.GetMemberAttribute<LengthAttribute>().Value, '0');
            var amountBytes       = factory.CreateWithStringTag(EFTTags.TAG_EFT_AMOUNT1, amount);
            var descriptionBytes  = factory.CreateWithStringTag(EFTTags.TAG_EFT_AMOUNT1_LABEL, _description, RangeOption.Max);
            var transactionTypeBytes = factory.CreateWithCharTag(EFTTags.TAG_EFT_TRANSACTION_TYPE, EftTransactionType.Sale.NumericValueToChar());
            var customLineBytes      = factory.CreateWithStringTag(EFTTags.TAG_EFT_CUSTOM_LINE1, _description, RangeOption.Max);
            var payload              = transactionId.Concat(amountBytes).Concat(descriptionBytes).Concat(transactionTypeBytes).Concat(customLineBytes).ToArray();
            return TcpFrame.Create(2, Enums.MessageType.DoTransactionRequest, payload);
        }
    }
}
