/*
 * Exposes the terminal as a configurable device that supports self settlement and amount refunds.
 * It holds the merchant id from its specific settings and puts it into each transaction dto and
 * settle dto. Sale, refund and settle work is delegated to the transaction executor.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

/// <summary>
/// This is a Kasikorn transaction terminal.
/// </summary>
[Device(DeviceKind.TransactionTerminal,
    "KasikornTransactionTerminal",
    "Kasikorn transaction terminal",
    typeof(IBaseTransactionTerminalSettings),
    typeof(IKasikornTerminalSettings))]
public sealed class KasikornTransactionTerminal : TransactionTerminal<IKasikornTransactionExecutor, SelfDailySettlementProvider>, ISelfSettlementProvider, ISelfSettlement, IRefundable
{
    private readonly IKasikornTerminalSettings _kasikornTerminalSettings;

    /// <inheritdoc />
    public KasikornTransactionTerminal(IBaseTransactionTerminalSettings terminalSettings, IKasikornTerminalSettings kasikornTerminalSettings, IKasikornTransactionExecutor transactionExecutor) : base(terminalSettings, transactionExecutor)
    {
        _kasikornTerminalSettings = kasikornTerminalSettings;
    }

    /// <summary>
    /// Read from the settings object on every access rather than cached.
    /// </summary>
    private int MerchantId => _kasikornTerminalSettings.MerchantId;

    /// <inheritdoc />
    public RefundType SupportedRefunds => TransactionExecutor.SupportedRefunds;

    /// <inheritdoc />
    public bool Settle(SelfSettleDto settleDto)
    {
        return TransactionExecutor.Settle(settleDto);
    }

    /// <inheritdoc />
    public SelfSettleDto GetSettleDto()
    {
        // Produces the KasikornSettleDto type that the executor's Settle casts its argument to.
        return new KasikornSettleDto()
        {
            MerchantId = MerchantId
        };
    }

    /// <inheritdoc />
    public ITransactionResult Refund(RefundRequest request)
    {
        return TransactionExecutor.Refund(request);
    }

    /// <inheritdoc />
    protected override TransactionDto GetSpecificTransactionDto(TransactionDto baseTransactionDto)
    {
        // Wraps the base dto with the merchant id; the executor reads MerchantId from this type
        // during a sale.
        return new KasikornTransactionDto(MerchantId, baseTransactionDto);
    }
}
