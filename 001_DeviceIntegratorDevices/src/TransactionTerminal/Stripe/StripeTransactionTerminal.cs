using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

/// <summary>
/// A Stripe reader driven through the Stripe API: the payment is handed to the reader, and its
/// outcome arrives later through SetStatus.
/// </summary>
[Device(DeviceKind.TransactionTerminal, "StripeTransactionTerminal", "Stripe terminal",
    typeof(IBaseTerminalSettings), typeof(IStripeSettings))]
public sealed class StripeTransactionTerminal : TerminalWithTransactionStatus
{
    private readonly IStripeSettings _stripeSettings;
    private readonly IStripeTerminalStatusChecker _statusChecker;
    private readonly IStripeTransactionHandler _transactionHandler;
    private readonly IStripeTransactionStatusHandler _transactionStatusHandler;

    public StripeTransactionTerminal(IBaseTerminalSettings settings, IStripeSettings stripeSettings,
        IStripeTerminalStatusChecker statusChecker, IStripeTransactionHandler transactionHandler,
        IStripeTransactionStatusHandler transactionStatusHandler) : base(settings)
    {
        _stripeSettings = stripeSettings;
        _statusChecker = statusChecker;
        _transactionHandler = transactionHandler;
        _transactionStatusHandler = transactionStatusHandler;
    }

    public override bool IsConfigured => true;

    public override string Address => _stripeSettings.ReaderId;

    public override bool CanCancelTransaction => true;

    public override bool CheckTerminalStatus() => _statusChecker.IsTerminalConnected();

    /// <summary>
    /// Nothing is opened here: each call reaches the Stripe API on its own.
    /// </summary>
    public override bool Initialize()
    {
        TransactionStatusChanged += OnTransactionStatusChanged;
        return true;
    }

    public override void Dispose()
    {
        TransactionStatusChanged -= OnTransactionStatusChanged;
    }

    /// <summary>
    /// A payment the API refused comes back failed at once; one the reader took waits for its
    /// status.
    /// </summary>
    public override ITransactionResult ExecuteTransaction(TransactionDto dto)
    {
        var result = _transactionHandler.ExecuteTransaction(dto);
        if (result.TransactionCancelled)
        {
            return result;
        }

        // The payment key and payment id go to the client before the wait for the status.
        InvokeEvent(this, new StripeTerminalStatusEventArgs(result.PaymentKey, result.GetPaymentNumber()));
        result.SetTransactionStatus(_transactionStatusHandler.IsValid(result.GetPaymentNumber()));
        return result;
    }

    public override void CancelTransaction()
    {
        _transactionHandler.CancelPendingTransaction();
        _transactionStatusHandler.CancelStatusChecker();
    }

    public override void SetStatus(string transactionId, bool isValid)
    {
        InvokeEvent(this, new TerminalStatusEventArgs("Processing transaction status...", null));
        _transactionStatusHandler.SetStatus(transactionId, isValid);
    }
}
