/*
 * Exposes payment-terminal operations as SignalR hub methods, each handed to one injected handler.
 * After any null check, every method yields so the caller holds a pending task before the
 * handler's synchronous work runs, then calls the handler and logs any failure. Most methods
 * rethrow failures as DeviceException with the TransactionTerminal prefix, keeping an existing
 * DeviceException's code; the two settlement methods return false instead and DoNotifyTxStatus
 * swallows errors. Methods that drive a transaction subscribe to their handler's
 * TerminalStatusChanged only for the call, so progress reaches this hub's TerminalStatusChanged
 * subscribers or, lacking any, the calling client.
 */
using System;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Microsoft.AspNetCore.SignalR;
using NLog;
using SignalRHost.Dto;
using SignalRHost.TransactionTerminal.Facade;
using SignalRHost.TransactionTerminal.Handlers;

namespace SignalRHost.TransactionTerminal
{
    /// <summary>
    /// Obsługuje cały cykl transakcji terminala płatniczego na końcu którego zazwyczaj, jest wykonywany przelew pieniędzy.
    /// </summary>
    [Dependency]
    public class TransactionTerminalHub : Hub<ITransactionTerminalClient>, ITransactionTerminalHubFacade
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// One handler per operation, all supplied through the constructor; the hub itself only
        /// routes calls to them and translates their errors.
        /// </summary>
        private readonly IContinueWithCustomerConfirmationHandler _continueWithCustomerConfirmationHandler;
        private readonly IContinueTransactionAfterSignatureVerificationHandler _continueTransactionAfterSignatureVerificationHandler;

        private readonly IGetSupportedRefundTypeHandler _getSupportedRefundTypeHandler;

        private readonly ICancelTransactionHandler _cancelTransactionHandler;

        private readonly IRefundHandler _refundHandler;
        private readonly ICheckTerminalHandler _checkTerminalHandler;
        private readonly IContfirmPaymentHandler _confirmPaymentHandler;
        private readonly IMakeTerminalDailySettlementHandler _makeTerminalDailySettlementHandler;
        private readonly IMakeTerminalPreSettlementHandler _makeTerminalPreSettlementHandler;
        private readonly IPayHandler _payHandler;
        private readonly IMultiPayHandler _multiPayHandler;
        private readonly INotifyTransactionTerminalTxStatusHandler _notifyTransactionTerminalTxStatusHandler;

        /// <summary>
        /// Handlers are stored as given without null checks; a null one surfaces only when its
        /// method runs, as a NullReferenceException that CreateDeviceException turns into the
        /// Unknown code.
        /// </summary>
        public TransactionTerminalHub(IContinueWithCustomerConfirmationHandler continueWithCustomerConfirmationHandler,
            ICancelTransactionHandler cancelTransactionHandler,
            IContinueTransactionAfterSignatureVerificationHandler
                continueTransactionAfterSignatureVerificationHandler,
            IGetSupportedRefundTypeHandler getSupportedRefundTypeHandler,
            IRefundHandler refundHandler,
            ICheckTerminalHandler checkTerminalHandler,
            IContfirmPaymentHandler confirmPaymentHandler,
            IMakeTerminalDailySettlementHandler makeTerminalDailySettlementHandler,
            IMakeTerminalPreSettlementHandler makeTerminalPreSettlementHandler,
            IPayHandler payHandler,
            IMultiPayHandler multiPayHandler,
            INotifyTransactionTerminalTxStatusHandler notifyTransactionTerminalTxStatusHandler)
        {
            _continueWithCustomerConfirmationHandler = continueWithCustomerConfirmationHandler;
            _cancelTransactionHandler = cancelTransactionHandler;
            _continueTransactionAfterSignatureVerificationHandler = continueTransactionAfterSignatureVerificationHandler;
            _getSupportedRefundTypeHandler = getSupportedRefundTypeHandler;
            _refundHandler = refundHandler;
            _checkTerminalHandler = checkTerminalHandler;
            _confirmPaymentHandler = confirmPaymentHandler;
            _makeTerminalDailySettlementHandler = makeTerminalDailySettlementHandler;
            _makeTerminalPreSettlementHandler = makeTerminalPreSettlementHandler;
            _payHandler = payHandler;
            _multiPayHandler = multiPayHandler;
            _notifyTransactionTerminalTxStatusHandler = notifyTransactionTerminalTxStatusHandler;
        }

