/*
 * Runs the terminal's daily settlement through the new protocol. The injected request handler
 * sends a DoSettlementRequest, the outcome builder turns the response into a SettlementOutcome,
 * and that outcome's text form is logged. The method then reports whether the outcome is valid.
 * Nothing is retried, and the call takes as long as the request handler's Handle does.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.RequestHandlers;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal;

[Dependency]
public sealed class ElavonSettlementHandler : IElavonSettlementHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IElavonRequestHandler<DoSettlementRequest, DoSettlementResponse> _settlementHandler;
    private readonly IOutcomeBuilder<SettlementOutcome> _settlementOutcomeBuilder;

    public ElavonSettlementHandler(
        IElavonRequestHandler<DoSettlementRequest, DoSettlementResponse> settlementHandler,
        IOutcomeBuilder<SettlementOutcome> settlementOutcomeBuilder)
    {
        _settlementHandler = settlementHandler;
        _settlementOutcomeBuilder = settlementOutcomeBuilder;
    }

    public bool Handle()
    {
        Logger.Info($"{nameof(ElavonSettlementHandler)}.{nameof(Handle)}:: Daily settlement start");
        var message = new DoSettlementRequest();
        var result = _settlementHandler.Handle(message).GetOutcome(_settlementOutcomeBuilder);

        Logger.Info($"{nameof(ElavonSettlementHandler)}.{nameof(Handle)}:: Send package status");
        // The outcome's ToString is logged on its own line, so the settlement details are kept
        // even when IsValid reports failure.
        Logger.Info(result.ToString());

        Logger.Info($"{nameof(ElavonSettlementHandler)}.{nameof(Handle)}:: Daily settlement end");

        return result.IsValid();
    }
}
