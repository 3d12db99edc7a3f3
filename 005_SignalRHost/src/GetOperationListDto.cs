/*
 * Optional date range and operation kind; each field may be null.
 */
using System;

namespace SignalRHost
{
    public class GetOperationListDto
    {
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public short? OperationKind { get; set; }
    }
}
