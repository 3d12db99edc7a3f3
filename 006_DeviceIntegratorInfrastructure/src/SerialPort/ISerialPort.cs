using System;
using System.IO.Ports;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    /// <summary>
    /// The serial port members the devices and the monitor use; SerialPortWrapper takes them from System.IO.Ports.SerialPort.
    /// </summary>
    public interface ISerialPort : IDisposable
    {
        event SerialDataReceivedEventHandler DataReceived;

        event SerialErrorReceivedEventHandler ErrorReceived;

        string PortName { get; set; }

        bool IsOpen { get; }

        int BytesToRead { get; }

        /// <summary>
        /// ReadTimeout and WriteTimeout are in milliseconds, as on System.IO.Ports.SerialPort.
        /// </summary>
        int ReadTimeout { get; set; }

        int WriteTimeout { get; set; }

        Handshake Handshake { get; set; }

        int ReadBufferSize { get; set; }

        int WriteBufferSize { get; set; }

        void Open();

        void Close();

        bool TryOpen();

        bool TryClose();

        void Flush();

        int Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// The char overload reads decoded characters; the byte overload reads raw bytes.
        /// </summary>
        int Read(char[] buffer, int offset, int count);

        int ReadByte();

        string ReadExisting();

        string ReadLine();

        string ReadTo(string value);

        void Write(byte[] command);

        void Write(byte[] buffer, int offset, int count);

        void WriteLine(string text);

        /// <summary>
        /// Unlike the other members, Dump has no counterpart on System.IO.Ports.SerialPort.
        /// </summary>
        string Dump();
    }
}
