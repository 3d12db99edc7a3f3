/*
 * Message name strings for requests, grouped into device-level, card reader and Relaxx sets.
 * Device-level and card reader names begin with DC_ or CR_ and end in Request, while Relaxx names
 * have no prefix. ResponseCaption holds a response name for every card reader and Relaxx request
 * here, formed by replacing Request with Response.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;
public static class RequestCaption
{
    public const string QuickRemoveDevice = "DC_QuickRemoveDeviceRequest";
    public const string KeepAlive = "DC_KeepAliveRequest";
    public const string GetDevices = "DC_GetDevicesRequest";

    public static class CardReader
    {
        /// <summary>
        /// This name uses the DC_ prefix even though it sits in the card reader group.
        /// </summary>
        public const string QuickInitDevice = "DC_QuickInitCardWriterDeviceRequest";
        public const string OpenDevice = "CR_OpenDeviceRequest";
        public const string SetProperty = "CR_SetCardReaderPropertyRequest";
        public const string GetProperties = "CR_GetCardReaderPropertiesRequest";
        /// <summary>
        /// The three On requests keep a trailing 1 after Request, and their responses mirror it, so
        /// the suffix is part of the name.
        /// </summary>
        public const string SetBeepOn = "CR_SetBeepOnRequest1";
        public const string SetBeepOff = "CR_SetBeepOffRequest";
        public const string SetRedLedOn = "CR_SetRedLEDOnRequest1";
        public const string SetRedLedOff = "CR_SetRedLEDOffRequest";
        public const string SetGreenLedOn = "CR_SetGreenLEDOnRequest1";
        public const string SetGreenLedOff = "CR_SetGreenLEDOffRequest";
        public const string WriteLockerInfoMifare = "CR_WriteLockerInfoMifareRequest";
        public const string WriteLockerInfoLegic = "CR_WriteLockerInfoLegicRequest";
        public const string GetCardUniqueNumber = "CR_GetCardUniqueNumberRequest";
        public const string GetLastErrorDescription = "CR_GetLastErrorDescriptionRequest";
        public const string GetLockerInfo = "CR_GetLockerInfoRequest";
        public const string ResetDevice = "CR_ResetDeviceRequest";
        public const string ClearLastError = "CR_ClearLastErrorCodeRequest";
    }

    public static class GatRelaxx
    {
        /// <summary>
        /// Relaxx names carry no prefix, and the member names repeat the Request suffix.
        /// </summary>
        public const string SaveDataCarrierRequest = "SaveDataCarrierRequest";
        public const string DeleteDataCarrierRequest = "DeleteDataCarrierRequest";
        public const string GetLockersRequest = "GetLockersRequest";
        public const string GetAuthorizationsRequest = "GetAuthorizationsRequest";
    }
}
