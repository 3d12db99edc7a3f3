/*
 * Contract for answering whether the device kind named in a request is selected.
 */
namespace SignalRHost.Configuration.Handlers;

using Request;

public interface ICheckDeviceIsSelectedHandler
{
    bool Handle(CheckIfDeviceIsSelectedRequest request);
}
