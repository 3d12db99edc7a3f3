/*
 * Adapts the connection provider to the generic transaction executor. Payments, status checks and
 * terminal information go straight to the provider. The print choice becomes an OK or Stop reply,
 * and the provider's end-of-day event is re-raised with the executor as sender between Initialize
 * and Dispose.
 */
using System;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal;

[Dependency]
public sealed class StraalTransactionExecutor : TransactionExecutor<IStraalConnectionProvider>, IStraalTransactionExecutor
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public event EventHandler<EndDayReportPreparedEventArgs>? EndDayReportPrepared;

    public StraalTransactionExecutor(IStraalConnectionProvider connectionProvider) : base(connectionProvider)
    {
    }

    /// <summary>
    /// True sends OK, false sends Stop. Either way the provider reads the current prompt number
    /// first.
    /// </summary>
    public void PrintCustomerConfirmation(bool print)
    {
        if (print)
        {
            _connectionProvider.SendOk();
        }
        else
        {
            _connectionProvider.SendStop();
        }
    }

    /// <summary>
    /// True only when the terminal reports Idle. Every other status counts as not ready.
    /// </summary>
    public override bool CheckStatus()
    {
        var transactionStatus = _connectionProvider.GetStatus();
        return transactionStatus == Enums.TransactionStatus.Idle;
    }

    /// <summary>
    /// Subscribes after base initialization. Dispose removes the same handler before base disposal.
    /// </summary>
    public override void Initialize(string address)
    {
        base.Initialize(address);
        _connectionProvider.EndDayReportPrepared += OnStraalEndDayReportPrepared;
    }

    public override void Dispose()
    {
        _connectionProvider.EndDayReportPrepared -= OnStraalEndDayReportPrepared;
        base.Dispose();
    }

    public Messages.Responses.Outcomes.TerminalInformationOutcome GetTerminalInformation()
    {
        return _connectionProvider.GetTerminalInformation();
    }

    /// <summary>
    /// When the provider returns None because the terminal was busy, this returns null despite the
    /// non-nullable return type, so callers must check for null.
    /// </summary>
    public override ITransactionResult PerformTransaction(TransactionDto transactionDto)
    {
        var transactionResult = _connectionProvider.MakeTransaction(transactionDto.Amount, OnTerminalStatusChanged);
        return transactionResult.HasValue ? transactionResult.Value : null!;
    }

    private void OnStraalEndDayReportPrepared(object sender, EndDayReportPreparedEventArgs e)
    {
        EndDayReportPrepared?.Invoke(this, e);
    }
}
