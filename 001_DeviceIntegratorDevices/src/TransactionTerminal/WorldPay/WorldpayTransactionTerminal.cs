/*
 * Exposes a Worldpay terminal to the base terminal framework by passing each operation to its own
 * handler: status checks, transactions, refunds and daily settlement. Each call logs any exception
 * together with the method name. Status, transaction and refund calls then rethrow it, while
 * settlement reports the failure as false. Initialization performs no device setup.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay;

/// <summary>
/// Names the device kind, two names and both settings interfaces; only IBaseTerminalSettings
/// reaches the constructor.
/// </summary>
[DeviceAttribute(DeviceKind.TransactionTerminal, "WorldpayTransactionTerminal", "Worldpay Transaction Terminal",
                         typeof(IBaseTerminalSettings),
                         typeof(IWorldpayTerminalSettings))]
public sealed class WorldpayTransactionTerminal : BaseTerminal, IRefundable, IManualSettlementExecutor
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IWorldpayCheckStatusHandler _checkStatusHandler;
    private readonly IWorldpayDailySettlementHandler _dailySettlementHandler;
    private readonly IWorldpayRefundHandler _refundHandler;
    private readonly IWorldpayTransactionHandler _transactionHandler;

    private bool _isInitialized;
    
    /// <summary>
    /// The handlers are passed in and held for the terminal's lifetime; the settings go to
    /// BaseTerminal.
    /// </summary>
    public WorldpayTransactionTerminal(IWorldpayCheckStatusHandler checkStatusHandler,
                                       IWorldpayDailySettlementHandler dailySettlementHandler,
                                       IWorldpayRefundHandler refundHandler,
                                       IWorldpayTransactionHandler transactionHandler,
                                       IBaseTerminalSettings settings) : base(settings)
    {
        _checkStatusHandler = checkStatusHandler;
        _dailySettlementHandler = dailySettlementHandler;
        _refundHandler = refundHandler;
        _transactionHandler = transactionHandler;
    }

    /// <summary>
    /// Only records the flag and reports success; nothing is contacted, so Initialize cannot fail.
    /// </summary>
    public override bool Initialize()
    {
        _isInitialized = true;
        return true;
    }

    /// <summary>
    /// Releases nothing; the handlers are not disposed here.
    /// </summary>
    public override void Dispose()
    {
        
    }

    /// <summary>
    /// No address is exposed, so callers see an empty string.
    /// </summary>
    public override string Address => string.Empty;

    public override bool CheckTerminalStatus()
    {
        try
        {
            return _checkStatusHandler.Handle();
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(WorldpayTransactionTerminal)}.{nameof(CheckTerminalStatus)}:: An error occurred.");
            // A bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    public override ITransactionResult ExecuteTransaction(TransactionDto dto)
    {
        try
        {
            return _transactionHandler.Handle(dto);
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(WorldpayTransactionTerminal)}.{nameof(ExecuteTransaction)}:: An error occurred.");
            throw;
        }
    }

    public override bool IsConfigured => true;

    public bool ExecuteSettlement()
    {
        try
        {
            // Success means only that Handle returned without throwing.
            _dailySettlementHandler.Handle();
            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(WorldpayTransactionTerminal)}.{nameof(ExecuteSettlement)}:: An error occurred.");
            // Unlike the other operations, this one swallows the exception and turns it into
            // false.
            return false;
        }
    }

    /// <summary>
    /// Only amount-based refunds are advertised.
    /// </summary>
    public RefundType SupportedRefunds => RefundType.Amount;

    public ITransactionResult Refund(RefundRequest request)
    {
        try
        {
            return _refundHandler.Handle(request);
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(WorldpayTransactionTerminal)}.{nameof(Refund)}:: An error occurred.");
            throw;
        }
    }
}
