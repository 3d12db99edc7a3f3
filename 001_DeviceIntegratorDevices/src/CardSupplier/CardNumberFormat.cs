/*
 * Card supplier number formats: hex or decimal, each plain or reversed.
 */
namespace DeviceIntegrator.Devices.CardSupplier;

public enum CardNumberFormat
{
    Hex,
    Decimal,
    ReversedHex,
    ReversedDecimal
}
