using Quaratro.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.Collections.Concurrent;
using System.Threading;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe
{
    [Dependency]
    public class StripeTransactionStatusHandler : IStripeTransactionStatusHandler
    {
        private readonly ITransactionStatusHandler _transactionStatusHandler;

        /// <summary>
        /// Static, so it is shared by every instance, and concurrent, because SetStatus and IsValid's
        /// wait use it from different threads. The first status recorded for an id wins, and later
        /// ones are ignored until IsValid's wait for it is over and removes it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> TransactionStatusesDictionary = new();
        private CancellationTokenSource _cancellationTokenSource;
        
        public StripeTransactionStatusHandler(ITransactionStatusHandler transactionStatusHandler)
        {
            _transactionStatusHandler = transactionStatusHandler;
        }

        public void SetStatus(string transactionId, bool isValid)
        {
            if (!TransactionStatusesDictionary.ContainsKey(transactionId))
            {
                TransactionStatusesDictionary.TryAdd(transactionId, isValid);
            }
        }

        /// <summary>
        /// Each call replaces the token source, so CancelStatusChecker stops only the most recent
        /// check. This call blocks until the check finishes.
        /// </summary>
        public bool IsValid(string transactionId)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            
            var isValid = AsyncHelper.RunSync(() => _transactionStatusHandler.IsTransactionValid(transactionId, TransactionStatusesDictionary, _cancellationTokenSource.Token)); 

            // The wait is over, so the status of this transaction is needed no more.
            TransactionStatusesDictionary.TryRemove(transactionId, out _);
            return isValid;
        }
        
        public void CancelStatusChecker()
        {
            _cancellationTokenSource?.Cancel();
        }
    }
}
