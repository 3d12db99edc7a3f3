/*
 * Login reply: the common result plus terminal system data, with its software description,
 * date-time and status flags, all kept as strings.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Login
{
    public class LoginResponse : IAdyenResponse, IAdyenNotification
    {
        [JsonProperty("POISystemData")]
        public PoiSystemData PoiSystemData { get; set; }

        public Response Response { get; set; }
    }

    public class PoiSystemData
    {
        /// <summary>
        /// Matches the JSON name POISoftWare, whose fields mirror the SaleSoftware fields sent in
        /// the login request.
        /// </summary>
        [JsonProperty("POISoftWare")]
        public PoiSoftWare PoiSoftWare { get; set; }
        public string DateTime { get; set; }
        public PoiStatus PoiStatus { get; set; }
    }

    public class PoiStatus
    {
        /// <summary>
        /// Kept as a string, so callers compare text rather than a boolean.
        /// </summary>
        public string CommunicationOKFlag { get; set; }
        public string GlobalStatus { get; set; }
    }

    public class PoiSoftWare
    {
        public string CertificationCode { get; set; }
        public string SoftwareVersion { get; set; }

        [JsonProperty("ManufacturerID")]
        public string ManufacturerId { get; set; }

        public string ApplicationName { get; set; }
    }
}
