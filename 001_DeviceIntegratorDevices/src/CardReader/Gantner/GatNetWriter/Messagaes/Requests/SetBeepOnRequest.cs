/*
 * Beep request for one device, carrying a BeepParameter. The JsonProperty attribute gives Duration
 * the lower-case name "duration" when serialised with Json.NET. No range check is made on the
 * value here.
 */
using System;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public class SetBeepOnRequest : IDirectConnectParameterRequest<BeepParameter>
    {
        public Guid Id { get; }
        public string Caption { get; }
        public string UniqueDeviceId { get; }
        public BeepParameter Parameters { get; }

        public SetBeepOnRequest(string uniqueDeviceId, BeepParameter parameters)
        {
            Id = Guid.NewGuid();
            Caption = "NW_SetBeepOnRequest";
            UniqueDeviceId = uniqueDeviceId;
            Parameters = parameters;
        }
    }

    public class BeepParameter
    {
        [JsonProperty("duration")] public int Duration { get; }

        public BeepParameter(int duration)
        {
            Duration = duration;
        }
    }
}
