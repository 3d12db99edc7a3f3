/*
 * Defines string constants that name the request, response and notification messages of two
 * message families, nested by family and purpose. Under NewWriter every value is its constant's
 * name with an "NW_" prefix, and under DirectConnect it carries a "DC_" prefix. Requests and
 * Responses classes come in pairs with the same stems, so each request caption has a response
 * caption that differs only in the final word. Because these are const fields, their values are
 * copied into calling code at compile time, so any change to a value needs dependent assemblies
 * rebuilt.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes
{
	public static class Captions
	{
		/// <summary>
		/// Captions for the "NW_" family, split into unsolicited notifications and Basic and
		/// Advanced request/response pairs.
		/// </summary>
		public static class NewWriter
		{
			/// <summary>
			/// The only group here without a Requests/Responses split: its four values end in
			/// "Notification" and have no response partner.
			/// </summary>
			public class Notifications
			{
				// Notifications
				public const string CardDetectedNotification = "NW_CardDetectedNotification";
				/// <summary>
				/// Card detected and card lost come as a pair, as do connection lost and connection
				/// reopened below.
				/// </summary>
				public const string CardLostNotification = "NW_CardLostNotification";
				public const string ConnectionLostNotification = "NW_ConnectionLostNotification";
				public const string ConnectionReopenedNotification = "NW_ConnectionReopenedNotification";
			}

			/// <summary>
			/// Advanced holds 21 request captions and 21 matching responses, covering reader
			/// configuration, outputs and relays, raw and custom card data, and a transparent mode.
			/// </summary>
			public static class Advanced
			{
				/// <summary>
				/// Keep this list and Responses below in step: a request added here without its
				/// response leaves no caption to pair it with.
				/// </summary>
				public static class Requests
				{
					// Advanced-functions: Requests
					public const string GetCurrentReaderConfigurationRequest = "NW_GetCurrentReaderConfigurationRequest";
					public const string GetOptoStatusRequest = "NW_GetOptoStatusRequest";
					public const string GetOutputStateRequest = "NW_GetOutputStateRequest";
					public const string InitializeRequest = "NW_InitializeRequest";
					/// <summary>
					/// Raw-data reads come in two card-type variants, each with a matching write
					/// request further down.
					/// </summary>
					public const string ReadRawDataFromMifareClassicCardRequest = "NW_ReadRawDataFromMifareClassicCardRequest";
					public const string ReadRawDataFromMifareDesfireCardRequest = "NW_ReadRawDataFromMifareDesfireCardRequest";
					public const string ResetDeviceRequest = "NW_ResetDeviceRequest";
					public const string SetCurrentReaderConfigurationRequest = "NW_SetCurrentReaderConfigurationRequest";
					public const string SetDateTimeRequest = "NW_SetDateTimeRequest";
					/// <summary>
					/// Relay on and off are two separate captions, as beep and LED on/off are in
					/// Basic.
					/// </summary>
					public const string SetRelayOffRequest = "NW_SetRelayOffRequest";
					public const string SetRelayOnRequest = "NW_SetRelayOnRequest";
					public const string SetTemporaryKeysRequest = "NW_SetTemporaryKeysRequest";
					/// <summary>
					/// The transparent-mode captions are start, stop, select tag, send/receive and
					/// tag-in-reader; all share the "TransparentMode" word in their names.
					/// </summary>
					public const string StartTransparentModeRequest = "NW_StartTransparentModeRequest";
					public const string StopTransparentModeRequest = "NW_StopTransparentModeRequest";
					public const string TransparentModeSelectTagRequest = "NW_TransparentModeSelectTagRequest";
					public const string TransparentModeSendReceiveRequest = "NW_TransparentModeSendReceiveRequest";
					public const string TransparentModeTagInReaderRequest = "NW_TransparentModeTagInReaderRequest";
					public const string WriteRawDataMifareClassicRequest = "NW_WriteRawDataMifareClassicRequest";
					public const string WriteRawDataMifareDesfireRequest = "NW_WriteRawDataMifareDesfireRequest";
                    /// <summary>
                    /// The custom-data read/write pair exists for only one card type, whereas raw
                    /// data covers two.
                    /// </summary>
                    public const string ReadCustomDataFromMifareClassicCardRequest = "NW_ReadCustomDataFromMifareClassicCardRequest";
                    public const string WriteCustomDataMifareClassicRequest = "NW_WriteCustomDataMifareClassicRequest";
				}

				/// <summary>
				/// Responses mirror Requests above entry for entry: the same 21 stems, ending in
				/// "Response" instead of "Request".
				/// </summary>
				public static class Responses
				{
					// Advanced-functions: Responses
					public const string GetCurrentReaderConfigurationResponse = "NW_GetCurrentReaderConfigurationResponse";
					public const string GetOptoStatusResponse = "NW_GetOptoStatusResponse";
					public const string GetOutputStateResponse = "NW_GetOutputStateResponse";
					public const string InitializeResponse = "NW_InitializeResponse";
					public const string ReadRawDataFromMifareClassicCardResponse = "NW_ReadRawDataFromMifareClassicCardResponse";
					public const string ReadRawDataFromMifareDesfireCardResponse = "NW_ReadRawDataFromMifareDesfireCardResponse";
					public const string ResetDeviceResponse = "NW_ResetDeviceResponse";
					public const string SetCurrentReaderConfigurationResponse = "NW_SetCurrentReaderConfigurationResponse";
					public const string SetDateTimeResponse = "NW_SetDateTimeResponse";
					public const string SetRelayOffResponse = "NW_SetRelayOffResponse";
					public const string SetRelayOnResponse = "NW_SetRelayOnResponse";
					public const string SetTemporaryKeysResponse = "NW_SetTemporaryKeysResponse";
					public const string StartTransparentModeResponse = "NW_StartTransparentModeResponse";
					public const string StopTransparentModeResponse = "NW_StopTransparentModeResponse";
					public const string TransparentModeSelectTagResponse = "NW_TransparentModeSelectTagResponse";
					public const string TransparentModeSendReceiveResponse = "NW_TransparentModeSendReceiveResponse";
					public const string TransparentModeTagInReaderResponse = "NW_TransparentModeTagInReaderResponse";
					public const string WriteRawDataMifareClassicResponse = "NW_WriteRawDataMifareClassicResponse";
					public const string WriteRawDataMifareDesfireResponse = "NW_WriteRawDataMifareDesfireResponse";
                    public const string ReadCustomDataFromMifareClassicCardResponse = "NW_ReadCustomDataFromMifareClassicCardResponse";
                    public const string WriteCustomDataMifareClassicResponse = "NW_WriteCustomDataMifareClassicResponse";
				}
			}

			/// <summary>
			/// Basic holds 14 request/response pairs: opening and closing the device, reading card
			/// and device information, locker info, writer properties, and beep, LED and HF state.
			/// </summary>
			public static class Basic
			{
				/// <summary>
				/// Each caption is a plain string; this class defines no order in which the
				/// messages must be sent.
				/// </summary>
				public static class Requests
				{
					// Requests
					public const string OpenDeviceRequest = "NW_OpenDeviceRequest";
					public const string CloseDeviceRequest = "NW_CloseDeviceRequest";
					public const string GetCardUniqueNumberRequest = "NW_GetCardUniqueNumberRequest";
					public const string GetDeviceInfoRequest = "NW_GetDeviceInfoRequest";
					public const string GetNetWriterPropertiesRequest = "NW_GetNetWriterPropertiesRequest";
					public const string SetNetWriterPropertyRequest = "NW_SetNetWriterPropertyRequest";
					public const string GetTagInReaderRequest = "NW_GetTagInReaderRequest";
					/// <summary>
					/// Locker info has a read and a write caption, the same read/write pairing used
					/// for card data in Advanced.
					/// </summary>
					public const string ReadLockerInfoRequest = "NW_ReadLockerInfoRequest";
					public const string WriteLockerInfoRequest = "NW_WriteLockerInfoRequest";
					public const string SetBeepOnRequest = "NW_SetBeepOnRequest";
					public const string SetBeepOffRequest = "NW_SetBeepOffRequest";
					public const string SetHFStateRequest = "NW_SetHFStateRequest";
					public const string SetLEDOffRequest = "NW_SetLEDOffRequest";
					public const string SetLEDOnRequest = "NW_SetLEDOnRequest";
				}

				/// <summary>
				/// Same 14 stems as Basic.Requests in the same order, each ending in "Response".
				/// </summary>
				public static class Responses
				{
					// Responses
					public const string OpenDeviceResponse = "NW_OpenDeviceResponse";
					public const string CloseDeviceResponse = "NW_CloseDeviceResponse";
					public const string GetCardUniqueNumberResponse = "NW_GetCardUniqueNumberResponse";
					public const string GetDeviceInfoResponse = "NW_GetDeviceInfoResponse";
					public const string GetNetWriterPropertiesResponse = "NW_GetNetWriterPropertiesResponse";
					public const string SetNetWriterPropertyResponse = "NW_SetNetWriterPropertyResponse";
					public const string GetTagInReaderResponse = "NW_GetTagInReaderResponse";
					public const string ReadLockerInfoResponse = "NW_ReadLockerInfoResponse";
					public const string WriteLockerInfoResponse = "NW_WriteLockerInfoResponse";
					public const string SetBeepOnResponse = "NW_SetBeepOnResponse";
					public const string SetBeepOffResponse = "NW_SetBeepOffResponse";
					public const string SetHFStateResponse = "NW_SetHFStateResponse";
					public const string SetLEDOffResponse = "NW_SetLEDOffResponse";
					public const string SetLEDOnResponse = "NW_SetLEDOnResponse";
				}
			}
		}

		/// <summary>
		/// Captions for the "DC_" family, split into Configuration and General, each again into
		/// Requests and Responses.
		/// </summary>
		public static class DirectConnect
		{
			/// <summary>
			/// Configuration has nine request/response pairs for device configuration, device
			/// scanning and time setting.
			/// </summary>
			public static class Configuration
			{
				public static class Requests
				{
					public const string GetDeviceConfigurationRequest = "DC_GetDeviceConfigurationRequest";
					/// <summary>
					/// Scanning has a plain and an "Async" caption, each with its own response
					/// rather than sharing one.
					/// </summary>
					public const string ScanDevicesAsyncRequest = "DC_ScanDevicesAsyncRequest";
					public const string ScanDevicesRequest = "DC_ScanDevicesRequest";
					public const string SetDeviceConfigurationRequest = "DC_SetDeviceConfigurationRequest";
					public const string TimeSynchronizeRequest = "DC_TimeSynchronizeRequest";
					/// <summary>
					/// Time can be broadcast or set, each with a custom time or NTP, giving four
					/// captions besides TimeSynchronizeRequest.
					/// </summary>
					public const string BroadcastTimeWithCustomTimeRequest = "DC_BroadcastTimeWithCustomTimeRequest";
					public const string BroadcastTimeWithNtpRequest = "DC_BroadcastTimeWithNtpRequest";
					public const string SetTimeWithCustomTimeRequest = "DC_SetTimeWithCustomTimeRequest";
					public const string SetTimeWithNtpRequest = "DC_SetTimeWithNtpRequest";
				}

				/// <summary>
				/// Mirrors Configuration.Requests in the same order: 9 stems ending in "Response".
				/// </summary>
				public static class Responses
				{
					public const string GetDeviceConfigurationResponse = "DC_GetDeviceConfigurationResponse";
					public const string ScanDevicesAsyncResponse = "DC_ScanDevicesAsyncResponse";
					public const string ScanDevicesResponse = "DC_ScanDevicesResponse";
					public const string SetDeviceConfigurationResponse = "DC_SetDeviceConfigurationResponse";
					public const string TimeSynchronizeResponse = "DC_TimeSynchronizeResponse";
					public const string BroadcastTimeWithCustomTimeResponse = "DC_BroadcastTimeWithCustomTimeResponse";
					public const string BroadcastTimeWithNtpResponse = "DC_BroadcastTimeWithNtpResponse";
					public const string SetTimeWithCustomTimeResponse = "DC_SetTimeWithCustomTimeResponse";
					public const string SetTimeWithNtpResponse = "DC_SetTimeWithNtpResponse";
				}
			}

			/// <summary>
			/// General has 13 pairs covering adapter version, client name, keep-alive, and adding,
			/// listing, starting and removing devices.
			/// </summary>
			public static class General
			{
				public static class Requests
				{
					public const string GetAdapterVersionRequest = "DC_GetAdapterVersionRequest";
					public const string GetDevicesOfAllClientsRequest = "DC_GetDevicesOfAllClientsRequest";
					public const string StartDevicesRequest = "DC_StartDevicesRequest";
					public const string GetClientNameRequest = "DC_GetClientNameRequest";
					public const string SetClientNameRequest = "DC_SetClientNameRequest";
					/// <summary>
					/// KeepAliveRequest, like every other caption, is only a name; nothing in this
					/// class sends it or sets an interval.
					/// </summary>
					public const string KeepAliveRequest = "DC_KeepAliveRequest";
					/// <summary>
					/// Adding a device has a plain and a "Quick" variant, as does removal below;
					/// the quick init names a card writer rather than a net writer.
					/// </summary>
					public const string AddNetWriterDeviceRequest = "DC_AddNetWriterDeviceRequest";
					public const string QuickInitCardWriterDeviceRequest = "DC_QuickInitCardWriterDeviceRequest";
					public const string GetDevicesRequest = "DC_GetDevicesRequest";
					public const string GetDeviceStatesRequest = "DC_GetDeviceStatesRequest";
					public const string RemoveDeviceRequest = "DC_RemoveDeviceRequest";
					public const string QuickRemoveDeviceRequest = "DC_QuickRemoveDeviceRequest";
					public const string TerminateAllDevicesRequest = "DC_TerminateAllDevicesRequest";
				}

				/// <summary>
				/// Same 13 stems as General.Requests in the same order, each ending in "Response".
				/// </summary>
				public static class Responses
				{
					public const string GetAdapterVersionResponse = "DC_GetAdapterVersionResponse";
					public const string GetDevicesOfAllClientsResponse = "DC_GetDevicesOfAllClientsResponse";
					public const string StartDevicesResponse = "DC_StartDevicesResponse";
					public const string GetClientNameResponse = "DC_GetClientNameResponse";
					public const string SetClientNameResponse = "DC_SetClientNameResponse";
					public const string KeepAliveResponse = "DC_KeepAliveResponse";
					public const string AddNetWriterDeviceResponse = "DC_AddNetWriterDeviceResponse";
					public const string QuickInitCardWriterDeviceResponse = "DC_QuickInitCardWriterDeviceResponse";
					public const string GetDevicesResponse = "DC_GetDevicesResponse";
					public const string GetDeviceStatesResponse = "DC_GetDeviceStatesResponse";
					public const string RemoveDeviceResponse = "DC_RemoveDeviceResponse";
					public const string QuickRemoveDeviceResponse = "DC_QuickRemoveDeviceResponse";
					/// <summary>
					/// The last caption in the file; a new DirectConnect message needs entries in
					/// both Requests and Responses to keep the pairing.
					/// </summary>
					public const string TerminateAllDevicesResponse = "DC_TerminateAllDevicesResponse";
				}
			}
		}
	}
}
