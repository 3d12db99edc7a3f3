/*
 * Exposes a card-reader library class through the IDynamagDriver interface, so callers can hold an
 * interface reference instead of the concrete MTSCRA type. The class inherits MTSCRA and
 * implements every interface member explicitly. Each method call and each event subscription made
 * through an IDynamagDriver reference is therefore passed straight to the matching inherited base
 * member. No state of its own is kept: handlers live in the base class's events, and any raising
 * of those events happens there.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using MTSCRANET;

namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag
{
    [Dependency]
    public sealed class DynamagDriver : MTSCRA, IDynamagDriver
    {
        /// <summary>
        /// The device identifier goes unchanged to the inherited library method. Nothing is
        /// validated or stored here, so whatever the base accepts or rejects is what the caller
        /// gets.
        /// </summary>
        void IDynamagDriver.setDeviceID(string deviceID)
        {
            base.setDeviceID(deviceID);
        }

        /// <summary>
        /// Both capability queries return whatever the base class reports at the time of the call.
        /// Nothing is cached, so each call asks the library again.
        /// </summary>
        bool IDynamagDriver.isDeviceEMV()
        {
            return base.isDeviceEMV();
        }

        bool IDynamagDriver.isDeviceOEM()
        {
            return base.isDeviceOEM();
        }

        /// <summary>
        /// Every event accessor pair in this class follows one pattern: add and remove hand the
        /// delegate to the same-named base event. A handler subscribed through the interface is
        /// therefore the very handler the base class invokes, and unsubscribing through the
        /// interface detaches it from the base.
        /// </summary>
        event DeviceListHandler IDynamagDriver.OnDeviceList
        {
            add
            {
                base.OnDeviceList += value;
            }
            remove
            {
                base.OnDeviceList -= value;
            }
        }

        event DeviceConnectionStateHandler IDynamagDriver.OnDeviceConnectionStateChanged
        {
            add
            {
                base.OnDeviceConnectionStateChanged += value;
            }
            remove
            {
                base.OnDeviceConnectionStateChanged -= value;
            }
        }

        /// <summary>
        /// Adding an event to IDynamagDriver needs its own explicit add/remove pair mapped to the
        /// matching base event here. An explicit interface event must declare both accessors, so
        /// the class will not compile until the pair is added.
        /// </summary>
        event CardDataStateHandler IDynamagDriver.OnCardDataState
        {
            add
            {
                base.OnCardDataState += value;
            }
            remove
            {
                base.OnCardDataState -= value;
            }
        }

        event DataReceivedHandler IDynamagDriver.OnDataReceived
        {
            add
            {
                base.OnDataReceived += value;
            }
            remove
            {
                base.OnDataReceived -= value;
            }
        }

        event DeviceResponseHandler IDynamagDriver.OnDeviceResponse
        {
            add
            {
                base.OnDeviceResponse += value;
            }
            remove
            {
                base.OnDeviceResponse -= value;
            }
        }

        event TransactionStatusHandler IDynamagDriver.OnTransactionStatus
        {
            add
            {
                base.OnTransactionStatus += value;
            }
            remove
            {
                base.OnTransactionStatus -= value;
            }
        }

        event DisplayMessageRequestHandler IDynamagDriver.OnDisplayMessageRequest
        {
            add
            {
                base.OnDisplayMessageRequest += value;
            }
            remove
            {
                base.OnDisplayMessageRequest -= value;
            }
        }

        event UserSelectionRequestHandler IDynamagDriver.OnUserSelectionRequest
        {
            add
            {
                base.OnUserSelectionRequest += value;
            }
            remove
            {
                base.OnUserSelectionRequest -= value;
            }
        }

        event ARQCReceivedHandler IDynamagDriver.OnARQCReceived
        {
            add
            {
                base.OnARQCReceived += value;
            }
            remove
            {
                base.OnARQCReceived -= value;
            }
        }

        event TransactionResultHandler IDynamagDriver.OnTransactionResult
        {
            add
            {
                base.OnTransactionResult += value;
            }
            remove
            {
                base.OnTransactionResult -= value;
            }
        }

        event EMVCommandResultHandler IDynamagDriver.OnEMVCommandResult
        {
            add
            {
                base.OnEMVCommandResult += value;
            }
            remove
            {
                base.OnEMVCommandResult -= value;
            }
        }

        event DeviceExtendedResponseHandler IDynamagDriver.OnDeviceExtendedResponse
        {
            add
            {
                base.OnDeviceExtendedResponse += value;
            }
            remove
            {
                base.OnDeviceExtendedResponse -= value;
            }
        }

        event DeviceNotificationHandler IDynamagDriver.OnDeviceNotification
        {
            add
            {
                base.OnDeviceNotification += value;
            }
            remove
            {
                base.OnDeviceNotification -= value;
            }
        }
    }
}
