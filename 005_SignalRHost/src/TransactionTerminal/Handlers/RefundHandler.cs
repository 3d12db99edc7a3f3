using System;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using SignalRHost.Base;
using SignalRHost.ReceiptPrinter.Handlers;
using SignalRHost.TransactionTerminal.Factories;

namespace SignalRHost.TransactionTerminal.Handlers;

/// <summary>
/// Handler for processing card refund operations and notifying transaction status
/// </summary>
[Dependency]
public sealed class RefundHandler : IRefundHandler
{
  private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

  private readonly ITransactionTerminalFactory _transactionTerminalFactory;

  private readonly ITerminalPaymentService _paymentService;

  private readonly ITransactionLocalDbService _transactionLocalDbService;

  private readonly IFiscalizationControlCheckStatusHandler _fiscalizationControlCheckStatusHandler;

  /// <summary>
  /// Occurs when the terminal status changes
  /// </summary>
  public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
  
  /// <summary>
  /// Initializes a new instance of the <see cref="RefundHandler"/> class
  /// </summary>
  /// <param name="transactionTerminalFactory">Factory for creating transaction terminal instances</param>
  /// <param name="paymentService">Service for handling terminal payment operations</param>
  /// <param name="transactionLocalDbService">Service for managing local database transactions</param>
  /// <param name="fiscalizationControlCheckStatusHandler">Handler for fiscalization control checks</param>
  public RefundHandler(
    ITransactionTerminalFactory transactionTerminalFactory,
    ITerminalPaymentService paymentService,
    ITransactionLocalDbService transactionLocalDbService,
    IFiscalizationControlCheckStatusHandler fiscalizationControlCheckStatusHandler)
  {
    _transactionTerminalFactory = transactionTerminalFactory;
    _paymentService = paymentService;
    _transactionLocalDbService = transactionLocalDbService;
    _fiscalizationControlCheckStatusHandler = fiscalizationControlCheckStatusHandler;
  }

  /// <summary>
  /// Handles a refund request by processing the card refund operation and managing the transaction status
  /// </summary>
  /// <param name="input">The refund request containing transaction details</param>
  /// <returns>A response containing the result of the refund operation</returns>
  /// <exception cref="DeviceException">
  /// Thrown when transaction terminal is not connected (BankTerinalNotConnected)
  /// Thrown when transaction terminal device is not available (BankTerinalNotEnable)
  /// </exception>
  public RefundResponse Handle(RefundRequest input)
  {
    // The fiscalization check runs before any terminal is created, so anything it throws stops the
    // refund before the terminal is touched.
    _fiscalizationControlCheckStatusHandler.Handle();
    
    var terminal = _transactionTerminalFactory.CreateTerminal();

    // A null terminal is reported as not connected, and a terminal that cannot refund is reported
    // as not enabled, so callers can tell the two cases apart.
    if (terminal is null)
    {
      Logger.Error("Transaction terminal is not connected.");
      throw new DeviceException(
        ErrorCodes.CreateErrorCode<ErrorCodeEnum>(default(ErrorPrefixEnum), ErrorCodeEnum.DeviceNotConnected));
    }

    if (terminal is not IRefundable refundable)
    {
      Logger.Error("Transaction terminal device is not available.");
      throw new DeviceException(
        ErrorCodes.CreateErrorCode<ErrorCodeEnum>(default(ErrorPrefixEnum), ErrorCodeEnum.DeviceNotAvailable));
    }
    
    return ProcessCardRefund(refundable, input);
  }

  private RefundResponse ProcessCardRefund(IRefundable refundable, RefundRequest input)
  {
    // The subscription forwards terminal status events to this handler's subscribers only while
    // this refund runs.
    refundable.TerminalStatusChanged += TransactionTerminalStatusChanged;

    try
    {
      // The amount in the request is always replaced by the amount the payment service returns for
      // the transaction ID, so any amount the caller sent is ignored.
      input.Amount = _paymentService.GetRefundAmount(input.TransactionId);
      var refundResult = refundable.Refund(input);
      var output = new RefundResponse(refundResult);
    
      if (refundResult.VerifyIsSuccess())
      {
        NotifyTransactionSuccess(input, output);
      }
      else
      {
        NotifyTransactionFailed(input, output);
      }
      
      return output;
    }
    finally
    {
      // Unsubscribing in finally means an exception from the payment service or the terminal
      // cannot leave this handler attached to the terminal's event.
      refundable.TerminalStatusChanged -= TransactionTerminalStatusChanged;
    }
  }
  
  private void NotifyTransactionSuccess(
    RefundRequest input,
    RefundResponse output)
  {
    var success = false;
    try
    {
      success = _paymentService.CreditCardPaymentSucceed(
        new NotifyCreditCardPaymentRequestSuccess(
          output.CollectedAmount,
          input.TransactionId,
          output.PaymentNumber,
          output.CreditCardName,
          output.CreditCardNumber,
          true,
          null));
    }
    catch (Exception ex)
    {
      Logger.Error(ex, "Failed to notify the processed refund.");
    }
    
    // If the success report is not accepted (a refused call throws), the operation is saved to the
    // local database so the completed refund is kept.
    if (!success)
    {
      var operation = new CardPaymentDtoEx().For(input.TransactionId);
      _transactionLocalDbService.SaveNewOperationIntoLocalDb(output, operation);
    }
    
    Logger.Info("The refund transaction was successful.");
  }

  private void NotifyTransactionFailed(
    RefundRequest input,
    RefundResponse output)
  {
    _paymentService.CreditCardPaymentFailed(new NotifyCreditCardPaymentRequestFailed(
      input.TransactionId,
      output.PaymentNumber,
      output.CreditCardName,
      output.CreditCardNumber,
      true,
      null));
    
    // The null check means a missing status is logged as Unknown.
    var failedStatus = output?.TransactionStatus ?? TransactionStatusOut.Unknown;
    
    Logger.Error($"The refund transaction has failed: {failedStatus}");
  }
  
  private void TransactionTerminalStatusChanged(object sender, TerminalStatusEventArgs e)
  {
    // The sender stays the terminal, not this handler, so subscribers see which device raised the
    // event.
    TerminalStatusChanged?.Invoke(sender, e);
  }
}
