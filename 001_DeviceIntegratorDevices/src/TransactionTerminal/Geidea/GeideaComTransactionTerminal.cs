/*
 * Registers the COM-port variant of the shared terminal base with the device configuration. It
 * supplies the two values that differ from the TCP/IP variant: the address shown for the device
 * and the implementation type that the base passes to every handler.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea;

[Device(DeviceKind.TransactionTerminal, "GeideaComTransactionTerminal", 
    "Geidea Transaction Terminal", typeof(IBaseTerminalSettings),  typeof(IGeideaComTerminalSettings))]
public sealed class GeideaComTransactionTerminal : GeideaTransactionTerminal
{
    private readonly IGeideaComTerminalSettings _geideaComSettings;

    public GeideaComTransactionTerminal(IBaseTerminalSettings settings,
        IGeideaComTerminalSettings geideaComSettings,
        IGeideaCheckConnectionHandler checkConnectionHandler,
        IGeideaCheckStatusHandler checkStatusHandler,
        IGeideaTransactionHandler transactionHandler,
        IGeideaRefundHandler refundHandler) : base(
        settings,checkConnectionHandler, checkStatusHandler,
        transactionHandler, refundHandler)
    {
        _geideaComSettings = geideaComSettings;
    }

    /// <summary>
    /// The port setting is turned into its string form, so Address carries a port rather than a
    /// network address.
    /// </summary>
    public override string Address => _geideaComSettings.Port.ToString();
    /// <summary>
    /// Every handler call made by the base receives Com. MadaapiClientWrapperResolver looks this
    /// value up under the name "Com".
    /// </summary>
    protected override GeideaImplementationType GeideaImplementationType => GeideaImplementationType.Com;
}
