/*
 * Reads a card number, as a string, from the given serial port.
 */
using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.CardReader.Promag;

public interface IPromagDataParser
{
    string ReadCardNumber(ISerialPort serialPort);
}
