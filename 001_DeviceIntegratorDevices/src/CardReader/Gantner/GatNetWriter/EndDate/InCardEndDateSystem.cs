/*
 * Sets the "valid to" date stored on a card. It reads the card's locker segments through the read
 * handler, stamps the new date on each segment and writes the whole list back through the write
 * handler. SynchronizeEndDate passes only the device id and end date on to WriteEndDate; it does
 * not use the card number or start date. The read has to come before the write so that every other
 * segment field is sent back as it was read.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Quaratro.Common.Logs;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.EndDate
{
    [Dependency]
    public class InCardEndDateSystem : IEndDateSystem
    {
        private readonly IActionHandler<ReadLockerInfoRequest, ReadLockerInfoResponse> _readCardHandler;
        private readonly IActionHandler<WriteLockerInfoRequest, WriteLockerInfoResponse> _writeCardHandler;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public bool IsOnline => false;

        public InCardEndDateSystem(IActionHandler<WriteLockerInfoRequest, WriteLockerInfoResponse> writeCardHandler, IActionHandler<ReadLockerInfoRequest, ReadLockerInfoResponse> readCardHandler)
        {
            _writeCardHandler = writeCardHandler;
            _readCardHandler = readCardHandler;
        }

        public void SynchronizeEndDate(string uniqueDeviceId, string cardNumber, DateTime startDate, DateTime endDate)
        {
            WriteEndDate(uniqueDeviceId, endDate);
        }

        public void WriteEndDate(string uniqueDeviceId, DateTime endDate)
        {
            Logger.Info("Reading card data '{0}'", uniqueDeviceId);

            var readResponse = _readCardHandler.Handle(new ReadLockerInfoRequest(uniqueDeviceId));
            // A null read response does not stop the update. Only a non-null response that reports
            // failure does, and in that case nothing is written.
            if (readResponse != null && !readResponse.RequestStatus.Successful)
            {
                Logger.Error("Failed to read card {0}. Response: {1}", uniqueDeviceId, readResponse.Dump());
                return;
            }

            // If the response, its Parameters or its segment list is null, two default segments
            // are written instead. Such a card ends up with two segments whose only set field is
            // ValidTo.
            var segments = readResponse?.Parameters?.LockerSegments ?? new List<LockerSegment>
                {
                    new LockerSegment(), 
                    new LockerSegment()
                };

            foreach (var segment in segments)
            {
                segment.ValidTo = endDate;
            }

            Logger.Info("Setting card 'valid to' date to {0}", endDate.ToString("yyyy-MM-dd HH:mm:ss"));
            var response = _writeCardHandler.Handle(new WriteLockerInfoRequest(uniqueDeviceId, new LockerSegmentsParameter{LockerSegments = segments}));

            // A failed write is reported only through the log. No exception is thrown, and the
            // method returns normally in both cases.
            if (!response.RequestStatus.Successful)
            {
                Logger.Error("Failed to update the 'valid to' date to {0} on card {1}. Respone: {2}",
                             endDate, uniqueDeviceId, response.Dump());
                
                return;
            }

            Logger.Info("Finished updating the 'valid to' date");
        }
    }
}
