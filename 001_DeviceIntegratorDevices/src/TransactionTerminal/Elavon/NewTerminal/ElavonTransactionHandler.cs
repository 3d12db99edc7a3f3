/*
 * Runs a payment on the terminal in two phases. It first asks for the PED state and starts a
 * payment only when the terminal reports Idle. ProcessTransaction then sends the transaction
 * request on one task, while MonitorTransaction polls the PED state every second on another and
 * raises TransactionStatusChanged whenever the state changes. Both phases share the same status
 * request handler and outcome builder. Failures at any stage become ElavonTransactionErrorResult
 * values, with the status taken from the exception type, so Handle returns a result instead of
 * throwing.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.RequestHandlers;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal;

[Dependency]
public sealed class ElavonTransactionHandler : IElavonTransactionHandler
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// This is the delay between PED state polls. It also bounds how late the monitor notices that
    /// the payment has finished.
    /// </summary>
    private const int MonitorIntervalInMs = 1000;

    private readonly IElavonRequestHandler<DoTransactionRequest, DoTransactionResponse> _transactionHandler;
    private readonly IElavonRequestHandler<GetPedStateRequest, GetPedStateResponse> _statusHandler;
    private readonly IOutcomeBuilder<PedStateOutcome> _statusOutcomeBuilder;
    private readonly IOutcomeBuilder<TransactionStatusOutcome> _transactionOutcomeBuilder;

    public ElavonTransactionHandler(
        IElavonRequestHandler<DoTransactionRequest, DoTransactionResponse> transactionHandler,
        IElavonRequestHandler<GetPedStateRequest, GetPedStateResponse> statusHandler,
        IOutcomeBuilder<TransactionStatusOutcome> transactionOutcomeBuilder,
        IOutcomeBuilder<PedStateOutcome> statusOutcomeBuilder)
    {
        _transactionHandler = transactionHandler;
        _statusHandler = statusHandler;
        _transactionOutcomeBuilder = transactionOutcomeBuilder;
        _statusOutcomeBuilder = statusOutcomeBuilder;
    }

    /// <summary>
    /// Raised on the monitor's thread-pool thread, not the caller's thread, with the PED state cast
    /// to short.
    /// </summary>
    public event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

    /// <summary>
    /// When the terminal is idle, this blocks the caller until both the payment task and its
    /// monitor have finished.
    /// </summary>
    public ITransactionResult Handle(TransactionDto dto)
    {
        try
        {
            Logger.Info("Tranasaction Start");

            var pedState = _statusHandler
                .Handle(new GetPedStateRequest())
                .GetOutcome(_statusOutcomeBuilder);

            if (pedState == PedStateOutcome.Idle)
            {
                Task<ITransactionResult> paymentTask = Task.Factory
                    .StartNew(() => ProcessTransaction(dto));

                Task monitorTask = Task.Factory
                    .StartNew(() => MonitorTransaction(paymentTask));

                // Only the monitor task is awaited; it loops until the payment task has
                // completed, so unless it faults the payment result is ready when it returns.
                monitorTask.ContinueWith(_ => { }).Wait();
                // Waiting on the empty continuation instead of on monitorTask keeps a monitor
                // fault from being thrown by Wait, so the fault is checked here instead.
                if (monitorTask.IsFaulted)
                    Logger.Error(monitorTask.Exception, "Transaction monitoring failed");

                // A faulted monitor (a failed status poll, for example) is only logged; the payment
                // result is returned once it finishes, and ProcessTransaction already turns its own
                // exceptions into error results.
                return paymentTask.IsFaulted
                    ? new ElavonTransactionErrorResult(TransactionStatusOut.Unknown)
                    : paymentTask.Result;
            }

            // Any state other than Idle means no transaction request is sent at all.
            Logger.Error("Cannot execute transaction due to terminal incorrect status: {0}", pedState);
            return new ElavonTransactionErrorResult(TransactionStatusOut.Unknown);
        }
        catch (Exception e)
        {
            Logger.Error(e, "An error occurred before transaction started");
            return new ElavonTransactionErrorResult(TransactionStatusOut.Unknown);
        }
    }

    /// <summary>
    /// Any parsed outcome is wrapped as an ok result, even a declined one.
    /// ElavonTransactionOkResult.VerifyIsSuccess then decides success from the status.
    /// </summary>
    private ITransactionResult ProcessTransaction(TransactionDto dto)
    {
        try
        {
            Logger.Info("Started processing transaction {0}", dto.Dump());
            var outcome = _transactionHandler
                .Handle(new DoTransactionRequest(dto.Amount, dto.Description.Value))
                .GetOutcome(_transactionOutcomeBuilder);
            Logger.Info("Transaction processing ended with status: {0}", outcome.TransactionStatus);

            return new ElavonTransactionOkResult(outcome);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "An error occurred during processing transaction {0}.", dto.Dump());
            return new ElavonTransactionErrorResult(ConvertToTransactionStatusOut(ex));
        }
    }

    /// <summary>
    /// The arms are tried in order. For example, a SocketException gives UnableToConnect, and any
    /// exception type not listed gives Unknown.
    /// </summary>
    private static TransactionStatusOut ConvertToTransactionStatusOut(Exception ex)
        => ex switch
        {
            SocketException or ObjectDisposedException => TransactionStatusOut.UnableToConnect,
            TimeoutException => TransactionStatusOut.TimeoutReached,
            ContractValidationException => TransactionStatusOut.UnableToProcess,
            _ => TransactionStatusOut.Unknown
        };

    private void MonitorTransaction(Task<ITransactionResult> paymentTask)
    {
        using var scope = LoggingManager.SetActionScope(nameof(MonitorTransaction));
        Logger.Info("Transaction monitoring begin");
        // Starting from Unknown makes the first poll raise an event, unless the terminal itself
        // reports Unknown.
        var previousPedState = PedStateOutcome.Unknown;
        while (!paymentTask.IsCompleted)
        {
            // If the payment finishes during the sleep, one more poll still runs before the loop
            // condition is checked again.
            Thread.Sleep(MonitorIntervalInMs);
            var currentPedState = _statusHandler
                .Handle(new GetPedStateRequest())
                .GetOutcome(_statusOutcomeBuilder);

            if (previousPedState != currentPedState)
            {
                previousPedState = currentPedState;
                Logger.Info("Current status is {0}", previousPedState);
                TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs((short)previousPedState, 0));
            }

            // ProcessTransaction catches its own exceptions, so this fires only if the payment
            // task faults some other way. Failing here faults the monitor, which Handle only logs.
            if (paymentTask.IsFaulted)
            {
                ContractValidation.Fail("Transaction occur some problems");
            }
        }

        Logger.Info("Transaction monitoring end");
    }
}
