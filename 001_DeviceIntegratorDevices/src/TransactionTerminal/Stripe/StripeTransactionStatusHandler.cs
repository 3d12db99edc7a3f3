using Quaratro.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.Collections.Generic;
using System.Threading;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe
{
    [Dependency]
    public class StripeTransactionStatusHandler : IStripeTransactionStatusHandler
    {
        private readonly ITransactionStatusHandler _transactionStatusHandler;

        /// <summary>
        /// Static, so it is shared by every instance. The first status recorded for an id wins, and
        /// later ones are ignored.
        /// </summary>
        private static readonly Dictionary<string, bool> TransactionStatusesDictionary = new();
        private CancellationTokenSource _cancellationTokenSource;
        
        public StripeTransactionStatusHandler(ITransactionStatusHandler transactionStatusHandler)
        {
            _transactionStatusHandler = transactionStatusHandler;
        }

        public void SetStatus(string transactionId, bool isValid)
        {
            if (!TransactionStatusesDictionary.ContainsKey(transactionId))
            {
                TransactionStatusesDictionary.Add(transactionId, isValid);
            }
        }

        /// <summary>
        /// Each call replaces the token source, so CancelStatusChecker stops only the most recent
        /// check. This call blocks until the check finishes.
        /// </summary>
        public bool IsValid(string transactionId)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            
            return AsyncHelper.RunSync(() => _transactionStatusHandler.IsTransactionValid(transactionId, TransactionStatusesDictionary, _cancellationTokenSource.Token)); 
        }
        
        public void CancelStatusChecker()
        {
            _cancellationTokenSource?.Cancel();
        }
    }
}
