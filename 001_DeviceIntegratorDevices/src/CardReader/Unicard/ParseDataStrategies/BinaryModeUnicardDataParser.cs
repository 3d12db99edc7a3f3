using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using System;
using System.Linq;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

/// <summary>
/// Picked when UnicardMode is Binary; reads UnicardLength raw bytes and reads them as a
/// little-endian unsigned number.
/// </summary>
[Dependency]             /* Uwaga wybór strategii uzależniony jest od ustalonego w pliku konfiguracyjnym trybu. Jest to wyciągane przez _parserStrategies.First(x => x.IsStrategyUsed(_unicardReaderSettings.UnicardMode)) */
public sealed class BinaryModeUnicardDataParser : IUnicardDataParserStrategy
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IUnicardReaderSettings _settings;

    public BinaryModeUnicardDataParser(IUnicardReaderSettings settings)
    {
        _settings = settings;
    }
    public bool IsStrategyUsed(CodingMode mode)
    {
        return mode == CodingMode.Binary;                                                                            //Gdy OK zwracany jest ta sama strategia wraz z serial portem, tym wywoływana jest metoda odczytu i parsowania danych
}


    public string ParseData(ISerialPort port)         //Mostek pomiędzy usb a czytnikiem jest dostępny w trybie BIN->binary lub ASCII
    {
        // UnicardLength must be between 1 and 8: the bytes are copied into an 8-byte buffer, and a
        // larger value makes Array.Copy throw.
        byte[] inputData = new byte[_settings.UnicardLength];
        Array.Clear(inputData, 0, _settings.UnicardLength);

        var length = _settings.UnicardLength;

        // Read can return fewer bytes than requested, so the loop continues until exactly
        // UnicardLength bytes have been received.
        while (length > 0)
        {
            int read = port.Read(inputData, _settings.UnicardLength - length, length);
            length -= read;
        }

        var cardNumber = ConvertToUInt64(inputData);
        
        Logger.Info($"{nameof(BinaryModeUnicardDataParser)}. {nameof(ParseData)}:: Card number: {cardNumber}");

        string data = cardNumber.ToString();
        if (string.IsNullOrWhiteSpace(data))
        {
            return data;
        }

        // Padding here uses UnicardLength, the byte count, not UnicardLengthDecoded, so with 4
        // bytes the value 1234567 stays "1234567".
        data = data.PadLeft(_settings.UnicardLength, '0');

        Logger.Info($"{nameof(BinaryModeUnicardDataParser)}. {nameof(ParseData)}:: Card number decoded: {data}");
        return data;
    }

    /// <summary>
    /// The first input byte is the least significant one, so bytes 01 02 00 00 give 513.
    /// </summary>
    private ulong ConvertToUInt64(byte[] array)
    {
        var tempArray = new byte[8];
        Array.Clear(tempArray, 0, 8);
        Array.Copy(array, tempArray, _settings.UnicardLength);
        return BitConverter.ToUInt64(tempArray, 0);
    }


}
