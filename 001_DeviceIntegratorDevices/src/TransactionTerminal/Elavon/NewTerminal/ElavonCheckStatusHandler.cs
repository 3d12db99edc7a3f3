/*
 * Asks the payment terminal for its PED state and answers whether it is ready. A fresh
 * GetPedStateRequest goes through the injected request handler, the outcome builder reduces the
 * response to a PedStateOutcome, and that outcome is logged before it is compared with Idle.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.RequestHandlers;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal;

[Dependency]
public sealed class ElavonCheckStatusHandler : IElavonCheckStatusHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IElavonRequestHandler<GetPedStateRequest, GetPedStateResponse> _statusHandler;
    private readonly IOutcomeBuilder<PedStateOutcome> _statusOutcomeBuilder;

    public ElavonCheckStatusHandler(
        IElavonRequestHandler<GetPedStateRequest, GetPedStateResponse> statusHandler,
        IOutcomeBuilder<PedStateOutcome> statusOutcomeBuilder)
    {
        _statusHandler = statusHandler;
        _statusOutcomeBuilder = statusOutcomeBuilder;
    }

    public bool Handle()
    {
        Logger.Info($"{nameof(ElavonCheckStatusHandler)}.{nameof(Handle)}:: Check terminal status begin");
        // GetOutcome hands the response to the outcome builder, so the builder decides how raw
        // terminal data maps onto PedStateOutcome values.
        var result = _statusHandler.Handle(new GetPedStateRequest()).GetOutcome(_statusOutcomeBuilder);
        Logger.Info($"{nameof(ElavonCheckStatusHandler)}.{nameof(Handle)}:: Check terminal status end status: {result}");

        // Every state other than Idle, Unknown included, counts as not ready.
        return result == PedStateOutcome.Idle;
    }
}
