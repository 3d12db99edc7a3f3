/*
 * Data-contract enum of three basic payment kinds, serialized through EnumMember.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
    [DataContract]
    public enum PaymentType
    {
        [EnumMember]
        Cash, 
        [EnumMember]
        Card, 
        [EnumMember]
        Other
    }
}
