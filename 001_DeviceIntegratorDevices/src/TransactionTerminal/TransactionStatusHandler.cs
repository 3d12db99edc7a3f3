/*
 * Waits for another component to record a transaction's outcome in a shared dictionary. It polls
 * once per second for up to 600 checks, which is about ten minutes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    [Dependency]
    public class TransactionStatusHandler : ITransactionStatusHandler
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;

        public TransactionStatusHandler(IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
        {
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
        }

        public async Task<bool> IsTransactionValid(string transactionId, IReadOnlyDictionary<string, bool> transactionStatusesDictionary, CancellationToken cancellationToken)
        {
            int maxNumberOfIterations = 600;
            int currentNumberOfIterations = 0;

            var applicationExitedCancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();

            try
            {
                // The loop also ends when the caller's token is cancelled, but only at the next
                // check, because the delay waits on the application-exit token alone.
                while (!transactionStatusesDictionary.ContainsKey(transactionId) &&
                       currentNumberOfIterations < maxNumberOfIterations &&
                       !applicationExitedCancellationToken.IsCancellationRequested &&
                       !cancellationToken.IsCancellationRequested)
                {
                    await Task.Delay(1000, applicationExitedCancellationToken);
                    currentNumberOfIterations++;
                }

                // Reaching 600 iterations returns false without a final lookup.
                if (currentNumberOfIterations >= maxNumberOfIterations)
                {
                    Logger.Error("Timeout reached. No transaction status found for specified id: " + transactionId);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exit cancellation and other errors are only logged, and execution then falls
                // through to the lookup below.
                if (TaskHelpers.IsTaskCancelledException(e))
                {
                    Logger.Debug("Transaction status checker cancelled.");
                }
                else
                {
                    Logger.Error(e, "Unhandled error occurred when running the internet connection monitor task");
                }
            }

            // For example, if the id appears after three seconds with true, the loop runs three
            // times and the result is true. An id still missing after cancellation gives false.
            return transactionStatusesDictionary.TryGetValue(transactionId, out var isValid) && isValid;
        }
    }
}
