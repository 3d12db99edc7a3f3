using System;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos;

/// <summary>
/// The PC-EFTPOS client over TCP: the connection is opened and the terminal logged on at start;
/// every operation then runs through the operations wrapper, so a failure comes back as a failed
/// result.
/// </summary>
[Device(DeviceKind.TransactionTerminal, "PCEftposTransactionTerminal", "PC-EFTPOS Transaction Terminal",
    typeof(IBaseTerminalSettings),
    typeof(IPCEftPosSettings))]
public sealed class PCEftposTransactionTerminal : BaseTerminal, IManualSettlementExecutor, IPreSettelementExecutor
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IPCEftPosSettings _settings;
    private readonly IPCEftPosConnection _connection;
    private readonly IPCEftposOperationsWrapper _operationsWrapper;
    private readonly IInitializeTerminalActionHandler _initializeTerminalActionHandler;
    private readonly ITransactionActionHandler _transactionActionHandler;
    private readonly IDailySettlementActionHandler _dailySettlementActionHandler;
    private readonly IPreSettlementActionHandler _preSettlementActionHandler;
    private readonly IPCEftPosTransactionNumberGenerator _transactionNumberGenerator;

    public PCEftposTransactionTerminal(IBaseTerminalSettings baseSettings, IPCEftPosSettings settings,
        IPCEftPosConnection connection, IPCEftposOperationsWrapper operationsWrapper,
        IInitializeTerminalActionHandler initializeTerminalActionHandler, ITransactionActionHandler transactionActionHandler,
        IDailySettlementActionHandler dailySettlementActionHandler, IPreSettlementActionHandler preSettlementActionHandler,
        IPCEftPosTransactionNumberGenerator transactionNumberGenerator) : base(baseSettings)
    {
        _settings = settings;
        _connection = connection;
        _operationsWrapper = operationsWrapper;
        _initializeTerminalActionHandler = initializeTerminalActionHandler;
        _transactionActionHandler = transactionActionHandler;
        _dailySettlementActionHandler = dailySettlementActionHandler;
        _preSettlementActionHandler = preSettlementActionHandler;
        _transactionNumberGenerator = transactionNumberGenerator;
    }

    /// <summary>
    /// Reports only the IP. The port from settings is used only when Initialize connects.
    /// </summary>
    public override string Address => _settings.PCPosRftIp;

    /// <summary>
    /// No setting is checked here, so a bad address shows up only when Initialize fails to connect.
    /// </summary>
    public override bool IsConfigured => true;

    /// <summary>
    /// A terminal that cannot be reached or refuses the logon stays NotInitialized, and its
    /// status is reported as not connected.
    /// </summary>
    public override bool Initialize()
    {
        // Dispose unhooks exactly these three handlers, so the two lists must change together. The
        // settlement handlers expose the event only through ISettlementActionHandler, hence the
        // casts.
        _transactionActionHandler.TransactionStatusChanged += OnTransactionStatusChanged;
        ((ISettlementActionHandler)_dailySettlementActionHandler).SettlementStatusChanged += OnTransactionStatusChanged;
        ((ISettlementActionHandler)_preSettlementActionHandler).SettlementStatusChanged += OnTransactionStatusChanged;

        // Any exception from connecting or logging on ends as false through the fallback.
        return _operationsWrapper.Execute(() =>
        {
            _connection.Connect(_settings.PCPosRftIp, _settings.PCPosRftPort);
            var result = _initializeTerminalActionHandler.Handle();
            if (!result.IsValid)
            {
                Logger.Error("{0}.{1}:: The terminal did not log on: {2}", nameof(PCEftposTransactionTerminal), nameof(Initialize), result.Dump());
                return false;
            }

            // Reached only after a valid logon. A refused logon leaves the wrapper not
            // initialized.
            _operationsWrapper.SetAsInitialized();
            return true;
        }, _ => false);
    }

    public override void Dispose()
    {
        _transactionActionHandler.TransactionStatusChanged -= OnTransactionStatusChanged;
        ((ISettlementActionHandler)_dailySettlementActionHandler).SettlementStatusChanged -= OnTransactionStatusChanged;
        ((ISettlementActionHandler)_preSettlementActionHandler).SettlementStatusChanged -= OnTransactionStatusChanged;
        // Runs after unhooking, so no status event arrives while the connection closes.
        _connection.Disconnect();
    }

    public override bool CheckTerminalStatus() => _operationsWrapper.CheckTerminalStatus();

    public override ITransactionResult ExecuteTransaction(TransactionDto dto) =>
        _operationsWrapper.ExecuteWithState(() =>
        {
            // Each purchase draws a new transaction number, and the training flag comes from
            // settings per request.
            var request = TransactionRequest.CreatePurchase(dto, _transactionNumberGenerator.Provide().Outcome, _settings.IsTrainingMode);
            // Any exception from building the request or from the handler becomes an
            // ErrorTransactionResult carrying its message.
            return _transactionActionHandler.Handle(request).Value;
        }, e => new ErrorTransactionResult(e.Message));

    /// <summary>
    /// True only when the settlement result is valid. An exception gives false.
    /// </summary>
    public bool ExecuteSettlement() =>
        _operationsWrapper.ExecuteWithState(() => _dailySettlementActionHandler.Handle().IsValid, _ => false);

    /// <summary>
    /// True only when the pre-settlement result is valid. An exception gives false.
    /// </summary>
    public bool ExecutePreSettlement() =>
        _operationsWrapper.ExecuteWithState(() => _preSettlementActionHandler.Handle().IsValid, _ => false);
}
