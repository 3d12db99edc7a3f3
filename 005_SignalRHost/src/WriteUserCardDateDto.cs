/*
 * Card number with a required start and end date, both non-nullable.
 */
using System;

namespace SignalRHost
{
    public class WriteUserCardDateDto
    {
        public String CardNumber { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
