/*
 * Drives a VX520 over a serial port. ConnectViaSerialPort opens the port at 9600 baud, even
 * parity, 7 data bits and one stop bit. MakeTransaction validates the input, sends the start
 * frame, waits for an ACK byte, reads a fixed-length response, parses it and sends ACK back. The
 * port and its id are shared by every call. MakeTransaction expects the port to be open already,
 * and IsConnected reopens it with the last id when it is closed. A short read timeout applies only
 * while waiting for ACK, and the long one applies otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using FluentAssertions;
using FluentAssertions.Execution;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    [Dependency]
    public class VX520Terminal : IVX520Terminal
    {
        private readonly ISerialPortFactory _serialPortFactory;
        private readonly IVX520TransactionDataValidator _validator;
        private ISerialPort serialPort;
        /// <summary>
        /// This is remembered so ReconnectIfNecessary can reopen the same port; it stays null until
        /// the first connect.
        /// </summary>
        private string serialPortId;
        /// <summary>
        /// The ACK timeout is much shorter than the response timeout, because the terminal answers
        /// with ACK right away but may take a long time to send the result.
        /// </summary>
        private const int ACK_READ_TIMEOUT = 3000;
        private const int READ_TIMEOUT = 180000;
        private const int WRITE_TIMEOUT = 1000;

        public VX520Terminal(ISerialPortFactory serialPortFactory, IVX520TransactionDataValidator validator)
        {
            _serialPortFactory = serialPortFactory;
            _validator = validator;
        }

        public bool ConnectViaSerialPort(string port)
        {
            try
            {
                serialPortId = port;
                serialPort = _serialPortFactory.CreatePort(serialPortId, 9600, Parity.Even, 7, StopBits.One);
                serialPort.ReadTimeout = READ_TIMEOUT;
                serialPort.WriteTimeout = WRITE_TIMEOUT;
                serialPort.Open();
                serialPort.Flush();
                return serialPort.IsOpen;
            }
            catch (Exception ex)
            {
                // Every failure, including a bad port id or a failed open, is rethrown as
                // VX520TerminalConnectionProblem carrying the port and the cause.
                throw new VX520TerminalConnectionProblem(port, ex);
            }
        }

        public bool IsConnected
        {
            get
            {
                // Reading this property can try to reconnect, and if that fails the connection
                // exception escapes the getter instead of it returning false.
                ReconnectIfNecessary();
                return serialPort?.IsOpen ?? false;
            }
        }

        private void ReconnectIfNecessary()
        {
            if (serialPort is null || !serialPort.IsOpen)
            {
                ConnectViaSerialPort(serialPortId);
            }
        }

        public VX520TransactionResult MakeTransaction(decimal amount, string currencyCode)
        {
            // Validate throws for a bad currency length or amount before any byte is written to
            // the port.
            _validator.Validate(amount, currencyCode);
            SendStartTransactionFrame(amount, currencyCode);
            return GetAndParseResponse();
        }

        private void SendStartTransactionFrame(decimal amount, string currencyCode)
        {
            List<byte> frame = new VX520StartTransactionFrameBuilder().Create(amount, currencyCode);
            SendFrame(frame);
        }

        private VX520TransactionResult GetAndParseResponse()
        {
            // This blocks until exactly FRAME_LENGTH (30) bytes have arrived.
            var response = CollectResponse(VX520TransactionResponseFrameParser.FRAME_LENGTH);
            VX520TransactionResponseFrameParser parser = new VX520TransactionResponseFrameParser();
            VX520TransactionResult transactionResult = parser.Parse(response);
            // ACK is sent only after parsing succeeds; a parse exception skips it and propagates.
            SendAcknowledgement();
            return transactionResult;
        }

        private List<byte> CollectResponse(int length)
        {
            try
            {
                List<byte> frame = new List<byte>();
                // Each ReadByte waits up to the long read timeout, so a silent terminal holds this
                // loop until a read times out.
                while (frame.Count < length)
                {
                    int readByte = serialPort.ReadByte();
                    frame.Add((byte)readByte);
                }
                return frame;
            }
            catch (Exception)
            {
                // On any read error the port is flushed and the original exception is rethrown
                // unchanged.
                serialPort.Flush();
                throw;
            }
        }

        /// <summary>
        /// A non-ACK reply raises AssertionFailedException. It is caught here, the port is flushed,
        /// and the exception is passed on to the caller.
        /// </summary>
        private void SendFrame(List<byte> frame)
        {
            try
            {
                serialPort.Write(frame.ToArray());
                WaitForAcknowledgment();
            }
            catch (AssertionFailedException)
            {
                serialPort.Flush();
                throw;
            }
        }

        private void SendAcknowledgement()
        {
            serialPort.Write(new byte[] {VX520Frame.ACK});
        }

        private void WaitForAcknowledgment()
        {
            // The short timeout is used only for this one read, and finally restores the long one
            // even if the read times out or the check fails.
            serialPort.ReadTimeout = ACK_READ_TIMEOUT;
            try
            {
                int readByte = serialPort.ReadByte();
                // Exceptions other than AssertionFailedException, such as a read timeout, pass
                // through SendFrame's catch and so skip its flush.
                readByte.Should().Be(VX520Frame.ACK);
            }
            finally
            {
                serialPort.ReadTimeout = READ_TIMEOUT;
            }
        }

        public void Dispose()
        {
            serialPort?.Close();
            // Both calls do nothing when no port was ever created.
            serialPort?.Dispose();
        }
    }
}
