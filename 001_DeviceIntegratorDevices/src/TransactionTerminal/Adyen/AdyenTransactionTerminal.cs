/*
 * Adapts a payment service, reached through login, payment and refund services, to the terminal
 * base class, and tracks internet connectivity for status checks. Initialize wires the HTTP
 * service's status event and the connection monitor's lost and reconnected events, then logs in.
 * Each payment and refund logs in again before doing its work. The connection handlers flip one
 * shared flag that CheckTerminalStatus reads, and Dispose and ExecuteSettlement both log out.
 * Initialize must run before transactions for status events and connectivity tracking to take
 * effect.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.LoginService;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.PaymentService;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.RefundService;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Network;
using NLog;
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen;

[Device(DeviceKind.TransactionTerminal, "AdyenTransactionTerminal", "Adyen middleware", new[] { typeof(IBaseTerminalSettings), typeof(IAdyenSettings) })]
public class AdyenTransactionTerminal : BaseTerminal, IRefundable, IManualSettlementExecutor
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IAdyenSettings _adyenSettings;
    private readonly IAdyenHttpService _adyenHttpService;
    private readonly IRefundService _refundService;
    private readonly IAydenPaymentService _paymentService;
    private readonly ILoginService _loginService;
    // Held as a field so Dispose removes the exact delegate instance that Initialize added; a
    // freshly written lambda would be a different delegate and would stay subscribed.
    private readonly Action _internetConnectionLostHandler;

    private readonly IInternetConnectionMonitor _connectionMonitor;
    private readonly Action _internetReconnectionHandler;
    // Starts true, so the terminal reports itself available until the monitor raises a lost event.
    private bool _isConnected = true;

    public AdyenTransactionTerminal(
        IBaseTerminalSettings settings,
        IAdyenSettings adyenSettings,
        IAdyenHttpService adyenHttpService,
        IRefundService refundService,
        IAydenPaymentService paymentService,
        ILoginService loginService,
        IInternetConnectionMonitor connectionMonitor)
        : base(settings)
    {
        _adyenSettings = adyenSettings;
        _adyenHttpService = adyenHttpService;
        _refundService = refundService;
        _paymentService = paymentService;
        _loginService = loginService;
        _connectionMonitor = connectionMonitor;
        _internetConnectionLostHandler = () =>
        {
            Logger.Info($"{nameof(AdyenTransactionTerminal)}.{nameof(AdyenTransactionTerminal)} Connection lost.");
            _isConnected = false;
        };
        _internetReconnectionHandler = () =>
        {
            Logger.Info($"{nameof(AdyenTransactionTerminal)}.{nameof(AdyenTransactionTerminal)} Reconnected.");
            _isConnected = true;
        };
    }

    public override bool IsConfigured => true;

    public RefundType SupportedRefunds => RefundType.Amount;

    public override string Address => _adyenSettings.BaseUrl;

    // IsConfigured is always true, so the result is just the last connectivity event seen, or true
    // if none has fired.
    public override bool CheckTerminalStatus()
    {
        return _isConnected && IsConfigured;
    }

    public override ITransactionResult ExecuteTransaction(TransactionDto dto)
    {
        // Called before every payment and not only in Initialize, so a payment made after
        // ExecuteSettlement's logout still logs in first.
        _loginService.Login();
        var result = _paymentService.ExecutePayment(dto);
        return result;
    }

    public ITransactionResult Refund(RefundRequest req)
    {
        _loginService.Login();
        ITransactionResult result;

        // The settings flag picks the refund path for every refund; both paths receive the same
        // request.
        if (_adyenSettings.IsUsingUnreferencedRefund)
            result = _refundService.DoUnreferencedRefund(req);
        else
            result = _refundService.DoReferencedRefund(req);

        return result;
    }

    public override bool Initialize()
    {
        _adyenHttpService.TransactionStatusChanged += OnTransactionStatusChanged;
        _connectionMonitor.InternetConnectionLost += _internetConnectionLostHandler;
        _connectionMonitor.InternetReconnected += _internetReconnectionHandler;
        _loginService.Login();
        return true;
    }

    public override void Dispose()
    {
        // Logs out before detaching the handlers, so status events raised during logout still
        // reach this terminal.
        _loginService.Logout();
        _adyenHttpService.TransactionStatusChanged -= OnTransactionStatusChanged;
        _connectionMonitor.InternetConnectionLost -= _internetConnectionLostHandler;
        _connectionMonitor.InternetReconnected -= _internetReconnectionHandler;
    }

    // Settlement here is only a logout; the next payment or refund logs in again, and true is
    // returned unless Logout throws.
    public bool ExecuteSettlement()
    {
        _loginService.Logout();
        return true;
    }
}
