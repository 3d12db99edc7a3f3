/*
 * Data-contract enum of ten payment kinds. Cash and Card have the same numbers as in PaymentType,
 * but Other does not, so casting PaymentType.Other (2) by number gives Mixed.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
    [DataContract]
    public enum SecondaryPaymentType
    {
        [EnumMember]
        Cash,
        [EnumMember]
        Card,
        [EnumMember]
        Mixed,
        [EnumMember]
        Other,
        [EnumMember]
        Check,
        [EnumMember]
        Bon,
        [EnumMember]
        MoneyTransfer,
        [EnumMember]
        Custom,
        [EnumMember]
        Online,
        [EnumMember]
        Debit
    }
}
