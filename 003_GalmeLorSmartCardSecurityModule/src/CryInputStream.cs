/*
 * Reads an encrypted byte stream as a forward-only, read-only Stream, running each 8-byte block
 * through a triple-DES engine keyed in the constructor. Fill refills a 4096-byte buffer from the
 * base stream and processes only newly read blocks. Until the base stream ends, it holds back the
 * last processed block, so the trailing padding count can be stripped once end of data is seen.
 * The constructor performs the first Fill and requires the processed data to begin with the eight
 * bytes S, u, b, C, r, y, p, t, which it then skips. Read and ReadByte copy from the buffer
 * between _position and _bufferBytes, and call Fill only when that range is exhausted.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;

    public class CryInputStream : Stream
    {
        /// <summary>
        /// 8 &lt;&lt; 9 is 4096 bytes, a multiple of the 8-byte block size, which Fill needs so
        /// that block boundaries stay aligned.
        /// </summary>
        private const int BUFFER_SIZE = 8 << 9;
        private Stream _baseStream;
        private bool _closed;
        private byte[] _buffer;
        /// <summary>
        /// Index of the next byte to hand out; it always stays at or below _bufferBytes.
        /// </summary>
        private int _position;
        /// <summary>
        /// Count of bytes ready to hand out. While more input may follow, it stops 8 short of the
        /// data held, so the held-back block sits just past it.
        /// </summary>
        private int _bufferBytes;
        /// <summary>
        /// Set when the base stream reports end of data, or on Close; from then on Fill returns
        /// false.
        /// </summary>
        private bool _finalBlock;
        private CryTripleDES _engine;

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public CryInputStream(Stream aBaseStream, byte[] vbKeys)
        {
            this._buffer = new byte [BUFFER_SIZE];
            if ((aBaseStream == null) || (vbKeys == null))
            {
                throw new ArgumentNullException();
            }
            if (!aBaseStream.CanRead)
            {
                throw new InvalidOperationException();
            }
            this._baseStream = aBaseStream;
            // One engine instance, sized from the key array length, serves every later Fill call.
            this._engine = new CryTripleDES(vbKeys.Length);
            this._engine.Initialize(vbKeys, true);
            // The first Fill starts from an empty buffer, so it processes everything read, up to
            // 4096 bytes.
            this.Fill();
            // Fewer than 8 bytes left after padding removal cannot hold the header. Example: 16
            // input bytes whose last processed byte is 8 leave exactly 8 bytes, which passes.
            if (this._bufferBytes < 8)
            {
                throw new IOException(StringDecryptor.Resolve("͕\uf82c઼㊃ㅍ㌤窳貕䓛歑躣瞵"));
            }
            if ((this._buffer[0] != 'S') || (this._buffer[1] != 'u') || (this._buffer[2] != 'b') || (this._buffer[3] != 'C')
                || (this._buffer[4] != 'r') || (this._buffer[5] != 'y') || (this._buffer[6] != 'p') || (this._buffer[7] != 't'))
            {
                throw new IOException(StringDecryptor.Resolve("͆\uf8ac઻㊂ㅌ㌤窳貕䓛歑躣瞵"));
            }
            // Skip the header so the first Read returns payload bytes.
            this._position = 8;
        }

        public override void Close()
        {
            // The guard makes a second Close do nothing.
            if (!this._closed)
            {
                this._baseStream.Close();
                this._baseStream = null;
                this._closed = true;
                this._buffer = null;
                this._bufferBytes = 0;
                this._position = 0;
                // Setting _finalBlock makes any later Fill return false; Read and ReadByte still
                // throw first, because _closed is set.
                this._finalBlock = true;
                this._engine = null;
            }
        }

        public override bool CanRead =>
            true;

        public override bool CanSeek =>
            false;

        public override bool CanWrite =>
            false;

        public override long Length =>
            throw new NotSupportedException();

        public override long Position
        {
            get =>
                throw new NotSupportedException();
            set =>
                throw new NotSupportedException();
        }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] vbBuffer, int nOffset, int nCount)
        {
            if (vbBuffer == null)
            {
                throw new ArgumentNullException();
            }
            if ((nOffset < 0) || ((nCount < 0) || ((nOffset + nCount) > vbBuffer.Length)))
            {
                throw new ArgumentOutOfRangeException();
            }
            if (this._closed)
            {
                throw new InvalidOperationException();
            }
            // Loops until nCount bytes are copied or the data ends, so a short count means end of
            // stream, and 0 comes back once everything has been read.
            int total = 0;
            while (nCount > 0)
            {
                // Fill is consulted only when the buffered range is used up.
                if ((this._position == this._bufferBytes) && !this.Fill())
                {
                    break;
                }
                int n = Math.Min(nCount, this._bufferBytes - this._position);
                System.Buffer.BlockCopy(this._buffer, this._position, vbBuffer, nOffset, n);
                nOffset += n;
                nCount -= n;
                total += n;
                this._position += n;
            }
            return total;
        }

        public override int ReadByte()
        {
            if (this._closed)
            {
                throw new InvalidOperationException();
            }
            // -1 signals end of data, as Stream.ReadByte requires.
            if ((this._position == this._bufferBytes) && !this.Fill())
            {
                return -1;
            }
            return this._buffer[this._position++];
        }

        public override long Seek(long nOffset, SeekOrigin nOrigin) =>
            throw new NotSupportedException();

        public override void SetLength(long nValue)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] vbBuffer, int nOffset, int nCount)
        {
            throw new NotSupportedException();
        }

        public override void WriteByte(byte nValue)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private bool Fill()
        {
            if (this._finalBlock)
            {
                return false;
            }
            // Unread bytes remain, so nothing is read from the base stream.
            if (this._position < this._bufferBytes)
            {
                return true;
            }
            // On every fill but the first, the held-back 8 bytes, already processed, move to the
            // front. Example: after a non-final fill _bufferBytes is 4088, so bytes 4088 to 4095
            // move to 0 to 7.
            if (this._bufferBytes != 0)
            {
                System.Buffer.BlockCopy(this._buffer, this._bufferBytes, this._buffer, 0, 8);
                this._position = 0;
                this._bufferBytes = 8;
            }
            // start marks where unprocessed bytes begin: 0 on the first fill, 8 on later ones.
            int start = this._bufferBytes;
            // A base stream read may return fewer bytes than asked, so reading continues until the
            // buffer is full or a read returns 0.
            while (this._bufferBytes < BUFFER_SIZE)
            {
                int read = this._baseStream.Read(this._buffer, this._bufferBytes, BUFFER_SIZE - this._bufferBytes);
                this._bufferBytes += read;
                if (read == 0)
                {
                    this._finalBlock = true;
                    break;
                }
            }
            // Only a short final read can leave a length that is not a multiple of 8, and the
            // input must consist of whole 8-byte blocks.
            if ((this._bufferBytes & 7) != 0)
            {
                throw new IOException(StringDecryptor.Resolve("BoDeRef6+9w="));
            }
            // Blocks are processed in place, starting after the held-back block.
            for (int i = start; i < this._bufferBytes; i += 8)
            {
                this._engine.CryptBlock(this._buffer, i, this._buffer, i);
            }
            if (this._finalBlock)
            {
                // The last byte gives the padding length, 1 to 8; for example, a value of 3 drops
                // the last 3 bytes.
                int padding = this._buffer[this._bufferBytes - 1];
                if ((padding < 1) || (padding > 8))
                {
                    throw new EndOfStreamException(StringDecryptor.Resolve("B4DeRef6+9w=") + this._bufferBytes + StringDecoder.DecodeString("\u071f\ua8db碝觯讼䥽歍趦", -377749083) + padding);
                }
                this._bufferBytes -= padding;
            }
            else
            {
                // Hold back the last block, because if the next read finds end of data, its final
                // byte must be used as the padding count.
                this._bufferBytes = BUFFER_SIZE - 8;
            }
            // False when the fill left nothing new, for example when the base stream ended right
            // after a held-back block that was all padding.
            return this._position < this._bufferBytes;
        }
    }
}
