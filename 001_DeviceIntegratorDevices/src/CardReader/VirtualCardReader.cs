/*
 * Hardware-free card reader for system testing and debugging. DoAction builds a scan result from
 * its first two arguments and broadcasts it to every connected SignalR client. The Gantner members
 * work on one in-memory locker record, which ReadLockerInformation returns and WriteLockerInfo
 * overwrites field by field. The nested VirtualChannel answers every call with success, zero or an
 * empty value, and never raises its events.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.CardReader.Common;
using DeviceIntegrator.Devices.CardReader.Gantner;
using DeviceIntegrator.Devices.CardReader.Gantner.Channels;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using System;

namespace DeviceIntegrator.Devices.CardReader
{
    //For Test purpose only
    /// <summary>
    /// Card reader that can be used for system testing and debugging purposes
    /// </summary>
    [Device(DeviceKind.CardReader, "VirtualCardReader", "Virtual card reader")]
    public class VirtualCardReader : ICardReader, IGantnerCardReader, IVirtualDevice
    {
        private readonly IHubContext _hubContext;
        private readonly VirtualLockerInfo _lockerInfo;

        public VirtualCardReader(IHubContext hubContext)
        {
            _hubContext = hubContext;
            // Starts with locker one free, with number 0, expiring at today's local midnight; the
            // locker-two fields are not set here.
            _lockerInfo = new VirtualLockerInfo { LockerOneNumber = 0, LockerOneInUse = false, ExpiryDate = DateTime.Now.Date };

        }
        public DeviceKind Kind => DeviceKind.CardReader;
        public string Name => nameof(VirtualCardReader);

        public bool Initialize()
        {
            return true;
        }

        public void Dispose()
        {
        }

        public void DoOnCardScan(bool isSuccess)
        {
        }

        public object DoAction(params object[] args)
        {
            // args[0] becomes the card number and args[1] the expiry date through ToString. Fewer
            // than two arguments throws IndexOutOfRangeException, and a null entry throws
            // NullReferenceException.
            var result = new
            {
                CardNumber = args[0].ToString(),
                ExpiryDate = args[1].ToString()
            };
            // The send is started but not awaited, so the method returns null before delivery
            // completes; the result reaches callers only through the hub. The literal matches
            // BaseCardReader's SendCardScanResultHubMethod.
            _hubContext.Clients.All.SendAsync("sendCardScanResult", result);
            return null;
        }

        // Gantner section

        public LockerInfo ReadLockerInformation()
        {
            // Returns the held instance itself, so a caller that changes it also changes what
            // later reads return.
            return _lockerInfo;
        }

        public string GetLastErrorCode()
        {
            return string.Empty;
        }

        public string GetCardNumber()
        {
            // Always the same fixed number, unrelated to DoAction's arguments or any locker data.
            return "123456";
        }

        /// <summary>
        /// Copies each field into the held record instead of keeping the argument, so the caller's
        /// object stays separate. A null argument throws NullReferenceException; otherwise this
        /// always reports success.
        /// </summary>
        public bool WriteLockerInfo(LockerInfo lockerInformation)
        {
            _lockerInfo.LockerOneInUse = lockerInformation.LockerOneInUse;
            _lockerInfo.LockerOneNumber = lockerInformation.LockerOneNumber;
            _lockerInfo.LockerTwoInUse = lockerInformation.LockerTwoInUse;
            _lockerInfo.LockerTwoNumber = lockerInformation.LockerTwoNumber;
            _lockerInfo.ExpiryDate = lockerInformation.ExpiryDate;
            return true;
        }

        /// <summary>
        /// A new VirtualChannel is created on every access, so handlers attached to one instance's
        /// events are not attached to the next.
        /// </summary>
        public IGantnerChannel Channel => new VirtualChannel();

        public class VirtualLockerInfo : LockerInfo
        {
            /// <summary>
            /// Serializes to an empty array whatever the field values are.
            /// </summary>
            public override byte[] ToByteArray()
            {
                return new byte[0];
            }
        }

        public class VirtualChannel : IGantnerChannel
        {
            public bool IsActive => true;
            public int AutoScanInterval => 0;
            public event Action<ChannelCardDetectedEventArgs> CardDetected;
            public event Action Opened;

            public bool OpenDevice()
            {
                return true;
            }

            public void CloseDevice()
            {
            }

            public bool ResetDevice()
            {
                return true;
            }

            public void WriteEndDate(DateTime endDate)
            {

            }

            public void SynchronizeEndDate(string cardNumber, DateTime startDate, DateTime endDate)
            {

            }

            public void ClearLockerNumber()
            {
            }

            public string GetLockerNumber(string cardNumber)
            {
                return string.Empty;
            }

            public bool WriteLockerInfo(LockerInfo li)
            {
                // Discards the argument and reports success.
                return true;
            }

            public LockerInfo GetLockerInfo()
            {
                // Returns a fresh record, not the reader's _lockerInfo, so values written through
                // the reader's WriteLockerInfo are not visible here.
                return new VirtualLockerInfo();
            }

            public void SignalAsync(params SignalParameter[] parameters)
            {
            }

            public string GetCardUniqueNumber()
            {
                return string.Empty;
            }

            public void EnableAutoScan()
            {
            }

            public void DisableAutoScan()
            {
            }

            public void SetAutoScanInterval(int interval)
            {
            }

            public string GetLastErrorCode()
            {
                return string.Empty;
            }

            public string GetLastErrorDescription()
            {
                return string.Empty;
            }

            public void ClearLastErrorCode()
            {

            }

            public void Dispose()
            {
            }

            public void Init() { }
        }
    }
}
