/*
 * Links a card and user to a locker by id and number, with names, an optional start date and an
 * optional validity end.
 */
using System;

namespace SignalRHost
{
    public class LockerAssigmentDto
    {
        public String CardNumber { get; set; }
        public Int64 LockerId { get; set; }
        public Int64 UserId { get; set; }
        public String UserFirstName { get; set; }
        public String UserLastName { get; set; }
        public String LockerNumber { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? ValidTo { get; set; }
    }
}
