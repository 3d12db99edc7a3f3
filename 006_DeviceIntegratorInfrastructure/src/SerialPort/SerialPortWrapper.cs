/*
 * Extends the framework SerialPort with the ISerialPort helpers: a logged byte write, open and
 * close calls that return false instead of throwing, a buffer flush and a settings dump for logs.
 * The constructors pass their arguments straight to the matching SerialPort constructors.
 */
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using LogManager = NLog.LogManager;
using Logger = NLog.Logger;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    public class SerialPortWrapper : System.IO.Ports.SerialPort, ISerialPort
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public SerialPortWrapper(string portName)
            : base(portName)
        {
        }

        public SerialPortWrapper(string portName, int baudRate)
            : base(portName, baudRate)
        {
        }

        public SerialPortWrapper(string portName, int baudRate, Parity parity)
            : base(portName, baudRate, parity)
        {
        }

        public SerialPortWrapper(string portName, int baudRate, Parity parity, int dataBits)
            : base(portName, baudRate, parity, dataBits)
        {
        }

        public SerialPortWrapper(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
            : base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        public void Write(byte[] command)
        {
            // Logs the bytes as hex without dashes, for example {0x02, 0x1B} as "021B". A null
            // command throws from BitConverter.ToString before anything is written.
            Logger.Debug("Sending command 0x{0} to serial port {1}", BitConverter.ToString(command).Replace("-", ""), PortName);
            Write(command, 0, command.Length);
        }

        public bool TryOpen()
        {
            try
            {
                // Any exception, such as the port already being open or in use elsewhere, is
                // logged with the port settings and turned into false.
                Open();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Faield to open connection to {0}", Dump());
                return false;
            }
        }

        public bool TryClose()
        {
            try
            {
                // As with opening, a failure is logged with the settings and reported as false.
                Close();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Faield to close connection to {0}", Dump());
                return false;
            }
        }

        public void Flush()
        {
            // Discarding buffers on a closed port throws, so a closed port is left alone.
            if (!IsOpen)
            {
                return;
            }

            // Drops unread input and unsent output, then flushes the underlying stream.
            DiscardInBuffer();
            DiscardOutBuffer();
            BaseStream.Flush();
        }

        public string Dump()
        {
            return new { PortName, BaudRate, Parity, DataBits, StopBits }.Dump();
        }
    }
}
