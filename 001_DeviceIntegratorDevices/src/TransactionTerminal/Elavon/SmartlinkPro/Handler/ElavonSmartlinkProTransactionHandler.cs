/*
 * Runs a sale on the Smartlink Pro terminal. Once the terminal is confirmed Idle,
 * ExecuteTransaction starts DoTransaction on one task and MonitorTransaction on another. While the
 * payment task runs, the monitor polls the terminal state once a second and raises
 * TransactionStatusChanged whenever the state changes. The caller blocks until the monitor ends
 * and then until the payment result is ready. Failures inside DoTransaction become error results,
 * with a status chosen from the exception type.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using ECRUtilATLLib;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using NLog;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro.Handler;

[Dependency]
public class ElavonSmartlinkProTransactionHandler : IElavonSmartlinkProTransactionHandler
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private readonly IElavonSmartlinkProTerminalStatusHandler _statusHandler;
    private readonly ITerminalTokenizationSettings _tokenizationSettings;

    /// <summary>
    /// Raised on the monitor task's thread, not on the thread that called ExecuteTransaction.
    /// </summary>
    public event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

    public ElavonSmartlinkProTransactionHandler(
        IElavonSmartlinkProTerminalStatusHandler statusHandler,
        ITerminalTokenizationSettings tokenizationSettings)
    {
        _statusHandler = statusHandler;
        _tokenizationSettings = tokenizationSettings;
    }

    private const int MonitorIntervalInMs = 1000;
    /// <summary>
    /// Amounts are sent as twelve zero-padded digits of minor units: 12.50 becomes 1250 and then
    /// "000000001250".
    /// </summary>
    private const string AmountFormatTemplate = "000000000000";

    public ITransactionResult ExecuteTransaction(TransactionDto dto)
    {
        try
        {
            Logger.Info("Tranasaction Start");
            var terminalState = _statusHandler.GetTerminalStatus();

            // A busy terminal is refused before any transaction is sent, and the caller gets an
            // error result with Unknown status.
            if (terminalState != PedStateOutcome.Idle)
            {
                Logger.Error("Cannot execute transaction due to terminal incorrect status: {0}", terminalState);
                return new ElavonSmartlinkProTransactionErrorResult();
            }

            var paymentTask = Task.Factory.StartNew(() => DoTransaction(dto));
            
            var monitorTask = Task.Factory.StartNew(() =>
            {
                MonitorTransaction(paymentTask);
            });

            // Waiting on the empty continuation lets the monitor finish without rethrowing its
            // exception, so monitoring failures are only logged and never replace the payment
            // result.
            monitorTask.ContinueWith(_ => { }).Wait();
            if (monitorTask.IsFaulted)
                Logger.Error(monitorTask.Exception, "Transaction monitoring failed");

           // A faulted payment yields the generic error result. Otherwise the payment result is
           // returned once it finishes, and DoTransaction already turns its own exceptions into error results.
           return paymentTask.IsFaulted
               ? new ElavonTransactionErrorResult()
               : paymentTask.Result;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "An error occurred before transaction started");
            return new ElavonSmartlinkProTransactionErrorResult();
        }
    }

    private ITransactionResult DoTransaction(TransactionDto dto)
    {
        try
        {
            Logger.Info("Started processing transaction {0}", dto);

            var transaction = new TransactionClass
            {
                Amount1In = (100 * dto.Amount).ToString(AmountFormatTemplate, CultureInfo.InvariantCulture),
                Amount1LabelIn = dto.Description.Value,
                MessageNumberIn = "01", 
                TransactionTypeIn = ((int)TransactionTypes.Sale).ToString(),
                EnableTokenIn = (short)User.Activated,
                SuspectedFraudIndicatorIn = 0,
            };

            // Check if the ECR is set to do tokenization and if PSP/Merchant has activated the Tokenization Facility
            if (_tokenizationSettings.TokenizeCreditCard && dto.TokenizeCreditCard)
            {
                // A token is requested only when both the terminal-wide setting and the
                // per-transaction flag are on.
                transaction.InputRequestedTokenTypeIn = "VA";
                transaction.ReturnCardRespValueIn = (short)User.Activated;
            }

            // Blocks until the terminal finishes, while the monitor task polls the terminal state.
            transaction.DoTransaction();
            // The parsed status is only logged, because the result object parses
            // TransactionStatusOut again itself. A non-numeric status throws here and is mapped to
            // Unknown below.
            var outcome = (TransactionStatusOut)int.Parse(transaction.TransactionStatusOut);
            var outcomeVerbose = transaction.HostTextOut;
            
            Logger.Info("Transaction processing ended with status: {Status} - {StatusVerbose}", outcome, outcomeVerbose);
            return new ElavonSmartlinkProTransactionResult(transaction);
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "An error occurred during transaction processing {0}.", dto);
            return new ElavonSmartlinkProTransactionErrorResult(ConvertToTransactionStatusOut(exception));
        }
    }
    /// <summary>
    /// Derived exception types match too, so any SocketException subclass also maps to
    /// UnableToConnect. Exceptions not listed, such as a FormatException from parsing, give
    /// Unknown.
    /// </summary>
    private static TransactionStatusOut ConvertToTransactionStatusOut(Exception ex)
    {
        return ex is SocketException or ObjectDisposedException 
            ? TransactionStatusOut.UnableToConnect
            : ex is TimeoutException
                ? TransactionStatusOut.TimeoutReached
                : ex is ContractValidationException
                    ? TransactionStatusOut.UnableToProcess
                    : TransactionStatusOut.Unknown;
    }
    
    private void MonitorTransaction(Task<ITransactionResult> paymentTask)
    {
        using var scope = LoggingManager.SetActionScope("MonitorTransaction");

        Logger.Info("Transaction monitoring begins");
        // Starting from Unknown makes the first polled state raise an event, unless the terminal
        // itself reports Unknown.
        var currentStatus = PedStateOutcome.Unknown;
        
        // Each pass sleeps one interval before polling, so the first state is read a second after
        // monitoring starts. The loop stops once the payment task is no longer Running.
        while (paymentTask.Status == TaskStatus.Running)
        {
            Thread.Sleep(MonitorIntervalInMs);

            var status = _statusHandler.GetTerminalStatus();
            var isNewState = currentStatus != status;

            if (isNewState)
            {
                currentStatus = status;
                Logger.Info("Current status is {0}", currentStatus);
                TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs((short)currentStatus, (short)User.Deactivated));
            }
            
            // This check comes after the poll, so a payment that faulted during the sleep is
            // passed to ContractValidation.Fail. Anything Fail throws faults the monitor task, and
            // ExecuteTransaction only logs that.
            if(paymentTask.IsFaulted)
                ContractValidation.Fail("Transaction has failed");
        }

        Logger.Info("Transaction monitoring ends");
    }
}
