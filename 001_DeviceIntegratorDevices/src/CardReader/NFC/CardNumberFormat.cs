/*
 * Ways to render an NFC card number: hex, decimal or reversed decimal.
 */
namespace DeviceIntegrator.Devices.CardReader.NFC;

public enum CardNumberFormat
{
    Hex,
    Decimal,
    ReverseDecimal
}
