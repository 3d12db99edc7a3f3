/*
 * LED request for one device, carrying an LedParameter. The color is stored once, in the
 * constructor, as the string form of the LedColor value. Json.NET writes both fields under the
 * lower-case names "color" and "duration".
 */
using System;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class SetLEDOnRequest : IDirectConnectParameterRequest<LedParameter>
    {
        public Guid Id { get; }
        public string Caption { get; }
        public string UniqueDeviceId { get; }
        public LedParameter Parameters { get; }

        public SetLEDOnRequest(string uniqueDeviceId, LedParameter parameters)
        {
            Id = Guid.NewGuid();
            Caption = "NW_SetLEDOnRequest";
            UniqueDeviceId = uniqueDeviceId;
            Parameters = parameters;
        }
    }

    public sealed class LedParameter
    {
        [JsonProperty("color")] public string Color { get; }
        [JsonProperty("duration")] public int Duration { get; }

        public LedParameter(LedColor color, int duration)
        {
            Color = color.ToString();
            Duration = duration;
        }
    }
}
