/*
 * Async facade for the transaction terminal hub: pay, confirm and cancel, refund, settlement and
 * pre-settlement, terminal checks, and continuation after customer confirmation or signature
 * verification. It exposes TerminalStatusChanged with TerminalStatusEventArgs. The pay, multi-pay,
 * refund, pre-settlement and transaction status handler interfaces declare this same event.
 */
using SignalRHost.Dto;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace SignalRHost.TransactionTerminal.Facade;

public interface ITransactionTerminalHubFacade : IDisposable
{
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

    Task ContinueWithCustomerConfirmation(ContinueWithCustomerConfirmationDto dto);
    Task CancelTransaction();
    Task ContinueTransactionAfterSignatureVerification(ContinueTransactionAfterSignatureVerificationDto dto);
    Task<TransactionTerminalSupportedRefundResponse> GetSupportedRefundType();
    Task<RefundResponse> Refund(RefundRequest param);
    Task<TerminalState> CheckTerminal(string transactionId);
    Task<bool> ConfirmPayment(ConfirmPaymentDto confirmPaymentDto);
    Task<CardPaymentResponse> Pay(CardPaymentDtoEx cardPaymentDto);
    Task<bool> MakeTerminalDailySettlement();
    Task<bool> DoPreSettlement();
    Task DoNotifyTxStatus(TransactionTerminalTxStatusDto dto);
}
