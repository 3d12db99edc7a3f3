using MTLIB;
using MTSCRANET;

namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag
{
    /// <summary>
    /// The MTSCRA members the wrapper uses, implemented by DynamagDriver.
    /// </summary>
    public interface IDynamagDriver
    {
        /// <summary>
        /// Lower-case method names below keep the MTSCRA spelling as they stand, so calls read the
        /// same as against that library.
        /// </summary>
        event DeviceListHandler OnDeviceList;
        event DeviceConnectionStateHandler OnDeviceConnectionStateChanged;
        event CardDataStateHandler OnCardDataState;
        event DataReceivedHandler OnDataReceived;
        event DeviceResponseHandler OnDeviceResponse;
        event TransactionStatusHandler OnTransactionStatus;
        event DisplayMessageRequestHandler OnDisplayMessageRequest;
        event UserSelectionRequestHandler OnUserSelectionRequest;
        event ARQCReceivedHandler OnARQCReceived;
        event TransactionResultHandler OnTransactionResult;
        event EMVCommandResultHandler OnEMVCommandResult;
        event DeviceExtendedResponseHandler OnDeviceExtendedResponse;
        event DeviceNotificationHandler OnDeviceNotification;

        /// <summary>
        /// Takes the device ID as text; it is not checked here.
        /// </summary>
        void setDeviceID(string deviceID);
        bool isDeviceEMV();
        bool isDeviceOEM();
        bool isDeviceConnected();
        void requestDeviceList(MTConnectionType connectionType);
        void setConnectionType(MTConnectionType connectionType);
        void setAddress(string address);
        void openDevice();
        void closeDevice();
    }
}