        /// <summary>
        /// When anything subscribes here, status updates from running handlers go to it instead of
        /// to the calling client.
        /// </summary>
        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        public async Task ContinueWithCustomerConfirmation(ContinueWithCustomerConfirmationDto dto)
        {
            try
            {
                // Yields so the rest runs as a continuation and the caller gets an incomplete task
                // before the blocking handler call.
                await Task.Yield();
                // dto goes to the handler as received, null included.
                _continueWithCustomerConfirmationHandler.Handle(dto);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(TransactionTerminalHub)}.{nameof(ContinueWithCustomerConfirmation)}.");
                // CreateDeviceException returns an existing DeviceException unchanged and
                // otherwise matches the exact exception type: e.g. a SocketException becomes
                // DeviceNotConnected, while a FileNotFoundException, being only a subclass of
                // IOException, becomes Unknown.
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
        }

        public async Task<bool> IsCancellationSupported()
        {
            try
            {
                await Task.Yield();
                // With CancelTransactionHandler this is the terminal's CanCancelTransaction flag;
                // a missing terminal throws DeviceException with DeviceNotConnected, which passes
                // through the catch with that code kept.
                return _cancelTransactionHandler.IsCancellationSupported();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
        }

        public async Task CancelTransaction()
        {
            try
            {
                await Task.Yield();
                // Completes normally even when the terminal cannot cancel, if the handler skips
                // unsupported cancels as CancelTransactionHandler does.
                _cancelTransactionHandler.Handle();
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(TransactionTerminalHub)}.{nameof(CancelTransaction)}.");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
        }

        public async Task ContinueTransactionAfterSignatureVerification(ContinueTransactionAfterSignatureVerificationDto dto)
        {
            // Checked before the try so the InvalidArgument exception reaches the client directly
            // instead of also being logged by the generic catch.
            if (dto == null)
            {
                Logger.Error($"{nameof(TransactionTerminalHub)}.{nameof(ContinueTransactionAfterSignatureVerification)}:: Argument {nameof(dto)} is null.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.InvalidArgument));
            }
            try
            {
                await Task.Yield();
                _continueTransactionAfterSignatureVerificationHandler.Handle(dto);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(TransactionTerminalHub)}.{nameof(ContinueTransactionAfterSignatureVerification)}.");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
        }

        public async Task<TransactionTerminalSupportedRefundResponse> GetSupportedRefundType()
        {
            try
            {
                await Task.Yield();
                return _getSupportedRefundTypeHandler.Handle();
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(TransactionTerminalHub)}.{nameof(GetSupportedRefundType)}.");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
        }

        public async Task<RefundResponse> Refund(RefundRequest param)
        {
            if (param == null)
            {
                Logger.Error($"{nameof(TransactionTerminalHub)}.{nameof(Refund)}:: Argument {nameof(param)} is null.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.InvalidArgument));
            }
            try
            {
                await Task.Yield();
                // Subscribed per call and removed in finally, so the hub stops receiving this
                // handler's status events once Refund returns or fails; removing a delegate that
                // was never added does nothing.
                _refundHandler.TerminalStatusChanged += TransactionTerminal_StatusChanged;
                // Clients.Caller on this hub instance is the connection that invoked Refund, so
                // status events forwarded during the call go back to it.
                return _refundHandler.Handle(param);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(TransactionTerminalHub)}.{nameof(Refund)}.");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
            finally
            {
                _refundHandler.TerminalStatusChanged -= TransactionTerminal_StatusChanged;
            }
        }

        public async Task<TerminalState> CheckTerminal(string transactionId)
        {
            try
            {
                await Task.Yield();
                // transactionId is passed on as received, with no null check.
                return _checkTerminalHandler.Handle(transactionId);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Failed to check terminal");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
        }

        /// <summary>
        /// Confirm payment by external system.
        /// </summary>
        /// <remarks>
        /// Transaction will be confirmed.
        /// </remarks>
        /// <param name="confirmPaymentDto">Request</param>
        /// <returns>true if success.</returns>
        /// <exception cref="DeviceException"></exception>
        public async Task<bool> ConfirmPayment(ConfirmPaymentDto confirmPaymentDto)
        {
            if (confirmPaymentDto == null)
            {
                Logger.Error($"{nameof(TransactionTerminalHub)}.{nameof(ConfirmPayment)}:: Argument {nameof(confirmPaymentDto)} is null.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.InvalidArgument));
            }
            try
            {
                await Task.Yield();
                // The handler's boolean is the result; an exception becomes a DeviceException
                // rather than false, unlike the settlement methods.
                return _confirmPaymentHandler.Handle(confirmPaymentDto);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(TransactionTerminalHub)}.{nameof(ConfirmPayment)}.");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
        }

        public async Task<CardPaymentResponse> Pay(CardPaymentDtoEx cardPaymentDto)
        {
            if (cardPaymentDto == null)
            {
                Logger.Error($"{nameof(TransactionTerminalHub)}.{nameof(Pay)}:: Argument {nameof(cardPaymentDto)} is null.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.InvalidArgument));
            }
            try
            {
                await Task.Yield();
                // Same per-call subscription as Refund; status updates during payment go to
                // TerminalStatusChanged subscribers or to the caller.
                _payHandler.TerminalStatusChanged += TransactionTerminal_StatusChanged;
                return _payHandler.Handle(cardPaymentDto);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Failed to pay");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
            finally
            {
                _payHandler.TerminalStatusChanged -= TransactionTerminal_StatusChanged;
            }
        }

        public async Task<CardPaymentResponse> MultiPay(MultiCardPaymentDto cardPaymentDto)
        {
            if (cardPaymentDto == null)
            {
                Logger.Error($"Argument {nameof(cardPaymentDto)} is null.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.InvalidArgument));
            }
            try
            {
                await Task.Yield();
                // Same per-call subscription as Pay.
                _multiPayHandler.TerminalStatusChanged += TransactionTerminal_StatusChanged;
                return _multiPayHandler.Handle(cardPaymentDto);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Failed to multi pay");
                throw HubExtensions.CreateDeviceException(e, ErrorPrefixEnum.TransactionTerminal);
            }
            finally
            {
                _multiPayHandler.TerminalStatusChanged -= TransactionTerminal_StatusChanged;
            }
        }

        public async Task<bool> MakeTerminalDailySettlement()
        {
            try
            {
                await Task.Yield();
                return _makeTerminalDailySettlementHandler.Handle();
            }
            catch (Exception e)
            {
                // Errors are logged with their message and turned into false, so the client cannot
                // tell a failure from a handler result of false, and no DeviceException code
                // reaches it.
                Logger.Error(e, e.Message);
                return false;
            }
        }

        public async Task<bool> DoPreSettlement()
        {
            try
            {
                await Task.Yield();
                _makeTerminalPreSettlementHandler.TerminalStatusChanged += TransactionTerminal_StatusChanged;
                return _makeTerminalPreSettlementHandler.Handle();
            }
            catch (Exception e)
            {
                // Subscribed like Pay, but a failure still yields false rather than an exception.
                Logger.Error(e, e.Message);
                return false;
            }
            finally
            {
                _makeTerminalPreSettlementHandler.TerminalStatusChanged -= TransactionTerminal_StatusChanged;
            }
        }

        public async Task DoNotifyTxStatus(TransactionTerminalTxStatusDto dto)
        {
            try
            {
                await Task.Yield();
                _notifyTransactionTerminalTxStatusHandler.TerminalStatusChanged += TransactionTerminal_StatusChanged;
                // dto goes to the handler as received, with no null check.
                _notifyTransactionTerminalTxStatusHandler.Handle(dto);
                return;
            }
            catch (Exception e)
            {
                // Errors are logged and dropped, so the client's call completes normally even when
                // the handler throws.
                Logger.Error(e, e.Message);
                return;
            }
            finally
            {
                _notifyTransactionTerminalTxStatusHandler.TerminalStatusChanged -= TransactionTerminal_StatusChanged;
            }
        }

        /// <summary>
        /// Forwards each status event to hub subscribers with the original sender, or, when there
        /// are none, pushes the event arguments to the caller's TransactionStatusChanged client
        /// method.
        /// </summary>
        private void TransactionTerminal_StatusChanged(object sender, TerminalStatusEventArgs e)
        {
            if (TerminalStatusChanged != null)
            {
                TerminalStatusChanged.Invoke(sender, e);
            }
            else
            {
                // The task from the client proxy is not awaited, so this returns without waiting
                // for the send.
                Clients.Caller.TransactionStatusChanged(e);
            }
        }
    }
}
