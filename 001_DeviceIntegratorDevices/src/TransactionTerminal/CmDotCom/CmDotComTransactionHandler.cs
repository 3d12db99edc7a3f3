/*
 * Runs a purchase or refund on the terminal by posting a new transaction, then polling its status
 * until it finishes, is cancelled at application exit, or times out. Both public methods build the
 * same initiate request, differing only in type, and share one internal routine. Status changes
 * are pushed to listeners through TransactionStatusChanged. The final response, or null on any API
 * failure, is wrapped in a CmDotComTransactionResult. The calling thread blocks for the whole
 * transaction.
 */
using Quaratro.Common;
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api;
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using System.Threading;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom
{
    [Dependency]
    public class CmDotComTransactionHandler : ICmDotComTransactionHandler
    {
        /// <summary>
        /// With 2000 ms between polls and a limit of 60 intervals, the loop makes at most 61 status
        /// GETs, which is roughly two minutes of waiting plus request time.
        /// </summary>
        private const int MonitorIntervalInMs = 2000;
        private const int TimeoutAfterIntervals = 60;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ICmDotComApiClient _apiClient;
        private readonly ICmDotComSettings _settings;
        private readonly IApplicationExitCancellationTokenManager _cancellationTokenManager;

        public event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        public CmDotComTransactionHandler(
            ICmDotComApiClient apiClient,
            ICmDotComSettings settings,
            IApplicationExitCancellationTokenManager cancellationTokenManager)
        {
            _apiClient = apiClient;
            _settings = settings;
            _cancellationTokenManager = cancellationTokenManager;
        }

        public ITransactionResult ExecuteTransaction(TransactionDto dto)
        {
            // Constructing the amount throws ArgumentException for an unknown currency setting,
            // before any status event is raised.
            var request = new CmDotComInitiateTransactionRequest(_settings)
            {
                TransactionType = CmDotComTransactionTypeEnum.Purchase,
                MerchantOrderReference = GetMerchantOrderReference(),
                Amount = new CmDotComTransactionAmount(dto.Amount, _settings.Currency)
            };

            return ExecuteTransactionInternal(request, false);
        }

        public ITransactionResult ExecuteRefund(Refunds.RefundRequest dto)
        {
            var request = new CmDotComInitiateTransactionRequest(_settings)
            {
                TransactionType = CmDotComTransactionTypeEnum.Refund,
                MerchantOrderReference = GetMerchantOrderReference(),
                Amount = new CmDotComTransactionAmount(dto.Amount, _settings.Currency)
            };

            // The request carries no reference to the original payment, only the amount; isRefund
            // only changes the log wording.
            return ExecuteTransactionInternal(request, true);
        }

        private ITransactionResult ExecuteTransactionInternal(CmDotComInitiateTransactionRequest initRequest, bool isRefund)
        {
            // Listeners see Processing before the network call, so the UI updates even if the POST
            // is slow.
            TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs((short)PedState.Processing, 0));

            var initResult = _apiClient.CallPost<CmDotComInitiateTransactionRequest, CmDotComTransactionResponse>(initRequest);

            if (!initResult.IsSuccessful || initResult.Data == null)
            {
                Logger.Error("CmDotCom init {TransactionType} transaction ended in error: {Error}", isRefund ? "refund" : "purchase", initResult.Data?.ErrorMessage ?? initResult.ErrorException?.Message ?? "unknown error");
                // A null response makes the result report not authorised with zero collected, so
                // callers see a declined transaction rather than an exception.
                return new CmDotComTransactionResult(null);
            }

            // StateWaitingCard is raised only after the terminal accepted the transaction.
            TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs((short)PedState.StateWaitingCard, 0));

            var txnData = initResult.Data;
            var transactionId = txnData.TransactionId;
            var status = txnData.Status;

            // Cancellation is only checked between polls, so an exit request is noticed within one
            // sleep plus one GET.
            var cancellationToken = _cancellationTokenManager.GetCancellationToken();

            var counter = 0;

            // The first check uses the status from the POST, so a transaction that is already
            // Cleared or Cancelled skips polling entirely. Trace of the limit: counter 60 still
            // passes, since only values above 60 stop the loop. It is then incremented to 61 and
            // polled, and the next check stops.
            while (CheckTransactionStatus(status, cancellationToken, counter))
            {
                counter++;
                Thread.Sleep(MonitorIntervalInMs);

                // A new request object is built for each poll; it carries only the id and the
                // terminal path.
                var monitorRequest = new CmDotComGetTransactionRequest(_settings, transactionId);
                var monitorResult = _apiClient.CallGet<CmDotComGetTransactionRequest, CmDotComTransactionResponse>(monitorRequest);

                if (!monitorResult.IsSuccessful || monitorResult.Data == null)
                {
                    Logger.Error("CmDotCom get {TransactionType} transaction result ended in error: {Error}", isRefund ? "refund" : "purchase", monitorResult.Data?.ErrorMessage ?? monitorResult.ErrorException?.Message ?? "unknown error");
                    return new CmDotComTransactionResult(null);
                }

                var transactionStatus = monitorResult.Data.Status;

                // Events fire only on change, mapped through GetPedStateFromStatus; a status that
                // stays the same across polls raises nothing.
                if (status != transactionStatus)
                {
                    TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs((short)GetPedStateFromStatus(transactionStatus), 0));
                    status = transactionStatus;
                }

                // Kept even when the status is unchanged, so the returned data is always that of
                // the latest poll.
                txnData = monitorResult.Data;
            }

            // On timeout or cancellation this is the last response seen, which may still be
            // Created or Authorized; authorisation then depends on whatever its result field
            // holds.
            return new CmDotComTransactionResult(txnData);
        }

        private static bool CheckTransactionStatus(CmDotComTransactionStatusEnum transactionStatus, CancellationToken cancellationToken, int loopCount)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                Logger.Info("Cancellation has been requested");
                return false;
            }

            if (loopCount > TimeoutAfterIntervals)
            {
                Logger.Info("Ending processing due to timeout");
                return false;
            }

            return !TransactionIsFinished(transactionStatus);
        }

        private static string GetMerchantOrderReference()
        {
            // A GUID without dashes is 32 hex digits; the first 14 are kept, giving a fresh random
            // reference for each request.
            return Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 14);
        }

        private static PedState GetPedStateFromStatus(CmDotComTransactionStatusEnum transactionStatus)
        {
            // Any status outside these four throws, and that exception escapes
            // ExecuteTransactionInternal instead of becoming a result.
            switch (transactionStatus)
            {
                case CmDotComTransactionStatusEnum.Created:
                    return PedState.Authorizing;
                case CmDotComTransactionStatusEnum.Authorized:
                    return PedState.Sending;
                case CmDotComTransactionStatusEnum.Cleared:
                    return PedState.Completion;
                case CmDotComTransactionStatusEnum.Cancelled:
                    return PedState.Cancelled;
                default:
                    throw new ArgumentOutOfRangeException(nameof(transactionStatus), transactionStatus, null);
            }
        }

        private static bool TransactionIsFinished(CmDotComTransactionStatusEnum transactionStatus)
        {
            // Cleared and Cancelled end the polling; Created and Authorized keep it going.
            switch (transactionStatus)
            {
                case CmDotComTransactionStatusEnum.Created:
                    return false;
                case CmDotComTransactionStatusEnum.Authorized:
                    return false;
                case CmDotComTransactionStatusEnum.Cleared:
                    return true;
                case CmDotComTransactionStatusEnum.Cancelled:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException(nameof(transactionStatus), transactionStatus, null);
            }
        }
    }
}
