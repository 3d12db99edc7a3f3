/*
 * Handler contracts for a request, with or without a typed response.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;

public interface IActionHandler<in TRequest>
{
    void Handle(TRequest request);
}

public interface IActionHandler<in TRequest, out TResponse>
{
    TResponse Handle(TRequest request);
}
