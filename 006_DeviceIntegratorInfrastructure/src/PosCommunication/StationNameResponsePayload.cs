#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// PosWebApi response schema for the station name.
    /// </summary>
    public sealed class StationNameResponsePayload
    {
        public string? Name { get; set; }
    }
}
