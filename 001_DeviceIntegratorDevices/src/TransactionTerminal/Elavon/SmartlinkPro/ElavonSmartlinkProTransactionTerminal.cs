/*
 * Registers the Smartlink Pro terminal as a transaction-terminal device and wires it to the ECR
 * library. Initialize must run before any transaction: it subscribes to the transaction handler's
 * status events, sets the terminal IP address and SSL certificate path, starts the library's event
 * server, then makes one status query. Dispose unsubscribes and stops that server. Sales, status
 * checks and manual settlement go to the injected handlers, so this class only owns the library
 * setup.
 */
using ECRUtilATLLib;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro.Handler;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using System.IO;
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro;

[Device(DeviceKind.TransactionTerminal, "ElavonSmartlinkProTransactionTerminal",
    "Elavon Smartlink Pro Transaction Terminal", typeof(IBaseTerminalSettings), typeof(ITerminalIpSettings), typeof(ITerminalTokenizationSettings))]
public sealed class ElavonSmartlinkProTransactionTerminal : BaseTerminal, IManualSettlementExecutor
{
    private readonly ITerminalIpSettings _ipSettings;
    private readonly IElavonSmartlinkProTerminalStatusHandler _statusHandler;
    private readonly IElavonSmartlinkProSettlementHandler _settlementHandler;
    private readonly IElavonSmartlinkProTransactionHandler _transactionHandler;

    public ElavonSmartlinkProTransactionTerminal(
        ITerminalIpSettings ipSettings,
        IBaseTerminalSettings settings,
        IElavonSmartlinkProTerminalStatusHandler statusHandler,
        IElavonSmartlinkProSettlementHandler settlementHandler, 
        IElavonSmartlinkProTransactionHandler transactionHandler) : base(settings)
    {
        _ipSettings = ipSettings;
        _statusHandler = statusHandler;
        _settlementHandler = settlementHandler;
        _transactionHandler = transactionHandler;
    }

    /// <summary>
    /// Reported as configured whatever the settings contain.
    /// </summary>
    public override bool IsConfigured => true;
    public override string Address => _ipSettings.IPAddress;
    
    public override bool Initialize()
    {
        // Subscribing first means status changes raised by the transaction monitor are forwarded
        // through OnTransactionStatusChanged for every later transaction.
        _transactionHandler.TransactionStatusChanged += OnTransactionStatusChanged;
        
        // Library setup runs in this order, so the IP address and certificate path are already set
        // when the status query below runs.
        SetIpAddress();
        SetSslCertificate();
        StartEventServer();

        //Initial request to initialize terminal before sending transaction requests;
        _statusHandler.GetTerminalStatus();
        
        // Success is always reported; a setup step that fails can only surface as an exception.
        return true;
    }

    public override void Dispose()
    {
        _transactionHandler.TransactionStatusChanged -= OnTransactionStatusChanged;
        StopEventServer();
    }


    public override ITransactionResult ExecuteTransaction(TransactionDto dto)
        => _transactionHandler.ExecuteTransaction(dto);

    /// <summary>
    /// Only Idle means ready; busy or unknown states return false.
    /// </summary>
    public override bool CheckTerminalStatus()
        => _statusHandler.GetTerminalStatus() == PedStateOutcome.Idle;

    public bool ExecuteSettlement()
        => _settlementHandler.DoSettlement();

    private void SetIpAddress()
    {
        var ipAddress = new TerminalIPAddressClass { IPAddressIn = Address };
        ipAddress.SetIPAddress();
    }

    private static void SetSslCertificate() 
    { 
	    // TerminalRoot.pem is expected next to the executing assembly, not in the working
	    // directory.
	    var pathToTerminalRoot = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TerminalRoot.pem");
        var sslCertificate = new SSLCertificateClass {PathIn = pathToTerminalRoot};
        sslCertificate.SetPath();
    }

    private static void StartEventServer()
    {
        new TerminalEventClass().StartServer();
    }
    
    private static void StopEventServer()
    {
        new TerminalEventClass().StopServer();
    }
}
