/*
 * Holds the terminal logic shared by the COM and TCP/IP subclasses. Each operation forwards to one
 * of four injected handlers together with GeideaImplementationType, which the subclass overrides,
 * so the same handlers serve both connection kinds. Sales and refunds raise a processing status
 * before the handler call and a ready status after it. Initialize reports failure by returning
 * false, while status checks, sales and refunds log the error and rethrow it.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Devices.TransactionTerminal.Events;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea;

public abstract class GeideaTransactionTerminal : BaseTerminal, IRefundable
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IGeideaCheckConnectionHandler _checkConnectionHandler;
    private readonly IGeideaCheckStatusHandler _checkStatusHandler;
    private readonly IGeideaTransactionHandler _transactionHandler;
    private readonly IGeideaRefundHandler _refundHandler;

    protected GeideaTransactionTerminal(IBaseTerminalSettings settings,
        IGeideaCheckConnectionHandler checkConnectionHandler,
        IGeideaCheckStatusHandler checkStatusHandler,
        IGeideaTransactionHandler transactionHandler,
        IGeideaRefundHandler refundHandler) : base(settings)
    {
        _checkConnectionHandler = checkConnectionHandler;
        _checkStatusHandler = checkStatusHandler;
        _transactionHandler = transactionHandler;
        _refundHandler = refundHandler;
    }

    /// <summary>
    /// This is read on every handler call, so the subclass override decides the connection kind for
    /// all four operations. In the base it holds the enum's zero value.
    /// </summary>
    protected virtual GeideaImplementationType GeideaImplementationType { get; set; }

    public override bool CheckTerminalStatus()
    {
        try
        {
            return _checkStatusHandler.Handle(GeideaImplementationType);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(GeideaTransactionTerminal)}.{nameof(CheckTerminalStatus)}:: An error occurred.");
            // A bare throw keeps the original stack trace, so callers see the handler's failure
            // after it has been logged.
            throw;
        }
    }

    /// <summary>
    /// Always reports configured; no settings are checked.
    /// </summary>
    public override bool IsConfigured => true;

    /// <summary>
    /// Holds no resources of its own to release; the injected handlers are left untouched.
    /// </summary>
    public override void Dispose()
    {
    }

    public override bool Initialize()
    {
        try
        {
            // The handler's return value is ignored. Only an exception marks failure, and it is
            // logged and turned into false instead of propagating.
            _checkConnectionHandler.Handle(GeideaImplementationType);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(GeideaTransactionTerminal)}.{nameof(Initialize)}:: Failed to initialize.");
            return false;
        }
    }

    public override ITransactionResult ExecuteTransaction(TransactionDto transaction)
    {
        try
        {
            // Processing is raised before the handler call so listeners see the terminal busy
            // while it runs. If the handler throws, the ready event below is skipped and the
            // exception is logged and rethrown.
            OnTransactionStatusChanged(this, new TerminalStatusEventArgs((short)TerminalStatus.TransactionProcessing, 0));
            
            var result = _transactionHandler.Handle(transaction, GeideaImplementationType);
            
            OnTransactionStatusChanged(this, new TerminalStatusEventArgs((short)TerminalStatus.TransactionReady, 0));

            return result;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(GeideaTransactionTerminal)}.{nameof(ExecuteTransaction)}:: An error occurred.");
            throw;
        }
    }

    /// <summary>
    /// Only whole-transaction refunds are advertised.
    /// </summary>
    public RefundType SupportedRefunds => RefundType.Transaction;

    public ITransactionResult Refund(RefundRequest refund)
    {
        try
        {
            // Uses the same processing/ready status bracket as ExecuteTransaction, here around the
            // refund handler.
            OnTransactionStatusChanged(this, new TerminalStatusEventArgs((short)TerminalStatus.TransactionProcessing, 0));
            
            var result = _refundHandler.Handle(refund, GeideaImplementationType);
            
            OnTransactionStatusChanged(this, new TerminalStatusEventArgs((short)TerminalStatus.TransactionReady, 0));

            return result;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(GeideaTransactionTerminal)}.{nameof(Refund)}:: An error occurred.");
            throw;
        }
    }
}
