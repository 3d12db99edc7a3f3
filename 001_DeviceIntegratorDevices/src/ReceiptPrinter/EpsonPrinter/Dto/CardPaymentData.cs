/*
 * Holds a payment card's number and provider as serializable data. Empty() returns an instance
 * whose two values are both null.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class CardPaymentData
{
    public CardPaymentData()
    {
    }

    public CardPaymentData(string number, string provider)
    {
        Number = number;
        Provider = provider;
    }

    public static CardPaymentData Empty() => new CardPaymentData();

    [DataMember]
    public string Number { get; set; }
    [DataMember]
    public string Provider { get; set; }
}
