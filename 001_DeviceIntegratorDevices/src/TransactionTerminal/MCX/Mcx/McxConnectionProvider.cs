/*
 * Talks to a card terminal over TCP, opening a fresh connection to the configured address for each
 * request and handing its stream to a command object. A purchase first reads the status. An idle
 * terminal gets a begin-purchase request, is polled until it waits for the transaction end, and is
 * then closed out. Any other status is only reported, unless the terminal is still waiting for the
 * end of an earlier transaction, which is then closed out. Status changes reach the caller through
 * a callback, and an end-of-day report gathers terminal information, batch records and the batch
 * summary into EndDayReportPrepared.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    [Dependency]
    public class McxConnectionProvider : TcpIpConnectionProvider, IMcxConnectionProvider
    {
        /// <summary>
        /// Raised by PrepareEndDayReport with the collected report; with no subscriber the
        /// null-conditional call does nothing.
        /// </summary>
        public event EventHandler<EndDayReportPreparedEventArgs> EndDayReportPrepared;

        /// <summary>
        /// Port 3000 is supplied to the TcpIpConnectionProvider base through this override as its
        /// default.
        /// </summary>
        protected override int DefaultPort => 3000;

        private readonly IBaseTransactionTerminalSettings _basicTerminalSettings;
        /// <summary>
        /// The status, terminal-information and end-transaction commands are built once and reused
        /// on every call. The begin, batch-summary and single-record commands are created anew at
        /// each use.
        /// </summary>
        private readonly StatusCommand _statusCommand;
        private readonly TerminalInformationCommand _terminalInformationCommand;
        private readonly EndTransactionCommand _endTransactionCommand;

        public McxConnectionProvider(IBaseTransactionTerminalSettings basicTerminalSettings)
        {
            _basicTerminalSettings = basicTerminalSettings;
            _statusCommand = new StatusCommand();
            _terminalInformationCommand = new TerminalInformationCommand();
            _endTransactionCommand = new EndTransactionCommand();
        }

        public TransactionStatus GetStatus()
        {
            // The connection exists only for this one status read; the using declaration disposes
            // it when the method returns.
            using var tcpConnector = ConnectToTerminal(_basicTerminalSettings.Address);
            return _statusCommand.GetTerminalStatus(tcpConnector.GetStream());
        }

        public TerminalInformation GetTerminalInformation()
        {
            using var tcpConnector = ConnectToTerminal(_basicTerminalSettings.Address);
            var response = _terminalInformationCommand.GetTerminalInformation(tcpConnector.GetStream());
            return response;
        }

        /// <summary>
        /// Blocks until the terminal reaches the end of the transaction or is found busy.
        /// statusCallback must not be null, since it is invoked without a null check whenever a
        /// status is reported.
        /// </summary>
        public TransactionResultDto MakeTransaction(decimal amount, Action<TerminalStatusEventArgs> statusCallback)
        {
            return MakeTransactionInternal(amount, statusCallback);
        }

        private TransactionResultDto MakeTransactionInternal(decimal amount, Action<TerminalStatusEventArgs> statusCallback)
        {
            TransactionResultDto result = null;

            // This connection serves only the first status read; the idle and busy handlers open
            // their own connections while this one stays open until the result is returned.
            using (var tcpConnector = ConnectToTerminal(_basicTerminalSettings.Address))
            {
                var tcpClientStream = tcpConnector.GetStream();

                // The status is read before any purchase request is sent, so a terminal in a
                // non-idle status is never asked to begin another transaction.
                var currentStatus = _statusCommand.GetTerminalStatus(tcpClientStream);

                Logger.Info("McxConnectionProvider.MakeTransactionInternal:: terminal's status => {0}", currentStatus);

                // Only Idle leads to a purchase; every other status goes to the busy handler,
                // which starts none.
                if (currentStatus == TransactionStatus.Idle)
                {
                    result = HandleTransactionRequestWhenIdle(amount, statusCallback);
                }
                else
                {
                    result = HandleTransactionRequestWhenNotIdle(statusCallback, currentStatus);
                }

                return result;
            }
        }

        /// <summary>
        /// Reports the current status through the callback. If the terminal still waits for the end
        /// of an earlier transaction, it closes that transaction and returns its result. For any
        /// other status it returns null, so callers of MakeTransaction must expect a null result.
        /// </summary>
        private TransactionResultDto HandleTransactionRequestWhenNotIdle(Action<TerminalStatusEventArgs> statusCallback, TransactionStatus currentStatus)
        {
            TransactionResultDto result = null;

            statusCallback.Invoke(
                new TerminalStatusEventArgs
                {
                    DiagRequestOut = (short)TransactionDiagRequest.None,
                    StateOut = (short)currentStatus.MapToOutputState()
                });

            if (currentStatus == TransactionStatus.WaitTrEnd)
            {
                Logger.Info("McxConnectionProvider.MakeTransactionInternal:: Terminal zajęty. Poprzednia transakcja nie została wykonana poprawnie. Spróbuj ponownie.");
                // The result returned here belongs to the unfinished previous transaction, not to
                // the amount just requested.
                result = EndTransaction();
            }
            else
            {
                Logger.Info("McxConnectionProvider.MakeTransactionInternal:: Terminal zajęty. Spróbuj ponownie.");
            }

            return result;
        }

        /// <summary>
        /// Begins the purchase, then polls the status until the terminal waits for TrEnd, and only
        /// then closes and reads the result. A purchase the terminal refuses to begin returns its
        /// response code, as the terminal would never reach TrEnd.
        /// </summary>
        private TransactionResultDto HandleTransactionRequestWhenIdle(decimal amount, Action<TerminalStatusEventArgs> statusCallback)
        {
            TransactionStatus currentStatus;

            var transactionBeginningCommand = new TransactionBeginningCommand();

            // A second connection, separate from the caller's, carries the begin request and every
            // status poll. The finally block disposes it even when the early return or an
            // exception leaves the method.
            var tcpConnector = ConnectToTerminal(_basicTerminalSettings.Address);
            try
            {
                var beginningStatus = transactionBeginningCommand.CreateTransaction(tcpConnector.GetStream(), amount);
                if (beginningStatus != ResponseCode.Success)
                {
                    // No status callback is made on this path, and McxFunctionStatus is the only
                    // field filled in.
                    return new TransactionResultDto { McxFunctionStatus = beginningStatus };
                }

                // Starting from Undefined makes the first poll count as a change unless the
                // terminal itself reports Undefined, so the caller hears the first status at once.
                var previousStatus = TransactionStatus.Undefined;

                // A changed status is reported and polled again at once, while an unchanged one
                // waits a second before the next poll. For example, polls returning A, A,
                // WaitTrEnd report A, sleep one second, then report WaitTrEnd and leave the loop.
                // The loop exits only once WaitTrEnd is read.
                do
                {
                    currentStatus = _statusCommand.GetTerminalStatus(tcpConnector.GetStream());

                    if (previousStatus != currentStatus)
                    {
                        Logger.Info("McxConnectionProvider.MakeTransactionInternal:: terminal's status => {0}", currentStatus);

                        statusCallback.Invoke(
                            new TerminalStatusEventArgs
                            {
                                DiagRequestOut = (short)TransactionDiagRequest.None,
                                StateOut = (short)currentStatus.MapToOutputState()
                            });

                        previousStatus = currentStatus;
                    }
                    else
                    {
                        // Skipping the sleep for WaitTrEnd lets the loop end without a one-second
                        // delay.
                        if (currentStatus != TransactionStatus.WaitTrEnd)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }
                while (currentStatus != TransactionStatus.WaitTrEnd);

                // EndTransaction opens yet another connection while this one is still open; the
                // finally block closes this one only after the end result has been read.
                return EndTransaction();
            }
            finally
            {
                tcpConnector?.Dispose();
            }
        }

        /// <summary>
        /// Sends the end-of-transaction command over its own connection and logs every field of the
        /// returned result as one multi-line entry. It then returns the result unchanged.
        /// </summary>
        private TransactionResultDto EndTransaction()
        {
            using var tcpConnector = ConnectToTerminal(_basicTerminalSettings.Address);
            var result = _endTransactionCommand.GetTerminalInformation(tcpConnector.GetStream());

            var logBuilder = new StringBuilder();

            logBuilder.AppendLine($"McxConnectionProvider.EndTransaction:: >> LOG START <<");
            logBuilder.AppendLine($"TransactionResultCode = {result.TransactionResultCode}");
            logBuilder.AppendLine($"TransactionNumber = {result.TransactionNumber}");
            logBuilder.AppendLine($"AuthorizationCode = {result.AuthorizationCode}");
            logBuilder.AppendLine($"Message = {result.Message}");
            logBuilder.AppendLine($"MerchantId = {result.MerchantId}");
            logBuilder.AppendLine($"CardNumber = {result.CardNumber}");
            logBuilder.AppendLine($"Date = {result.Date}");
            logBuilder.AppendLine($"Time = {result.Time}");
            logBuilder.AppendLine($"CardsetName = {result.CardsetName}");
            logBuilder.AppendLine($"TerminalId = {result.TerminalId}");
            logBuilder.AppendLine($"AuthorizationRequestMessageNumber = {result.AuthorizationRequestMessageNumber}");
            logBuilder.AppendLine($"AuthorizationCodeSource = {result.AuthorizationCodeSource}");
            logBuilder.AppendLine($"TransactionAmount = {result.TransactionAmount}");
            logBuilder.AppendLine($"TransactionAmountInTerminalCurrency = {result.TransactionAmountInTerminalCurrency}");
            logBuilder.AppendLine($"TransactionReferenceNumber = {result.TransactionReferenceNumber}");
            logBuilder.AppendLine($"TransactionCurrency = {result.TransactionCurrency}");
            logBuilder.AppendLine($"TerminalCurrency = {result.TerminalCurrency}");
            logBuilder.AppendLine($"CardToken = {result.CardToken}");
            logBuilder.AppendLine($"CardholderAuthorizationMethod = {result.CardholderAuthorizationMethod}");
            logBuilder.AppendLine($"McxConnectionProvider.EndTransaction:: >> LOG END <<");

            Logger.Info(logBuilder.ToString());

            return result;
        }

        /// <summary>
        /// Terminal information and the batch summary are read over one connection. Between those
        /// two reads, GetEndDayReportTransactions fetches the batch records over a separate
        /// connection it opens itself. All three parts are then raised together in
        /// EndDayReportPrepared.
        /// </summary>
        private void PrepareEndDayReport()
        {
            using var tcpConnector = ConnectToTerminal(_basicTerminalSettings.Address);
            var stream = tcpConnector.GetStream();

            var terminalInformation = _terminalInformationCommand.GetTerminalInformation(stream);

            var transactions = GetEndDayReportTransactions();

            var batchSummary = new BatchSummaryReadCommand().GetBatch(stream);

            EndDayReportPrepared?.Invoke(this, new EndDayReportPreparedEventArgs(terminalInformation, transactions, batchSummary));
        }

        /// <summary>
        /// Reads batch records one by one from index 1 until the terminal answers
        /// RequestedDataNotAvailable, keeping only records read with Success. Other failures are
        /// skipped without stopping the loop. Example: Success at indexes 1 and 2, then
        /// RequestedDataNotAvailable at 3, gives a two-item list after three requests.
        /// </summary>
        private List<TransactionResultDto> GetEndDayReportTransactions()
        {
            Logger.Info("McxConnectionProvider.GetEndDayReportTransactions:: Aquiring transactions from batch for the end day report.");

            var transactionIndex = 1;
            TransactionResultDto transactionRecord;
            var transactions = new List<TransactionResultDto>();

            using var tcpConnector = ConnectToTerminal(_basicTerminalSettings.Address);
            do
            {
                var readSingleTransactionCommand = new ReadSingleTransactionCommand();
                transactionRecord = readSingleTransactionCommand.ReadTransaction(tcpConnector.GetStream(), transactionIndex);
                Logger.Info($"{nameof(McxConnectionProvider)}.{nameof(GetEndDayReportTransactions)}:: Read transaction #{transactionIndex} status: {transactionRecord.McxFunctionStatus}.");

                if (transactionRecord.McxFunctionStatus == ResponseCode.Success)
                {
                    transactions.Add(transactionRecord);
                }

                ++transactionIndex;
                // A 200 ms pause follows every record read, including the last one, since it runs
                // before the loop condition is checked.
                Thread.Sleep(200);
            }
            while (transactionRecord.McxFunctionStatus != ResponseCode.RequestedDataNotAvailable);

            Logger.Info($"{nameof(McxConnectionProvider)}.{nameof(GetEndDayReportTransactions)}:: Number of transactions in batch: {transactions.Count}.");

            return transactions;
        }
    }
}
