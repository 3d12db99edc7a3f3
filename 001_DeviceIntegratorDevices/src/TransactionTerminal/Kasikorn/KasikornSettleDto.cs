/*
 * Settle request data carrying the merchant id for the settle frame.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

public sealed class KasikornSettleDto : SelfSettleDto
{
    public int MerchantId { get; set; }
}
