/*
 * Unicard encodings: text, binary, Soyal and hex, some with EOL or reversed.
 */
namespace DeviceIntegrator.Devices.CardReader.Unicard;

public enum CodingMode
{
    Text,
    TextWithEOL,
    Binary,
    BinaryReversed,
    Soyal,
    HexWithEOL,
    HexWithEOLReversed
}
