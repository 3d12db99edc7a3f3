/*
 * Treats a primary payment as a card charge only when it is Card, and a secondary payment when it
 * is Card or Online.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

public static class PaymentTypeExtensions
{
    public static bool HasCardBeenCharged(this PaymentType payment) => payment == PaymentType.Card;
    public static bool HasCardBeenCharged(this SecondaryPaymentType payment) => payment == SecondaryPaymentType.Card || payment == SecondaryPaymentType.Online;
}
