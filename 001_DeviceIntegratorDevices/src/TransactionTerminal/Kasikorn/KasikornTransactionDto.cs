/*
 * Extends a base transaction with a merchant identifier. It copies the base's transaction ids,
 * amount, description and user number into a new instance.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

public sealed class KasikornTransactionDto : TransactionDto
{
    public KasikornTransactionDto(int merchantId, TransactionDto baseTransactionDto)
        : base(baseTransactionDto.TransactionIds, baseTransactionDto.Amount, baseTransactionDto.Description, baseTransactionDto.UserNumber)
    {
        MerchantId = merchantId;
    }

    public int MerchantId { get; private set; }
}
