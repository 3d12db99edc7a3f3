/*
 * Reads a fixed number of raw bytes from the port and decodes them as one unsigned big-endian
 * integer. The result is returned as a zero-padded decimal string.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using System;
using System.Linq;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

[Dependency]
public sealed class BinaryReversedModeUnicardDataParser : IUnicardDataParserStrategy
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IUnicardReaderSettings _settings;

    public BinaryReversedModeUnicardDataParser(IUnicardReaderSettings settings)
    {
        _settings = settings;
    }

    public bool IsStrategyUsed(CodingMode mode)
    {
        return mode == CodingMode.BinaryReversed;
    }

    public string ParseData(ISerialPort port)
    {
        byte[] inputData = new byte[_settings.UnicardLength];
        Array.Clear(inputData, 0, _settings.UnicardLength);

        var length = _settings.UnicardLength;

        // Read may return fewer bytes than asked for, so the loop continues at the next offset
        // until UnicardLength bytes are in.
        while (length > 0)
        {
            int read = port.Read(inputData, _settings.UnicardLength - length, length);
            length -= read;
        }
        // Reversing makes the first received byte the most significant one for BitConverter on a
        // little-endian machine. E.g. received 01 02 gives 0x0102 = 258, padded to "0000000258"
        // when UnicardLengthDecoded is 10. A UnicardLength above 8 makes the copy into the 8-byte
        // buffer throw.
        Array.Reverse(inputData);
        var tempArray = new byte[8];
        Array.Clear(tempArray, 0, 8);
        Array.Copy(inputData, tempArray, _settings.UnicardLength);
        var cardNumber = BitConverter.ToUInt64(tempArray, 0);
        Logger.Info($"{nameof(BinaryReversedModeUnicardDataParser)}.{nameof(ParseData)}:: Card number: {cardNumber}");

        string data = cardNumber.ToString();
        if (string.IsNullOrWhiteSpace(data))
        {
            return data;
        }

        data = data.PadLeft(_settings.UnicardLengthDecoded, '0');

        Logger.Info($"{nameof(BinaryReversedModeUnicardDataParser)}.{nameof(ParseData)}:: Card number decoded: {data}");
        return data;
    }
}
