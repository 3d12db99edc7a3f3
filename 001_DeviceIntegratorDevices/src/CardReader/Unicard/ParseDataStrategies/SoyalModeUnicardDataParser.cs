/*
 * Reads a decimal number line and takes hex digits 4–5 and 6–9 of its ten-digit hex form. It joins
 * them as three plus five decimal digits.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using System;
using System.Globalization;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

[Dependency]
public sealed class SoyalModeUnicardDataParser : IUnicardDataParserStrategy
{
    public bool IsStrategyUsed(CodingMode mode)
    {
        return mode == CodingMode.Soyal;
    }

    public string ParseData(ISerialPort port)
    {
        string data = port.ReadLine().TrimEnd();
        
        if (!long.TryParse(data, out var value))
        {
            throw new ArgumentException($"{nameof(SoyalModeUnicardDataParser)}{nameof(ParseData)}:: Invalid data readed!");
        }

        // E.g. 1193046 is "0000123456", giving 0x12 = 18 and 0x3456 = 13398, so "01813398".
        // Offsets count from the left, so this holds only for values of at most ten hex digits.
        string hexRepresentation = value.ToString("X10");

        int part1 = int.Parse(hexRepresentation.Substring(4, 2), NumberStyles.HexNumber);
        int part2 = int.Parse(hexRepresentation.Substring(6, 4), NumberStyles.HexNumber);

        return part1.ToString().PadLeft(3, '0') + part2.ToString().PadLeft(5, '0');
    }
}
