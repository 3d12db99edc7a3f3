/*
 * Buffers written bytes in a 4096-byte array whose first eight bytes are an ASCII marker. Each
 * time the array fills, it is passed through the Triple DES instance in 8-byte blocks and written
 * to the base stream. Close adds padding, sends the last partial buffer the same way and closes
 * the base stream. Flush does nothing, so the base stream receives data only when the buffer fills
 * or on Close.
 */
using System;
using System.IO;

namespace GalmeLor.SmartCard.SecurityModule
{

    // ENCRYPTING STREAM
    // =================
    public class CryOutputStream : Stream
    {
        
        // Constants
        private const int BUFFER_SIZE = 4096;

        // Fields
        private Stream baseStream;
	 
        /// <summary>
        /// 4096 is a multiple of 8, so a full buffer always splits into whole blocks.
        /// </summary>
        private byte[] buffer = new byte[BUFFER_SIZE];
        private int bufferLength = 0;

        private bool closed = false;
        
        private CryTripleDES alg;

        public CryOutputStream(Stream aBaseStream, byte[] vbKeys)
        {
            if (aBaseStream == null || vbKeys == null)
                throw new ArgumentNullException();

            if (vbKeys.Length != 24)
                throw new ArgumentOutOfRangeException();

            if (!aBaseStream.CanWrite)
                throw new InvalidOperationException();

            baseStream = aBaseStream;

            // The 24 key bytes checked above are set up before any block is processed.
            alg = new CryTripleDES(vbKeys.Length);
            alg.Initialize(vbKeys, true);

            // The marker fills the first block of the output before any caller data.
            buffer[bufferLength++] = (byte)'S';
            buffer[bufferLength++] = (byte)'u';
            buffer[bufferLength++] = (byte)'b';
            buffer[bufferLength++] = (byte)'C';
            buffer[bufferLength++] = (byte)'r';
            buffer[bufferLength++] = (byte)'y';
            buffer[bufferLength++] = (byte)'p';
            buffer[bufferLength++] = (byte)'t';
        }

        public override void Close()
        {
            if (closed)
                return;

            // Padding must come before the last flush so that it holds whole blocks, and the
            // closed flag makes any later Close do nothing.
            Pad();
            FlushBuffer();

            baseStream.Close();
            baseStream = null;
            closed = true;
            buffer = null;
            bufferLength = 0;
            alg = null;
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] vbBuffer, int nOffset, int nCount)
        {
            throw new NotSupportedException();
        }

        public override int ReadByte()
        {
            throw new NotSupportedException();
        }

        public override long Seek(long nOffset, SeekOrigin nOrigin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long nValue)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] vbBuffer, int nOffset, int nCount)
        {
            if (vbBuffer == null)
                throw new ArgumentNullException();

            if (nOffset < 0 || nCount < 0 || nOffset + nCount > vbBuffer.Length)
                throw new ArgumentOutOfRangeException();

            if (closed)
                throw new InvalidOperationException();

            while (nCount > 0)
            {
                // Copies only what fits and flushes when the buffer is full, so between calls the
                // buffer holds fewer than 4096 bytes, which leaves room for Pad.
                int n = Math.Min(nCount, BUFFER_SIZE - bufferLength);
                Buffer.BlockCopy(vbBuffer, nOffset, buffer, bufferLength, n);

                nOffset += n;
                bufferLength += n;
                nCount -= n;

                if (bufferLength == BUFFER_SIZE)
                    FlushBuffer();
            }
        }

        public override void WriteByte(byte nValue)
        {
            if (closed)
                throw new InvalidOperationException();

            buffer[bufferLength++] = nValue;
            if (bufferLength == BUFFER_SIZE)
                FlushBuffer();
        }

        private void Pad()
        {
            // Always adds 1 to 8 bytes, the last holding the count. For example, 13 bytes get two
            // zeros and 0x03 to make 16, a multiple of 8 gains a full block ending in 0x08, and
            // 4095 bytes reach exactly 4096.
            int padBytes = 8 - (bufferLength & 0x07);
            for (int i = 0; i < padBytes - 1; i++)
                buffer[bufferLength++] = 0x00;

            // must be in last position
            buffer[bufferLength++] = (byte)padBytes;
        }

        private void FlushBuffer()
        {
            // Each 8-byte block is transformed in place, and bufferLength is a multiple of 8 at
            // every call.
            for (int i = 0; i < bufferLength; i += 8)
                alg.CryptBlock(buffer, i, buffer, i);

            baseStream.Write(buffer, 0, bufferLength);
            bufferLength = 0;
        }

    }
    // class CryOutputStream

} // namespace GalmeLor.SmartCard.SecurityModule
