using System.IO.Ports;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    public interface ISerialPortFactory
    {
        /// <summary>
        /// Every overload needs portName; the longer ones add line settings.
        /// </summary>
        ISerialPort CreatePort(string portName);

        ISerialPort CreatePort(string portName, int baudRate);

        ISerialPort CreatePort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits);
    }
}
