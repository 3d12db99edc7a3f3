/*
 * Shared framing helpers for the terminal command classes. ReadMessage collects one reply frame
 * from a NetworkStream, CalculateCheckSum is compared with the frame's last byte, and the two
 * separator readers walk the frame field by field. Callers chain the readers by passing each
 * result's NextPointer as the next start position. The class holds no state, so every method works
 * only on the arrays and streams passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command
{
    public class BaseCommand
    {
        /// <summary>
        /// Null or empty input returns false before any indexing. Otherwise the int checksum is
        /// compared with the last byte, which is widened to int for the comparison.
        /// </summary>
        protected bool IsCheckSumValid(byte[] response)
        {
            if (response is null || response.Length == 0)
            {
                return false;
            }
            return CalculateCheckSum(response) == response[^1];
        }

        /// <summary>
        /// <para>
        /// XOR of all bytes after STX, excluding the trailing LRC.
        /// </para>
        /// </summary>
        protected int CalculateCheckSum(byte[] response)
        {
            int checkSum = 0x0;
            // The loop starts at index 1 and stops before the last index, so in a five-byte frame
            // only indices 1, 2 and 3 are combined. An array shorter than three bytes gives 0.
            for (int i = 1; i < response.Length - 1; i++)
            {
                checkSum ^= response[i];
            }
            return checkSum;
        }

        protected byte[] GetResponse(NetworkStream networkStream)
        {
            return ReadMessage(networkStream);
        }

        /// <summary>
        /// Reads until the bytes read hold ETX (3) or the stream returns 0 bytes, and appends only
        /// the bytes read.
        /// </summary>
        internal static byte[] ReadMessage(NetworkStream networkStream)
        {
            var messageCollection = new List<byte>();
            var response = new byte[1024];
            var isMessageCompleted = false;

            do
            {
                Array.Clear(response, 0, response.Length);
                var n = networkStream.Read(response, 0, response.Length);
                // A zero-byte read ends the loop, and whatever was collected is returned, possibly
                // nothing.
                if (n == 0)
                {
                    break;
                }

                // The whole chunk is kept, so bytes that arrive after ETX in the same read, such
                // as the LRC, stay in the result. Any byte equal to 3 ends the frame, wherever it
                // sits.
                messageCollection.AddRange(response.Take(n));
                for (var i = 0; i < n; i++)
                {
                    if (response[i] == 3)
                    {
                        // If ETX is the last byte read, the LRC has not arrived yet, so one more
                        // byte is read to finish the frame.
                        if (i == n - 1)
                        {
                            networkStream.Read(response, 0, 1);
                            messageCollection.Add(response[0]);
                        }

                        isMessageCompleted = true;
                        break;
                    }
                }
            }
            while (!isMessageCompleted);

            response = messageCollection.ToArray();
            return response;
        }

        /// <summary>
        /// Collects bytes as chars up to 0x1C, ETX, the optional special separator or the end of
        /// data. Text that parses as an int returns that value with NextPointer one past the stop
        /// byte: with '0','1',0x1C at indices 1 to 3 and start 1, the result is 1 and NextPointer
        /// is 4. Text that does not parse returns -1, and NextPointer is -1 unless the stop byte is
        /// the special separator.
        /// </summary>
        protected Value ReadToNextSeparator(byte[] data, int startPosition, char? specialSeparator = null)
        {
            var valueSegments = new List<string>();

            int i;
            for (i = startPosition; i < data.Length; i++)
            {
                if (data[i] == 0x1C || data[i] == 0x3)
                {
                    break;
                }

                if (specialSeparator != null && data[i] == (byte) specialSeparator)
                {
                    break;
                }

                valueSegments.Add(((char) data[i]).ToString());

                // At the last byte the loop exits without advancing i, so the ++i below still
                // gives data.Length.
                if (i + 1 >= data.Length)
                {
                    break;
                }
            }

            var value = string.Concat(valueSegments);
            if (int.TryParse(value, out var result))
            {
                return new Value() {ReturnedValue = result, NextPointer = ++i};
            }

            if (data[i] == specialSeparator)
            {
                return new Value() {ReturnedValue = -1, NextPointer = ++i};
            }

            return new Value() {ReturnedValue = -1, NextPointer = -1, StringValue = value};
        }

        /// <summary>
        /// Uses the same stop bytes, but decodes the field with code page 1250 instead of parsing
        /// it, and ReturnedValue is always 1. For 'A','B',0x1C at indices 5 to 7 with start 5, the
        /// result is "AB" with NextPointer 8. A stop byte at startPosition gives an empty string.
        /// </summary>
        protected Value ReadStringToNextSeparator(byte[] data, int startPosition, char? specialSeparator = null)
        {
            int i;
            for (i = startPosition; i < data.Length; i++)
            {
                if (data[i] == 0x1C || data[i] == 0x3)
                {
                    break;
                }

                if (specialSeparator != null && data[i] == (byte) specialSeparator)
                {
                    break;
                }
            }

            var value = Encoding.GetEncoding(1250).GetString(data, startPosition, i - startPosition);
            return new Value() {StringValue = value, NextPointer = ++i, ReturnedValue = 1};
        }
    }
}
