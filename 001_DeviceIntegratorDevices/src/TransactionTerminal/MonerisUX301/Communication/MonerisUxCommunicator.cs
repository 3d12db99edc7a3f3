/*
 * Exchanges one framed request and response with the UX301 over an open NetworkStream. Execute
 * drains stale input, writes the request, and then ReadStream collects bytes until a frame is
 * complete. If the terminal answered with a lone ACK, Execute waits 500 ms and reads once more for
 * the real reply. The chosen parser turns the bytes into a MonerisUxResponse, and an ACK is
 * written back after that. ReadStream and ReadByteAndAdd share a stxReceived flag by ref, which
 * decides which bytes are kept and when a frame ends.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;
using DeviceIntegrator.Devices.Utilities;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication
{
    [Dependency]
    public class MonerisUxCommunicator : IMonerisUxCommunicator
    {
        private readonly ITcpIpHelper _tcpIpHelper;

        public MonerisUxCommunicator(ITcpIpHelper tcpIpHelper)
        {
            _tcpIpHelper = tcpIpHelper;
        }

        /// <summary>
        /// A fresh TResponseParser is built through its parameterless constructor for each call.
        /// </summary>
        public MonerisUxResponse Execute<TResponseParser>(NetworkStream stream, byte[] message)
            where TResponseParser : IMonerisParser, new()
        {
            // Leftover bytes from an earlier exchange are drained first so they are not read as
            // the reply to this message.
            ClearInputBuffer(stream);
            var responseBuffer = SendMessage(stream, message);

            var parser = new TResponseParser();

            // A one-byte buffer is the ACK that ReadStream keeps when no frame followed it, so the
            // response frame is read in a second pass.
            if (responseBuffer.Count == 1)
            {
                Thread.Sleep(500);
                responseBuffer = ReadStream(stream);
            }

            var response = parser.Parse(responseBuffer);

            // The ACK is sent only after parsing succeeds, so a parser exception leaves the
            // response unacknowledged.
            SendAcknowledgement(stream);


            return response;
        }

        private void SendAcknowledgement(NetworkStream stream)
        {

            var ack = new[] { MonerisFrame.ACK };
            
            stream.Write(ack, 0, 1);
        }

        private List<byte> SendMessage(NetworkStream stream,  byte[] message)
        {
            _tcpIpHelper.EnsureStreamCanBeWritten(stream, 20);
            
            stream.Write(message, 0, message.Length);
            return ReadStream(stream);
        }

        /// <summary>
        /// Returns the last frame seen, from STX through the byte after its ETX, or [ACK] when an
        /// ACK came outside a frame after it; a NAK before any STX throws.
        /// </summary>
        private List<byte> ReadStream(NetworkStream stream)
        {
            _tcpIpHelper.EnsureStreamCanBeRead(stream, 500);
            
            var buffer = new List<byte>();
            var stxReceived = false;

            // Outside a frame, reading stops once no byte is waiting; inside one, it asks the
            // helper to wait once more before giving up.
            while (stream.DataAvailable || (stxReceived && WaitForMoreData(stream)))
            {
                var currentByte = ReadByteAndAdd(buffer, stream, ref stxReceived);

                if (currentByte == MonerisFrame.NAK && !stxReceived)
                {
                    throw new Exception("UX301 discarded initial message");
                }

                if (currentByte == MonerisFrame.ACK && !stxReceived)
                {
                    buffer.Clear();
                    buffer.Add(currentByte);
                }
                
                // Inside a frame only the byte after the body that the length gives is its ETX; a 3
                // in the length or the body is data.
                if (currentByte == MonerisFrame.ETX && (!stxReceived || buffer.Count > 3 && buffer.Count == 4 + ((buffer[1] << 8) | buffer[2])))
                {
                    // Takes the byte after ETX into the frame. For example, length bytes 0x00 0x05
                    // give a 5-byte body, so ETX is the 9th byte and the frame ends at 10 bytes.
                    ReadByteAndAdd(buffer, stream, ref stxReceived);

                    // After this, bytes are dropped again until a new STX clears the buffer and
                    // starts another frame.
                    stxReceived = false;
                }
            }

            return buffer;
        }

        private bool WaitForMoreData(NetworkStream stream)
        {
            _tcpIpHelper.EnsureStreamCanBeRead(stream, 500);
            return stream.DataAvailable;
        }

        /// <summary>
        /// An STX outside a frame resets the buffer, and only bytes read while inside a frame are
        /// stored.
        /// </summary>
        private byte ReadByteAndAdd(List<byte> buffer, NetworkStream stream, ref bool stxFound)
        {
            var currentByte = (byte)stream.ReadByte();

            if (currentByte == MonerisFrame.STX && !stxFound)
            {
                stxFound = true;
                buffer.Clear();
            }
            
            if (stxFound)
            {
                buffer.Add(currentByte);
            }

            return currentByte;
        }

        private void ClearInputBuffer(NetworkStream stream)
        {
            while (stream.DataAvailable)
            {
                stream.ReadByte();
            }
        }
    }
}
