/*
 * Response message name strings that mirror RequestCaption: one device-level name, every card
 * reader response and the four Relaxx responses. Each value is its request name with Request
 * replaced by Response, so a reply can be paired with its request by name.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
public static class ResponseCaption
{
    /// <summary>
    /// Among the device-level requests, only QuickRemoveDevice has a response name here.
    /// </summary>
    public const string QuickRemoveDevice = "DC_QuickRemoveDeviceResponse";
    public static class CardReader
    {
        /// <summary>
        /// Keeps the DC_ prefix of its request even though it is grouped under the card reader.
        /// </summary>
        public const string QuickInitDevice = "DC_QuickInitCardWriterDeviceResponse";
        public const string OpenDevice = "CR_OpenDeviceResponse";
        public const string SetProperty = "CR_SetCardReaderPropertyResponse";
        public const string GetProperties = "CR_GetCardReaderPropertiesResponse";
        /// <summary>
        /// The trailing 1 matches the names of the On requests.
        /// </summary>
        public const string SetBeepOn = "CR_SetBeepOnResponse1";
        public const string SetBeepOff = "CR_SetBeepOffResponse";
        public const string SetRedLedOn = "CR_SetRedLEDOnResponse1";
        public const string SetRedLedOff = "CR_SetRedLEDOffResponse";
        public const string SetGreenLedOn = "CR_SetGreenLEDOnResponse1";
        public const string SetGreenLedOff = "CR_SetGreenLEDOffResponse";
        /// <summary>
        /// The order differs from RequestCaption, but the seventeen names pair one to one.
        /// </summary>
        public const string GetLockerInfo = "CR_GetLockerInfoResponse";
        public const string WriteLockerInfoMifare = "CR_WriteLockerInfoMifareResponse";
        public const string WriteLockerInfoLegic = "CR_WriteLockerInfoLegicResponse";
        public const string GetLastErrorDescription = "CR_GetLastErrorDescriptionResponse";
        public const string ClearLastError = "CR_ClearLastErrorCodeResponse";
        public const string GetCardUniqueNumber = "CR_GetCardUniqueNumberResponse";
        public const string ResetDevice = "CR_ResetDeviceResponse";
    }
    public static class GatRelaxx
    {
        public const string SaveDataCarrierResponse = "SaveDataCarrierResponse";
        public const string DeleteDataCarrierResponse = "DeleteDataCarrierResponse";
        public const string GetLockersResponse = "GetLockersResponse";
        public const string GetAuthorizationsResponse = "GetAuthorizationsResponse";
    }
}
