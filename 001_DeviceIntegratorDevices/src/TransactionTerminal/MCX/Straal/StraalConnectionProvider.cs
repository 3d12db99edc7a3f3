/*
 * Drives a payment terminal over TCP/IP, with one typed communicator per message kind and a new
 * connection to the configured address for each operation. A payment first reads the terminal
 * status. Only when the terminal is Idle does it send a purchase, poll the status until WaitTrEnd,
 * and then request the end-of-transaction data, which becomes the result. Status changes reach the
 * caller's callback as mapped output states. OK/Stop replies, terminal information, and a batch
 * report built from per-index transaction reads plus a batch summary use the same
 * connect-then-handle pattern.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal;

[Dependency]
public sealed class StraalConnectionProvider : TcpIpConnectionProvider, IStraalConnectionProvider
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IBaseTransactionTerminalSettings _terminalSettings;
    /// <summary>
    /// Sent as the cash register number in purchase, end, batch, read and information requests.
    /// </summary>
    private const int CASH_REGISTER_NUMBER = 1;
    private const int TERMINAL_INDEX = 1;

    private readonly ICommunicator<TransactionBeginningResponse, PurchaseRequest> _paymentCommunicator;
    private readonly ICommunicator<BatchSummaryReadResponse, BatchSummaryReadRequest> _batchSummaryCommunicator;
    private readonly ICommunicator<EndTransactionResponse, EndTransactionRequest> _endTransactionCommunicator;

    private readonly ICommunicator<ReadSingleTransactionResponse, ReadSingleTransactionRequest>
        _readSingleTransactionCommunicator;

    private readonly ICommunicator<TerminalInformationResponse, TerminalInformationRequest> _terminalInformationCommunicator;

    private readonly ICommunicator<TerminalStatusReadResponse, TerminalStatusReadRequest> _terminalStatusCommunicator;
    private readonly ICommunicator<TransactionDataInputResponse, OkRequest> _okCommunicator;
    private readonly ICommunicator<TransactionDataInputResponse, StopRequest> _stopCommunicator;

    /// <summary>
    /// Raised by PrepareEndDayReport with the terminal information, the collected transactions and
    /// the batch summary. It is not raised when there are no subscribers.
    /// </summary>
    public event EventHandler<EndDayReportPreparedEventArgs>? EndDayReportPrepared;

    public StraalConnectionProvider(ICommunicator<TransactionBeginningResponse, PurchaseRequest> paymentCommunicator,
        ICommunicator<BatchSummaryReadResponse, BatchSummaryReadRequest> batchSummaryCommunicator,
        ICommunicator<EndTransactionResponse, EndTransactionRequest> endTransactionCommunicator,
        ICommunicator<ReadSingleTransactionResponse, ReadSingleTransactionRequest> readSingleTransactionCommunicator, 
        ICommunicator<TerminalInformationResponse, TerminalInformationRequest> terminalInformationCommunicator,
        ICommunicator<TerminalStatusReadResponse, TerminalStatusReadRequest> terminalStatusCommunicator,
        ICommunicator<TransactionDataInputResponse, OkRequest> okCommunicator,
        ICommunicator<TransactionDataInputResponse, StopRequest> stopCommunicator, IBaseTransactionTerminalSettings terminalSettings)
    {
        _paymentCommunicator = paymentCommunicator;
        _batchSummaryCommunicator = batchSummaryCommunicator;
        _endTransactionCommunicator = endTransactionCommunicator;
        _readSingleTransactionCommunicator = readSingleTransactionCommunicator;
        _terminalInformationCommunicator = terminalInformationCommunicator;
        _terminalStatusCommunicator = terminalStatusCommunicator;
        _okCommunicator = okCommunicator;
        _stopCommunicator = stopCommunicator;
        _terminalSettings = terminalSettings;
    }

    /// <summary>
    /// Opens its own connection and returns only the TransactionStatus part of the status outcome.
    /// </summary>
    public TransactionStatus GetStatus()
    {
        using var connector = ConnectToTerminal(_terminalSettings.Address);

        var outcome = _terminalStatusCommunicator.Handle(connector, new TerminalStatusReadRequest(TERMINAL_INDEX));
        return outcome.CreateOutcome().TransactionStatus;
    }

    public TerminalInformationOutcome GetTerminalInformation()
    {
        using var connector = ConnectToTerminal(_terminalSettings.Address);

        var outcome = _terminalInformationCommunicator.Handle(connector, new TerminalInformationRequest(CASH_REGISTER_NUMBER, TERMINAL_INDEX));
        
        return outcome.CreateOutcome();
    }

    /// <summary>
    /// The status is read first on the same connection. Its SequentialNumberOfPrompt is cast to int
    /// and sent with the OK request.
    /// </summary>
    public void SendOk()
    {
        using var connector = ConnectToTerminal(_terminalSettings.Address);

        var cashRegisterNumber = 1; 
        var terminalIndex = 1;
        var terminalStatus =
            _terminalStatusCommunicator.Handle(connector, new TerminalStatusReadRequest(terminalIndex));
        
        _okCommunicator.Handle(connector, new OkRequest(cashRegisterNumber,
            (int)terminalStatus.CreateOutcome().SequentialNumberOfPrompt));
    }

    /// <summary>
    /// Same sequence as SendOk, but answers with a StopRequest.
    /// </summary>
    public void SendStop()
    {
        using var connector = ConnectToTerminal(_terminalSettings.Address);

        var cashRegisterNumber = 1; 
        var terminalIndex = 1;
        var terminalStatus =
            _terminalStatusCommunicator.Handle(connector, new TerminalStatusReadRequest(terminalIndex));
        
        _stopCommunicator.Handle(connector, new StopRequest(cashRegisterNumber,
            (int)terminalStatus.CreateOutcome().SequentialNumberOfPrompt));
    }

    /// <summary>
    /// Returns Some when a transaction result was read, either for a new purchase or for one
    /// waiting to be ended. Returns None when the terminal is in any other state, and then no
    /// purchase is sent. The outer connection stays open while the helpers below open their own
    /// connections.
    /// </summary>
    public IOptional<StraalTransactionResult> MakeTransaction(decimal amount, Action<TerminalStatusEventArgs> statusCallback)
    {
        using (var connector = ConnectToTerminal(_terminalSettings.Address))
        {
            var terminalStatus =
                _terminalStatusCommunicator.Handle(connector, new TerminalStatusReadRequest(1));
            var transactionStatus = terminalStatus.CreateOutcome().TransactionStatus;
            
            Logger.Info("terminal's status => {0}", transactionStatus);

            // Only the Idle state starts a new purchase. The polling helper returns once the
            // terminal reports WaitTrEnd, and then the result is fetched.
            if (transactionStatus == TransactionStatus.Idle)
            {
                HandleTransactionRequestWhenIdle(amount, statusCallback);
                return Optional<StraalTransactionResult>.Some(EndTransaction());
            }

            // In every non-Idle state the caller gets one status callback before the state is
            // handled.
            var stateOut = (short) transactionStatus.MapToOutputState();
            statusCallback(new TerminalStatusEventArgs {StateOut = stateOut, DiagRequestOut = 0});

            // WaitTrEnd means an earlier transaction is waiting to be ended. Its data is read and
            // returned, and no new purchase is sent.
            if (transactionStatus == TransactionStatus.WaitTrEnd)
            {
                Logger.Info("Terminal zajęty. Poprzednia transakcja nie została wykonana poprawnie. Spróbuj ponownie.");
                return Optional<StraalTransactionResult>.Some(EndTransaction());
            }

            Logger.Info("Terminal zajęty. Spróbuj ponownie.");
            return Optional<StraalTransactionResult>.None();
        }
    }

    /// <summary>
    /// Sends the purchase and then polls the status on the same connection. The loop returns only
    /// once the terminal reports WaitTrEnd. Trace: Idle (differs from Undefined: reported, no
    /// pause), Idle again (unchanged: 1 s pause), WaitTrEnd (reported, loop ends).
    /// </summary>
    private void HandleTransactionRequestWhenIdle(decimal amount, Action<TerminalStatusEventArgs> statusCallback)
    {
        TransactionStatus transactionStatus;
        using(var connector = ConnectToTerminal(_terminalSettings.Address))
        {
            // A single fixed TLV tag goes with every purchase.
            var requestTags = new[] { new TlvTag("DF01", "01", "01") };
            _paymentCommunicator.Handle(connector, new PurchaseRequest(CASH_REGISTER_NUMBER, amount, requestTags));
        
            // Starting from Undefined makes the first status read count as a change, so it is
            // always reported unless the terminal itself returns Undefined.
            var currentStatus = TransactionStatus.Undefined;
        
            do
            {
                var terminalStatus =
                    _terminalStatusCommunicator.Handle(connector, new TerminalStatusReadRequest(CASH_REGISTER_NUMBER));
                
                transactionStatus = terminalStatus.CreateOutcome().TransactionStatus;
                
                // A changed status is reported and the pause is skipped. The continue still
                // evaluates the while condition, so a change to WaitTrEnd is reported and then
                // ends the loop.
                if (currentStatus != transactionStatus)
                {
                    Logger.Info("terminal's status => {0}", transactionStatus);
                    
                    var state = (short) transactionStatus.MapToOutputState();
                    statusCallback(new TerminalStatusEventArgs {StateOut = state, DiagRequestOut = 0});

                    currentStatus = transactionStatus;
                    continue;
                }
                
                // The one-second pause applies only when the status is unchanged.
                if (transactionStatus != TransactionStatus.WaitTrEnd)
                {
                    Thread.Sleep(1000);
                }
                
            } while (transactionStatus != TransactionStatus.WaitTrEnd);
        }
    }

    /// <summary>
    /// Uses a new connection to request the end-of-transaction data, logs the outcome between start
    /// and end markers, and wraps it as the result.
    /// </summary>
    private StraalTransactionResult EndTransaction()
    {
        using var connector = ConnectToTerminal(_terminalSettings.Address); 
        var response =
            _endTransactionCommunicator.Handle(connector, new EndTransactionRequest(CASH_REGISTER_NUMBER));
        var outcome = response.CreateOutcome();
        
        Logger.Info(@"StraalConnectionProvider.EndTransaction:: >> LOG START <<");
        Logger.Info(outcome);
        Logger.Info(@"StraalConnectionProvider.EndTransaction:: >> LOG END <<");
        
        return new StraalTransactionResult(outcome);
    }

    /// <summary>
    /// Reads terminal information and later the batch summary on one connection. The transaction
    /// list comes in between, through a separate connection opened by GetEndDayReportTransactions.
    /// Outcomes are built only when the event arguments are created.
    /// </summary>
    private void PrepareEndDayReport()
    {
        using var connector = ConnectToTerminal(_terminalSettings.Address);
        var terminalInformationResponse = _terminalInformationCommunicator.Handle(connector,
            new TerminalInformationRequest(CASH_REGISTER_NUMBER, TERMINAL_INDEX));

        var transactionsList = GetEndDayReportTransactions();

        var batchSummaryResponse = _batchSummaryCommunicator.Handle(connector,
            new BatchSummaryReadRequest(CASH_REGISTER_NUMBER));

        EndDayReportPrepared?.Invoke(this, new EndDayReportPreparedEventArgs(
            terminalInformationResponse.CreateOutcome(),
            transactionsList,
            batchSummaryResponse.CreateOutcome()));
    }

    /// <summary>
    /// Reads transactions by index from 1 upward with a 200 ms pause between reads. Only Success
    /// replies are kept. Other error codes are skipped, but the loop goes on until
    /// RequestedDataNotAvailable. Example: indexes 1 and 2 succeed and 3 returns
    /// RequestedDataNotAvailable, giving three requests and a list of two.
    /// </summary>
    private List<StraalTransactionResult> GetEndDayReportTransactions()
    {
        Logger.Info("Aquiring transactions from batch for the end day report.");
        var index = 1;
        var transactionsList = new List<StraalTransactionResult>();

        using var connector = ConnectToTerminal(_terminalSettings.Address);
        TransactionReadDataOutcome outcome;
        do
        {
            var response = _readSingleTransactionCommunicator.Handle(connector,
                new ReadSingleTransactionRequest(CASH_REGISTER_NUMBER, index));
            outcome = response.CreateOutcome();

            Logger.Info($"Read transaction #{index} status: {outcome.ReturnCode}.");
            if (outcome.ReturnCode == ResponseCode.Success)
            {
                transactionsList.Add(new StraalTransactionResult(outcome));
            }

            index++;
            Thread.Sleep(200);
        } while (outcome.ReturnCode != ResponseCode.RequestedDataNotAvailable);

        GC.Collect();
        Logger.Info($"Number of transactions in batch: {transactionsList.Count}.");
        return transactionsList;
    }
}
