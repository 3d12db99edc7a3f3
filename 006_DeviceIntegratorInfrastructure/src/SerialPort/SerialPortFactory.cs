/*
 * Creates SerialPortWrapper instances behind the ISerialPort interface, with one overload per
 * wrapper constructor, and lists the system's port names. Settings left out of an overload keep
 * the SerialPort defaults. None of the overloads opens the port; callers open it, for example
 * through TryOpen.
 */
using System.IO.Ports;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    [Dependency]
    public class SerialPortFactory : ISerialPortFactory
    {
        #region ISerialPortFactory implementation

        public string[] GetPortNames()
        {
            // Gives names in the same form that CreatePort takes.
            return System.IO.Ports.SerialPort.GetPortNames();
        }

        public ISerialPort CreatePort(string portName)
        {
            return new SerialPortWrapper(portName);
        }

        public ISerialPort CreatePort(string portName, int baudRate)
        {
            return new SerialPortWrapper(portName, baudRate);
        }

        public ISerialPort CreatePort(string portName, int baudRate, Parity parity)
        {
            return new SerialPortWrapper(portName, baudRate, parity);
        }

        public ISerialPort CreatePort(string portName, int baudRate, Parity parity, int dataBits)
        {
            return new SerialPortWrapper(portName, baudRate, parity, dataBits);
        }

        public ISerialPort CreatePort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            return new SerialPortWrapper(portName, baudRate, parity, dataBits, stopBits);
        }
        #endregion
    }
}
