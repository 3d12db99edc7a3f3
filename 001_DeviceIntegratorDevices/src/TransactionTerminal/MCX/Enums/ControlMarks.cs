/*
 * ASCII control character codes as enum values, each with a System.ComponentModel Description that
 * spells out its name. The Description is attribute metadata, read through reflection rather than
 * by casting the value.
 */
using System.ComponentModel;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public enum ControlMarks
    {
        [Description("Start of text")]
        STX = 0x02,
        [Description("End of text")]
        ETX = 0x03,
        [Description("End of transmission")]
        EOT = 0x04,
        [Description("Enquiry")]
        ENQ = 0x05,
        [Description("Acknowledge (positive)")]
        ACK = 0x06,
        [Description("Acknowledge (negative)")]
        NAK = 0x15,
        [Description("Synchronize")]
        SYN = 0x06,
        [Description("Field separator")]
        FS = 0x1C
    }
}
