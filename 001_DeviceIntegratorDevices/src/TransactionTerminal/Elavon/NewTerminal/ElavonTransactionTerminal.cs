/*
 * Exposes the Elavon terminal as a transaction terminal device that also supports manual
 * settlement. Status checks, payments and settlements are delegated to injected handlers.
 * Initialize must run before transactions so that payment status events reach
 * OnTransactionStatusChanged, and Dispose detaches that subscription.
 */
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal;

[Device(DeviceKind.TransactionTerminal, "ElavonTransactionTerminal", "Elavon Transaction Terminal [V2.0]",
    typeof(IBaseTerminalSettings), typeof(ITerminalIpSettings))]
public sealed class ElavonTransactionTerminal : BaseTerminal, IManualSettlementExecutor
{
    private readonly ITerminalIpSettings _ipSettings;
    private readonly IElavonTransactionHandler _transactionHandler;
    private readonly IElavonCheckStatusHandler _statusHandler;
    private readonly IElavonSettlementHandler _settlementHandler;
    private bool _isInitialized;

    public ElavonTransactionTerminal(
        ITerminalIpSettings ipSettings,
        IElavonTransactionHandler transactionHandler,
        IElavonCheckStatusHandler statusHandler,
        IElavonSettlementHandler settlementHandler,
        IBaseTerminalSettings settings) : base(settings)
    {
        _ipSettings = ipSettings;
        _transactionHandler = transactionHandler;
        _settlementHandler = settlementHandler;
        _statusHandler = statusHandler;
    }
    
    /// <summary>
    /// Reported as configured unconditionally; the IP address comes from the injected settings.
    /// </summary>
    public override bool IsConfigured => true;

    public override string Address => _ipSettings.IPAddress;

    /// <summary>
    /// Each call adds another subscription, so calling it twice delivers every status change twice.
    /// </summary>
    public override bool Initialize()
    {
        _transactionHandler.TransactionStatusChanged += OnTransactionStatusChanged;
        _isInitialized = true;
        return _isInitialized;
    }

    /// <summary>
    /// Removes only one subscription and leaves the flag set by Initialize unchanged.
    /// </summary>
    public override void Dispose() => _transactionHandler.TransactionStatusChanged -= OnTransactionStatusChanged;

    public override bool CheckTerminalStatus() => _statusHandler.Handle();

    public override ITransactionResult ExecuteTransaction(TransactionDto dto) => _transactionHandler.Handle(dto);

    public bool ExecuteSettlement() => _settlementHandler.Handle();
}
