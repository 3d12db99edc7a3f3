/*
 * Packs PIN layout settings into the single-byte fields that SCardPinStructure writes at offsets 2
 * to 4 of its verify and modify buffers. Plain properties hold the values. Three internal methods
 * each check that the values fit their bit fields and then combine them, throwing
 * NotSupportedException when a value does not fit. The properties do no validation, so an
 * out-of-range value is only caught when a buffer is built.
 */
namespace GalmeLor.SmartCard
{
    public class SCardPinBlock
    {
        /// <summary>
        /// These fields back the public properties one to one, and nothing else in the class reads
        /// or writes them directly.
        /// </summary>
        private SCardPinAttributes _mPINAttributes;
        private int _wPINBlockString;
        private int _wPINMinSize;
        private int _wPINMaxSize;
        private int _bInsertionOffset;
        private int _bNbChars;
        private int _mNbCharBitOffset;

        /// <summary>
        /// If PINBitOffset is a multiple of eight, including zero, it is encoded as a byte count:
        /// bit 7 is set and the count goes in bits 3 to 6, so 16 gives 0x80 + (2 &lt;&lt; 3) =
        /// 0x90. Any other offset is encoded as a bit count in bits 3 to 6 with bit 7 clear, so 5
        /// gives 0x28. In both cases the count must be at most 15.
        /// </summary>
        internal byte FormatStringByte()
        {
            byte b;
            if ((PINBitOffset & 7) == 0)
            {
                int s = PINBitOffset >> 3;
                if (s > 15)
                {
                    throw new System.NotSupportedException(StringDecoder.Decode(EncryptedStrings.DecryptString("?\u0015ô+ËÝ/Ã_®çä", -809524434)));
                }
                b = (byte)(0x80 + (s << 3));
            }
            else
            {
                if (PINBitOffset > 15)
                {
                    throw new System.NotSupportedException(StringDecoder.Decode(EncryptedStrings.DecryptString("?\u0015ô+ËÝ/Ã_®çä", -809524434)));
                }
                b = (byte)(PINBitOffset << 3);
            }
            // Attributes flag 4 is copied to bit 2. Only one of flags 1 and 2 is copied, and flag
            // 1 wins when both are set. If neither is set, the method throws.
            if (((int)Attributes & 4) != 0)
            {
                b = (byte)(b | 4);
            }
            if (((int)Attributes & 1) != 0)
            {
                b = (byte)(b | 1);
            }
            else if (((int)Attributes & 2) != 0)
            {
                b = (byte)(b | 2);
            }
            else
            {
                throw new System.NotSupportedException(StringDecoder.Decode(EncryptedStrings.DecryptString("", -377746837)));
            }
            return b;
        }

        /// <summary>
        /// Puts NbCharBitLength in the high nibble and PINBlockLength in the low nibble, each
        /// limited to 15, so 4 and 8 give 0x48.
        /// </summary>
        internal byte PinBlockStringByte()
        {
            if (NbCharBitLength > 15)
            {
                throw new System.NotSupportedException(StringDecoder.Decode(EncryptedStrings.DecryptString("\u0091~ùªN\u0081jp*xc?", -772535700)));
            }
            if (PINBlockLength > 15)
            {
                throw new System.NotSupportedException(StringDecoder.Decode(EncryptedStrings.DecryptString("", 512968691)));
            }
            return (byte)(NbCharBitLength << 4 | PINBlockLength);
        }

        /// <summary>
        /// Returns NbCharBitOffset unchanged, after checking that it fits in four bits.
        /// </summary>
        internal byte PinLengthFormatByte()
        {
            if (NbCharBitOffset > 15)
            {
                throw new System.NotSupportedException(StringDecoder.Decode(EncryptedStrings.DecryptString("", -735549438)));
            }
            return (byte)NbCharBitOffset;
        }

        public SCardPinAttributes Attributes
        {
            get
            {
                return _mPINAttributes;
            }
            set
            {
                _mPINAttributes = value;
            }
        }

        public int PINBlockLength
        {
            get
            {
                return _wPINBlockString;
            }
            set
            {
                _wPINBlockString = value;
            }
        }

        public int NbCharMin
        {
            get
            {
                return _wPINMinSize;
            }
            set
            {
                _wPINMinSize = value;
            }
        }

        public int NbCharMax
        {
            get
            {
                return _wPINMaxSize;
            }
            set
            {
                _wPINMaxSize = value;
            }
        }

        public int PINBitOffset
        {
            get
            {
                return _bInsertionOffset;
            }
            set
            {
                _bInsertionOffset = value;
            }
        }

        public int NbCharBitLength
        {
            get
            {
                return _bNbChars;
            }
            set
            {
                _bNbChars = value;
            }
        }

        public int NbCharBitOffset
        {
            get
            {
                return _mNbCharBitOffset;
            }
            set
            {
                _mNbCharBitOffset = value;
            }
        }
    }
}
