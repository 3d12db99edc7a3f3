/*
 * Request carrying the single device kind whose selection should be checked.
 */
namespace SignalRHost.Configuration.Request;

using Quaratro.Common.Devices;

public sealed class CheckIfDeviceIsSelectedRequest
{
    public DeviceKind Device { get; set; }
}
