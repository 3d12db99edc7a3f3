/*
 * Adapts the transaction handler to the terminal base class, forwarding payments and amount-only
 * refunds and tracking internet connectivity for status checks. Initialize attaches the handler's
 * status event to the base class's OnTransactionStatusChanged. It also attaches the connection
 * monitor's two events to handlers that flip a shared flag. Dispose detaches the same delegates.
 * No session is opened, so Initialize only wires events.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Network;
using System;
namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom
{
    [Device(DeviceKind.TransactionTerminal, "CmDotComTransactionTerminal", "cm.com", new[] { typeof(TerminalBase.IBaseTerminalSettings), typeof(ICmDotComSettings) })]
    public class CmDotComTransactionTerminal : TerminalBase.BaseTerminal, IRefundable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ICmDotComSettings _cmDotComSettings;
        private readonly ICmDotComTransactionHandler _transactionHandler;

        private readonly IInternetConnectionMonitor _connectionMonitor;
        // True until the monitor reports a loss, so the terminal starts out as available.
        private bool _isConnected = true;
        // Stored delegates so that Dispose can remove exactly what Initialize added.
        private readonly Action _internetConnectionLostHandler;
        private readonly Action _internetReconnectionHandler;

        public CmDotComTransactionTerminal(TerminalBase.IBaseTerminalSettings settings, ICmDotComSettings cmDotComSettings, ICmDotComTransactionHandler transactionHandler, IInternetConnectionMonitor connectionMonitor)
            : base(settings)
        {
            _cmDotComSettings = cmDotComSettings;
            _transactionHandler = transactionHandler;
            _connectionMonitor = connectionMonitor;
            _internetConnectionLostHandler = () => {
                Logger.Info("Connection lost.");
                _isConnected = false;
            };
            _internetReconnectionHandler = () => {
                Logger.Info("Reconnected.");
                _isConnected = true;
            };
        }

        public override bool IsConfigured => true;

        public RefundType SupportedRefunds => RefundType.Amount;

        public override string Address => _cmDotComSettings.BaseUrl;

        public override bool CheckTerminalStatus()
        {
            // IsConfigured is always true here, so the result is the connectivity flag alone.
            return _isConnected && IsConfigured;
        }

        public override ITransactionResult ExecuteTransaction(TransactionDto dto)
        {
            // Blocks until the handler's polling ends; status events reach listeners only if
            // Initialize has attached the handler.
            return _transactionHandler.ExecuteTransaction(dto);
        }

        public ITransactionResult Refund(RefundRequest req)
        {
            // Refunds carry only an amount, consistent with SupportedRefunds.
            return _transactionHandler.ExecuteRefund(req);
        }

        public override bool Initialize()
        {
            _transactionHandler.TransactionStatusChanged += OnTransactionStatusChanged;
            _connectionMonitor.InternetConnectionLost += _internetConnectionLostHandler;
            _connectionMonitor.InternetReconnected += _internetReconnectionHandler;

            // Always returns true; no call is made to the terminal here.
            return true;
        }

        public override void Dispose()
        {
            _transactionHandler.TransactionStatusChanged -= OnTransactionStatusChanged;
            _connectionMonitor.InternetConnectionLost -= _internetConnectionLostHandler;
            _connectionMonitor.InternetReconnected -= _internetReconnectionHandler;
        }
    }
}
