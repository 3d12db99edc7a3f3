/*
 * Promag card number formats: hex or decimal, each plain or reversed.
 */
namespace DeviceIntegrator.Devices.CardReader.Promag;

public enum CardType
{
    Hex,
    Decimal,
    ReversedHex,
    ReversedDecimal,
}
