/*
 * Registers the TCP/IP variant of the shared terminal base. It differs from the COM variant only
 * in its address source and the implementation type passed to the handlers.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea;

[Device(DeviceKind.TransactionTerminal, "GeideaTcpIpTransactionTerminal", 
    "Geidea Transaction Terminal TCP/IP", typeof(IBaseTerminalSettings),typeof(ITerminalIpSettings), typeof(IGeideaTcpIpTerminalSettings))]
public sealed class GeideaTcpIpTransactionTerminal : GeideaTransactionTerminal
{
    private readonly ITerminalIpSettings _ipSettings;
    
    public GeideaTcpIpTransactionTerminal(IBaseTerminalSettings settings, 
        ITerminalIpSettings ipSettings,
        IGeideaCheckConnectionHandler checkConnectionHandler,
        IGeideaCheckStatusHandler checkStatusHandler,
        IGeideaTransactionHandler transactionHandler,
        IGeideaRefundHandler refundHandler) : base(settings, checkConnectionHandler, checkStatusHandler, 
        transactionHandler, refundHandler)
    {
        _ipSettings = ipSettings;
    }

    /// <summary>
    /// Reports the configured IP address as the device address. No port is part of this value.
    /// </summary>
    public override string Address => _ipSettings.IPAddress;
    /// <summary>
    /// Every handler call made by the base receives TcpIp. MadaapiClientWrapperResolver looks this
    /// value up under the name "TcpIp".
    /// </summary>
    protected override GeideaImplementationType GeideaImplementationType => GeideaImplementationType.TcpIp;
}
