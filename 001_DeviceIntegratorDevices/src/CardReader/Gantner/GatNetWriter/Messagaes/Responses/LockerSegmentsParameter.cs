/*
 * Wraps the list of locker segments shared by read responses and write requests.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public class LockerSegmentsParameter
    {
        public List<LockerSegment> LockerSegments { get; set; }
    }
}
