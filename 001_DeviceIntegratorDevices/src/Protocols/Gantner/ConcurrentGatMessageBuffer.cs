/*
 * Gathers raw byte chunks from any thread and, on request, cuts one framed message out of them as
 * trimmed UTF-8 text. Payloads that start with a marker are base64 gzip and get unpacked.
 * AddByteData only enqueues. TryGetMessage takes the lock, moves all queued chunks into the list
 * buffer, finds the frame bytes and drops what it consumed. A frame byte of 0x00 means that side
 * has no delimiter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace DeviceIntegrator.Devices.Protocols.Gantner
{
    public class ConcurrentGatMessageBuffer
    {
        /// <summary>
        /// Producers add here without taking the lock; the queue is drained only inside
        /// TryPopMessage under _bufferWriteLock.
        /// </summary>
        private readonly ConcurrentQueue<byte[]> _inputDataQueue = new();
        /// <summary>
        /// Replaced with a shorter list after each message, and read or written only while
        /// _bufferWriteLock is held.
        /// </summary>
        private List<byte> _buffer = new();
        private readonly object _bufferWriteLock = new();
        private const string ZippedIndicator = "*ziped*";

        public void AddByteData(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            _inputDataQueue.Enqueue(data);
        }


        public bool TryGetMessage(byte startOfFrame, byte endOfFrame, out string message)
        {
            if (!TryPopMessage(startOfFrame, endOfFrame, out message))
                return false;

            // The marker check ignores case, and only the text after the marker is passed to the
            // decoder.
            if (message.StartsWith(ZippedIndicator, StringComparison.OrdinalIgnoreCase))
                message = DecompressString(message.Substring(ZippedIndicator.Length));

            return true;
        }

        private bool TryPopMessage(byte startOfFrame, byte endOfFrame, out string message)
        {
            lock (_bufferWriteLock)
            {
                FlushInputDataQueue();

                var bytes = _buffer.ToArray();

                if (bytes.Length == 0)
                {
                    message = null;
                    return false;
                }

                if (endOfFrame != 0x00 || startOfFrame != 0x00)
                {
                    // Returns early when a delimiter that is in use is absent, so partial frames
                    // stay buffered until more bytes arrive.
                    if ((endOfFrame != 0x00 && !bytes.Contains(endOfFrame)) || (startOfFrame != 0x00 && !bytes.Contains(startOfFrame)))
                    {
                        message = null;
                        return false;
                    }
                }

                // Example with start 0x02 and end 0x03 on buffer [41 02 48 49 03 42]: the start
                // index is 1+1=2 and the end index is 4, so 2 bytes ("HI") are taken and [42]
                // stays buffered.
                var messageStartIndex = startOfFrame == 0x00 ? 0 : Array.IndexOf(bytes, startOfFrame) + 1;
                var messageEndIndex = endOfFrame == 0x00 ? bytes.Length : Array.IndexOf(bytes, endOfFrame, messageStartIndex);

                // Reached when the only end byte lies before the start byte, because the search
                // begins at the start index.
                if (messageEndIndex < 0)
                {
                    message = null;
                    return false;
                }

                var countToTake = messageEndIndex - messageStartIndex;

                var messageBytes = bytes.Skip(messageStartIndex).Take(countToTake).ToArray();

                message = Encoding.UTF8.GetString(messageBytes).Trim();

                // Drops the leading junk, the message and the end byte. With no end delimiter the
                // index equals the length, so the buffer empties.
                _buffer = _buffer.Skip(messageEndIndex + 1).ToList();

                return true;
            }
        }

        private void FlushInputDataQueue()
        {
            while (_inputDataQueue.TryDequeue(out var data))
                _buffer.AddRange(data);
        }

        /// <summary>
        /// Reverses base64 and gzip, then reads the result as UTF-8. Invalid base64 or gzip data
        /// throws.
        /// </summary>
        private static string DecompressString(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
                return string.Empty;

            using var writer = new MemoryStream();

            using (var ms = new MemoryStream(Convert.FromBase64String(inputString), false))
            using (var decompressionStream = new GZipStream(ms, CompressionMode.Decompress))
                decompressionStream.CopyTo(writer);

            return Encoding.UTF8.GetString(writer.ToArray());
        }
    }
}
