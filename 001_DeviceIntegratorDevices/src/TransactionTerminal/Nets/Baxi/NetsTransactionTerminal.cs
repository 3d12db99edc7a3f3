/*
 * Exposes a Nets BAXI terminal as an integrator device and hands each operation to an injected
 * handler. Initialize connects the shared BAXI client and then blocks on an auto-reset event,
 * which the first local-mode or error event from the client releases. After that it starts
 * listening for transaction status changes. Transactions, refunds, status checks and Dispose log
 * failures and rethrow them, while settlement turns a failure into false.
 */
#nullable enable

using System;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using NLog;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi
{
    [Device(DeviceKind.TransactionTerminal, "NetsTransactionTerminal", "Nets Transaction Terminal",
        typeof(IBaseTerminalSettings),
        typeof(IBaxiNetsTerminalSettings))]
    public sealed class NetsTransactionTerminal : BaseTerminal, IManualSettlementExecutor, IPaymentSignatureHandler,
        IRefundable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ICheckStatusHandler _checkStatusHandler;
        private readonly IDoTransactionHandler _doTransactionHandler;
        private readonly IDoSettlementHandler _doSettlementHandler;
        private readonly IDoRefundHandler _doRefundHandler;
        private readonly IDoSendSignatureConfirmationHandler _doSendSignatureConfirmation;
        private readonly IBaxiClient _baxiClinet;
        private readonly bool _terminalIsReady;
        /// <summary>
        /// Starts unsignalled and is set only by the temporary local-mode and error handlers that
        /// Initialize attaches.
        /// </summary>
        private readonly AutoResetEvent _autoResetEvent;

        public NetsTransactionTerminal(ICheckStatusHandler checkStatusHandler, IDoTransactionHandler doTransactionHandler,
            IDoSettlementHandler doSettlementHandler, IDoRefundHandler doRefundHandler,
            IBaxiClient baxiClinet, IBaseTerminalSettings settings,
            IDoSendSignatureConfirmationHandler doSendSignatureConfirmation) : base(settings)
        {
            _checkStatusHandler = checkStatusHandler;
            _doTransactionHandler = doTransactionHandler;
            _doSettlementHandler = doSettlementHandler;
            _doRefundHandler = doRefundHandler;
            _baxiClinet = baxiClinet;
            _doSendSignatureConfirmation = doSendSignatureConfirmation;
            _autoResetEvent = new AutoResetEvent(false);
        }
        
        public override bool Initialize()
        {
            try
            {
                // Attached before Connect, so an event raised during opening is not missed and can
                // release the wait.
                _baxiClinet.OnLocalMode += BaxiClinet_OnLocalMode;
                _baxiClinet.OnError += BaxiClinet_OnError;
                _baxiClinet.Connect();
                // There is no timeout, so Initialize goes on only after a local-mode or error
                // event sets the event, or after Connect throws. An error event also releases it,
                // so success is decided by IsConnected, not by which event fired.
                _autoResetEvent.WaitOne();
                _doTransactionHandler.TransactionStatusChanged += OnTransactionStatusChanged;

                return _baxiClinet.IsConnected;
            }
            catch (Exception e)
            {
                // Any exception from connecting or wiring leads to a disconnect, a log entry and a
                // false result instead of a throw.
                _baxiClinet.Disconnect();
                Logger.Error(e, $"{nameof(NetsTransactionTerminal)}.{nameof(CheckTerminalStatus)}:: An error occurred.");

                return false;
            }
            finally
            {
                // Runs on every path, so these two handlers serve only initialization, and later
                // local-mode or error events no longer touch the auto-reset event.
                _baxiClinet.OnLocalMode -= BaxiClinet_OnLocalMode;
                _baxiClinet.OnError -= BaxiClinet_OnError;
            }
        }

        private void BaxiClinet_OnLocalMode(object sender, LocalModeArgs e)
        {
            Logger.Info($"{nameof(NetsTransactionTerminal)}.{nameof(BaxiClinet_OnLocalMode)}:: Terminal initialization status: {e.Result}");
            // Releases the wait in Initialize whatever the result value is.
            _autoResetEvent.Set();
        }
        
        private void BaxiClinet_OnError(object sender, ErrorArgs e)
        {
            Logger.Error($"{nameof(NetsTransactionTerminal)}.{nameof(BaxiClinet_OnError)}:: Terminal Error Event: " +
                         $"[Code = {e.ErrorCode}][Message = {e.Message}]");
            _autoResetEvent.Set();
        }

        public override void Dispose()
        {
            try
            {
                // Removes the handler that Initialize attached before disconnecting the client; a
                // failure is logged and rethrown to the caller.
                _doTransactionHandler.TransactionStatusChanged -= OnTransactionStatusChanged;
                _baxiClinet.Disconnect();
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(NetsTransactionTerminal)}.{nameof(CheckTerminalStatus)}:: An error occurred.");
                throw;
            }
        }

        /// <summary>
        /// No address is kept by this class, so an empty string is reported.
        /// </summary>
        public override string Address => string.Empty;

        public override bool CheckTerminalStatus()
        {
            try
            {
                return _checkStatusHandler.Handle();
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(NetsTransactionTerminal)}.{nameof(CheckTerminalStatus)}:: An error occurred.");
                throw;
            }
        }

        public override ITransactionResult ExecuteTransaction(TransactionDto dto)
        {
            try
            {
                return _doTransactionHandler.Handle(dto);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(NetsTransactionTerminal)}.{nameof(ExecuteTransaction)}:: An error occurred.");
                throw;
            }
        }

        /// <summary>
        /// Reported as configured with no condition.
        /// </summary>
        public override bool IsConfigured => true;
        
        public bool ExecuteSettlement()
        {
            try
            {
                // Unlike the other operations, a settlement exception is logged and turned into
                // false; true means only that Handle returned without throwing.
                _doSettlementHandler.Handle();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(NetsTransactionTerminal)}.{nameof(ExecuteSettlement)}:: An error occurred.");
                return false;
            }
        }

        /// <summary>
        /// Accept and Decline pass true and false to the same signature confirmation handler.
        /// </summary>
        public void Accept()
        {
            _doSendSignatureConfirmation.Handle(true);
        }

        public void Decline()
        {
            _doSendSignatureConfirmation.Handle(false);
        }

        /// <summary>
        /// Only amount-based refunds are advertised.
        /// </summary>
        public RefundType SupportedRefunds => RefundType.Amount;

        public ITransactionResult Refund(RefundRequest request)
        {
            try
            {
                return _doRefundHandler.Handle(request);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(NetsTransactionTerminal)}.{nameof(Refund)}:: An error occurred.");
                throw;
            }
        }
    }
}
