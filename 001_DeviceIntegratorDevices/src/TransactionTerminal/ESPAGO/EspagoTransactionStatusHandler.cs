using System.Collections.Concurrent;
using System.Threading;
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
  [Dependency]
  public class EspagoTransactionStatusHandler : IEspagoTransactionStatusHandler
  {
    /// <summary>
    /// The dictionary is static, so statuses are shared by every handler instance; IsValid removes
    /// a status once its wait for it is over. It is concurrent, because SetStatus and IsValid's
    /// wait use it from different threads.
    /// </summary>
    private static readonly ConcurrentDictionary<string, bool> TransactionStatusesDictionary = new ConcurrentDictionary<string, bool>();
    private readonly ITransactionStatusHandler _transactionStatusHandler;
    private CancellationTokenSource _cancellationTokenSource;

    /// <summary>
    ///   The constructor for the <see cref="EspagoTransactionStatusHandler" />.
    /// </summary>
    /// <param name="transactionStatusHandler">The <see cref="ITransactionStatusHandler" /> object.</param>
    public EspagoTransactionStatusHandler(ITransactionStatusHandler transactionStatusHandler)
    {
      _transactionStatusHandler = transactionStatusHandler;
    }

    /// <summary>
    ///   Sets the transaction state in a dictionary. The dictionary key is an eSpago transaction ID, while the value is the
    ///   transaction status.
    ///   Note that this setter allows setting only once per a given transaction ID, until IsValid has taken it.
    /// </summary>
    /// <param name="transactionId">The eSpago transaction ID.</param>
    /// <param name="isValid">
    ///   A transaction status: <c>true</c> means the transaction is valid, otherwise <c>false</c> means it
    ///   was rejected.
    /// </param>
    public void SetStatus( string transactionId, bool isValid )
    {
      // Only the first status for a transaction ID is kept; later calls for the same ID are
      // ignored until IsValid's wait takes it. A null ID makes ContainsKey throw.
      if ( !TransactionStatusesDictionary.ContainsKey( transactionId ) )
      {
        TransactionStatusesDictionary.TryAdd( transactionId, isValid );
      }
    }

    /// <summary>
    ///   Indicates whether a transaction is valid based on the access to a current transaction status defined in the
    ///   dictionary based on a transaction ID as a key.
    /// </summary>
    /// <param name="transactionId">An eSpago transaction ID.</param>
    /// <returns><c>true</c> means a transaction is valid, otherwise <c>false</c> means the transaction was not accepted.</returns>
    public bool IsValid( string transactionId )
    {
      // A new token source is created on each call and the previous one is replaced without being
      // cancelled or disposed.
      _cancellationTokenSource = new CancellationTokenSource();

      // This call blocks the calling thread until the status handler completes. The shared
      // dictionary is passed so the wait can observe statuses added by SetStatus.
      bool isValid = AsyncHelper.RunSync( () => _transactionStatusHandler.IsTransactionValid(transactionId, TransactionStatusesDictionary, _cancellationTokenSource.Token) );

      // The wait is over, so the status of this transaction is needed no more.
      TransactionStatusesDictionary.TryRemove( transactionId, out _ );
      return isValid;
    }
  }
}
