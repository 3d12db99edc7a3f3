/*
 * One locker segment as read from or written to a card. InCardLockerSystem treats a LockerNumber
 * of 0 as no locker and clears lockers by writing 0. InCardEndDateSystem sets ValidTo on every
 * segment. All other fields are written back unchanged by both.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public class LockerSegment
    {
        /// <summary>
        /// Represent the segment into which the locker data is saved.
        /// </summary>
        public int SegmentId { get; set; }
        public bool IsValid { get; set; }
        public int Fid { get; set; }
        public int LockerNumber { get; set; }
        public int BatterInfo { get; set; }
        public int SubFid { get; set; }
        public int UseCount { get; set; }

        public int RentalLockerModeIndex { get; set; }
        public int CardType { get; set; }
        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }
        public DateTime FirstUse { get; set; }
        public DateTime LastUse { get; set; }
        public bool IsLocked { get; set; }
        public bool WasLocked { get; set; }
        public bool Disabled { get; set; }
        public bool CheckMaxUsingTimePeriod { get; set; }
    }
}
