/*
 * Computes an MDC-2 style 16-byte digest with single DES. Each 8-byte block is encrypted under two
 * keys derived from the two halves of the chaining state, and the halves are then cross-mixed.
 * OnHashByte collects bytes into X and calls ProcessMessage for each full block, and OnHashFinal
 * pads according to _padType and returns _H0 followed by _H1. OnInitialize must run first, since
 * it allocates the buffers and loads the starting values.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
    public class Mdc2Digest : CryDigest
    {
        private const int BLOCK_SIZE = 8;
        private const int DIGEST_SIZE = 0x10;
        private CryDES _cipher;
        private byte[] _H0;
        private byte[] _H1;
        private byte[] K1;
        private byte[] K2;
        private byte[] _L1;
        private byte[] _L2;
        private byte[] X;
        private int _xOff;
        private int _count;
        /// <summary>
        /// Read only in OnHashFinal, so changing it during a hash affects just the final padding.
        /// </summary>
        private CryHashPadType _padType;

        public Mdc2Digest() : base(DIGEST_SIZE, BLOCK_SIZE)
        {
            this._padType = CryHashPadType.PadFF16;
        }

        public Mdc2Digest(CryHashPadType nPadType) : base(DIGEST_SIZE, BLOCK_SIZE)
        {
            this._padType = nPadType;
        }

        protected override byte[] OnHashFinal()
        {
            // Zero padding only fills up to the next multiple of 8, so under PadZero a message
            // whose length is already a multiple of 8 gets no padding.
            if ((this._padType == CryHashPadType.PadZero) || (this._padType == CryHashPadType.PadZeroWithLeadingBit))
            {
                if (this._padType == CryHashPadType.PadZeroWithLeadingBit)
                {
                    base.HashByte(0x80);
                }
                while ((this._count & 7) != 0)
                {
                    base.HashByte(0);
                }
            }
            else
            {
                // Any other pad type appends 0xFF until at least 15 bytes are in and the count is
                // 7 mod 8, then one byte holding the total padding length. Example: 5 bytes get
                // ten 0xFF and then 11, making 16; an empty message gets fifteen 0xFF and then 16.
                byte num = 0;
                while ((this._count < 15) || ((this._count & 7) != 7))
                {
                    base.HashByte(0xff);
                    num = (byte) (num + 1);
                }
                num = (byte) (num + 1);
                base.HashByte(num);
            }
            byte[] buffer = new byte [16];
            for (int i = 0; i < 8; i++)
            {
                buffer[i] = this._H0[i];
                buffer[i + 8] = this._H1[i];
            }
            return buffer;
        }

        protected override void OnHashByte(byte b)
        {
            this.X[this._xOff] = b;
            this._xOff++;
            this._count++;
            if (this._xOff == 8)
            {
                this.ProcessMessage();
                this._xOff = 0;
            }
        }

        protected override void OnInitialize()
        {
            // The buffers are allocated on the first initialisation and reused afterwards.
            if (this._cipher == null)
            {
                this._cipher = new CryDES();
                this._H0 = new byte [8];
                this._H1 = new byte [8];
                this.K1 = new byte [8];
                this.K2 = new byte [8];
                this._L1 = new byte [8];
                this._L2 = new byte [8];
                this.X = new byte [8];
            }
            for (int i = 0; i < 8; i++)
            {
                this._H0[i] = 0x52;
                this._H1[i] = 0x25;
                this.K1[i] = 0;
                this.K2[i] = 0;
                this._L1[i] = 0;
                this._L2[i] = 0;
                this.X[i] = 0;
            }
            this._xOff = 0;
            this._count = 0;
        }

        private void ProcessMessage()
        {
            for (int i = 0; i < 8; i++)
            {
                this.K1[i] = this._H0[i];
                this.K2[i] = this._H1[i];
            }
            // Clears the 0x60 bits of the first byte and sets a different one in each key, so K1
            // and K2 differ even when _H0 and _H1 match.
            this.K1[0] = (byte) ((this.K1[0] & 0x9f) | 0x40);
            this.K2[0] = (byte) ((this.K2[0] & 0x9f) | 0x20);
            CryDES.MakeOddParity(this.K1);
            CryDES.MakeOddParity(this.K2);
            this._cipher.Initialize(this.K1, true);
            this._cipher.CryptBlock(this.X, 0, this._L1, 0);
            this._cipher.Initialize(this.K2, true);
            this._cipher.CryptBlock(this.X, 0, this._L2, 0);
            for (int j = 0; j < 8; j++)
            {
                // Each encryption result is XORed with the input block. H0 then takes the left
                // half of L1 and the right half of L2, and H1 takes the reverse.
                this._L1[j] = (byte) (this._L1[j] ^ this.X[j]);
                this._L2[j] = (byte) (this._L2[j] ^ this.X[j]);
                if (j < 4)
                {
                    this._H0[j] = this._L1[j];
                    this._H1[j] = this._L2[j];
                    continue;
                }
                this._H0[j] = this._L2[j];
                this._H1[j] = this._L1[j];
            }
        }

        public CryHashPadType PadType
        {
            get => 
                this._padType;
            set
            {
                if (this._padType != value)
                {
                    this._padType = value;
                }
            }
        }
    }
}
