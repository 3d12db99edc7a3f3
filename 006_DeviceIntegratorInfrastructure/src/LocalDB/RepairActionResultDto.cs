/*
 * Plain data holder for a parameter, print time, printer serial number and confirmation flag.
 */
using System;

namespace DeviceIntegrator.Infrastructure.LocalDB;

public class RepairActionResultDto
{
    public string Param2 { get; set; }
    public DateTime PrintTime { get; set; }
    public string PrinterSerialNumber { get; set; }
    public bool Confirmed { get; set; }
}
