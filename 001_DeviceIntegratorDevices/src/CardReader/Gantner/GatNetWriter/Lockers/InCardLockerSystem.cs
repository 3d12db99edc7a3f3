/*
 * Reads and clears locker numbers that are kept in the locker segments on the card itself, using
 * the same read/write handler pair as the end date code. GetLockerNumber reads the segments and
 * reports the first non-zero locker number. ClearLockerNumber reads them, zeroes every locker
 * number and writes the full list back, so all other segment fields are kept as read. Both methods
 * address the card only through the device id.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Lockers
{
    [Dependency]
    public class InCardLockerSystem: ILockerSystem
    {
        private readonly IActionHandler<ReadLockerInfoRequest, ReadLockerInfoResponse> _readCardHandler;
        private readonly IActionHandler<WriteLockerInfoRequest, WriteLockerInfoResponse> _writeCardHandler;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public bool IsOnline => false;

        public InCardLockerSystem(IActionHandler<ReadLockerInfoRequest, ReadLockerInfoResponse> readCardHandler, IActionHandler<WriteLockerInfoRequest, WriteLockerInfoResponse> writeCardHandler)
        {
            _readCardHandler = readCardHandler;
            _writeCardHandler = writeCardHandler;
        }

        /// <summary>
        /// Reads the locker number from the card
        /// </summary>
        /// <param name="uniqueDeviceId"></param>
        /// <param name="cardNumber"></param>
        /// <returns>locker number</returns>
        public string GetLockerNumber(string uniqueDeviceId, string cardNumber)
        {
            // The card number argument is not used; the card read is the one at the device named
            // by uniqueDeviceId.
            ReadLockerInfoResponse readLockerInfo = _readCardHandler.Handle(new ReadLockerInfoRequest(uniqueDeviceId));

            string lockerNumber = string.Empty;
            // A failed read gives an empty string rather than an error.
            if (readLockerInfo.RequestStatus.Successful)
            {
                foreach (LockerSegment segment in readLockerInfo.Parameters.LockerSegments)
                {
                    // Zero means no locker, and the first segment with a non-zero number wins. For
                    // example, segments holding 0, 42 and 17 give "42".
                    if (segment.LockerNumber != 0)
                    {
                        lockerNumber = segment.LockerNumber.ToString();
                        break;
                    }
                }
            }

            return lockerNumber;
        }

        public void ClearLockerNumber(string uniqueDeviceId)
        {
            ReadLockerInfoResponse readLockerInfo = _readCardHandler.Handle(new ReadLockerInfoRequest(uniqueDeviceId));

            // Nothing is written when the read fails or returns no segment list.
            if (!readLockerInfo.RequestStatus.Successful) return;

            if (readLockerInfo.Parameters?.LockerSegments != null)
            {
                foreach (var segment in readLockerInfo.Parameters.LockerSegments)
                {
                    segment.LockerNumber = 0;
                }

                // The segments sent back are the same objects just read, with only LockerNumber
                // changed.
                _writeCardHandler.Handle(new WriteLockerInfoRequest(uniqueDeviceId, new LockerSegmentsParameter { LockerSegments = readLockerInfo.Parameters.LockerSegments }));
            }
        }
    }
}
