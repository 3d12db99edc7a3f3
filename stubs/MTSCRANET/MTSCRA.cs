// Stand-in for MagTek's MTSCRANET driver: no reader is ever attached, so discovery finds none and nothing connects.
using MTLIB;

namespace MTSCRANET
{
    public delegate void DeviceListHandler(object sender, MTConnectionType connectionType, List<MTDeviceInformation> deviceList);
    public delegate void DeviceConnectionStateHandler(object sender, MTConnectionState state);
    public delegate void CardDataStateHandler(object sender, MTCardDataState state);
    public delegate void DataReceivedHandler(object sender, IMTCardData cardData);

    // The events below are only forwarded by the callers; their arguments are never read.
    public delegate void DeviceResponseHandler(object sender, byte[] data);
    public delegate void TransactionStatusHandler(object sender, byte[] data);
    public delegate void DisplayMessageRequestHandler(object sender, byte[] data);
    public delegate void UserSelectionRequestHandler(object sender, byte[] data);
    public delegate void ARQCReceivedHandler(object sender, byte[] data);
    public delegate void TransactionResultHandler(object sender, byte[] data);
    public delegate void EMVCommandResultHandler(object sender, byte[] data);
    public delegate void DeviceExtendedResponseHandler(object sender, byte[] data);
    public delegate void DeviceNotificationHandler(object sender, byte[] data);

    public class MTSCRA
    {
        private MTConnectionType _connectionType;
        private string _address;
        private string _deviceId;
        private MTConnectionState _state = MTConnectionState.Disconnected;

        public event DeviceListHandler OnDeviceList;
        public event DeviceConnectionStateHandler OnDeviceConnectionStateChanged;
        public event CardDataStateHandler OnCardDataState;
        public event DataReceivedHandler OnDataReceived;
        public event DeviceResponseHandler OnDeviceResponse;
        public event TransactionStatusHandler OnTransactionStatus;
        public event DisplayMessageRequestHandler OnDisplayMessageRequest;
        public event UserSelectionRequestHandler OnUserSelectionRequest;
        public event ARQCReceivedHandler OnARQCReceived;
        public event TransactionResultHandler OnTransactionResult;
        public event EMVCommandResultHandler OnEMVCommandResult;
        public event DeviceExtendedResponseHandler OnDeviceExtendedResponse;
        public event DeviceNotificationHandler OnDeviceNotification;

        public void setDeviceID(string deviceID) => _deviceId = deviceID;

        public void setConnectionType(MTConnectionType connectionType) => _connectionType = connectionType;

        public void setAddress(string address) => _address = address;

        public bool isDeviceConnected() => _state == MTConnectionState.Connected;

        public bool isDeviceEMV() => false;

        public bool isDeviceOEM() => false;

        /// <summary>Discovery finds no reader: OnDeviceList is raised with an empty list.</summary>
        public void requestDeviceList(MTConnectionType connectionType)
        {
            // Always raises an empty list at once; the MagTek driver lists the readers it
            // discovers.
            RaiseDeviceList(connectionType, new List<MTDeviceInformation>());
        }

        /// <summary>No reader answers at the address, so the state stays Disconnected.</summary>
        public void openDevice()
        {
            // Raises Disconnected without using the type, address or device id that were set; the
            // MagTek driver tries to open the reader.
            RaiseDeviceConnectionStateChanged(MTConnectionState.Disconnected);
        }

        public void closeDevice()
        {
            RaiseDeviceConnectionStateChanged(MTConnectionState.Disconnected);
        }

        private void RaiseDeviceList(MTConnectionType connectionType, List<MTDeviceInformation> deviceList)
            => OnDeviceList?.Invoke(this, connectionType, deviceList);

        private void RaiseDeviceConnectionStateChanged(MTConnectionState state)
        {
            _state = state;
            OnDeviceConnectionStateChanged?.Invoke(this, state);
        }
    }
}
