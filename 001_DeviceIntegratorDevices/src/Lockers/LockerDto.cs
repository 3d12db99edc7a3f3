/*
 * Mutable locker record. OperationId, UserId and DateTo are nullable, so they can stay unset when
 * they have no value.
 */
using System;

namespace DeviceIntegrator.Devices.Lockers
{
    public class LockerDto
    {
        public long LockerId { get; set; }
        public long? OperationId { get; set; }
        public string CardNumber { get; set; }
        public string LockerNumber { get; set; }
        public long? UserId { get; set; }
        public DateTime? DateTo { get; set; }
        public bool AllowedForRent { get; set; }
    }
}
