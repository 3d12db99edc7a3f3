/*
 * Describes one receipt payment: its amount, method name, and primary and secondary types. The
 * extension reports a card charge when either type indicates one.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class PaymentValue
{
    public PaymentValue(decimal value, string method, PaymentType type, SecondaryPaymentType secondaryType)
    {
        // A null method becomes an empty string, so this constructor never leaves MethodName null.
        MethodName = method ?? string.Empty;
        Value = value;
        Type = type;
        IsMethodNameProvided = !string.IsNullOrWhiteSpace(MethodName);
        SecondaryType = secondaryType;
    }

    public PaymentValue()
    {
    }

    [DataMember]
    public PaymentType Type { get; set; }
    [DataMember]
    public string MethodName { get; set; }
    [DataMember]
    public decimal Value { get; set; }
    [DataMember]
    public bool IsMethodNameProvided { get; set; }
    /// <summary>
    /// This property is excluded from serialization and has no setter, so a deserialized instance
    /// holds the enum's default value.
    /// </summary>
    [IgnoreDataMember]
    public SecondaryPaymentType SecondaryType { get; }
}

public static class PaymentValueExtensions
{
    public static bool HasCardBeenCharged(this PaymentValue payment) => payment.Type.HasCardBeenCharged() || payment.SecondaryType.HasCardBeenCharged();
}
