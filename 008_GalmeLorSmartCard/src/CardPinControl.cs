/*
 * Describes how a PIN is placed into a smart-card command and builds the commands that carry it.
 * The constructors check a short command template and the PIN offsets, and work out how many data
 * bytes the PIN block may use. UpdateLengths then derives the absolute PIN length limits from that
 * space and the encoding. The PIN is then either written into a copy of the template
 * (BuildCardCommandAPDU, BuildModifyCardCommandAPDU), or the whole template is wrapped in TLV data
 * for a terminal-side PIN entry command, or it is described as an SCardPinBlock. Any call that
 * runs UpdateLengths, including setting PinBlockLength, resets MinLength and MaxLength to the
 * absolute limits, so set those two last.
 */
namespace GalmeLor.SmartCard
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;

    using GalmeLor.SmartCard.Util;
    using static GalmeLor.SmartCard.Util.PinProcessing;

    public sealed class CardPinControl
    {
        /// <summary>
        /// Short command template into which the PIN is placed or appended.
        /// </summary>
        private CardCommandAPDU _command;

        private PinEncodingIdentifier _encoding;

        /// <summary>
        /// Byte offset of the first PIN within the template data; equal to Lc means the PIN is
        /// appended after the existing data.
        /// </summary>
        private int _offset;

        /// <summary>
        /// Byte offset of the second PIN for modify commands; -1 when the single-offset constructor
        /// was used.
        /// </summary>
        private int _offset2;

        /// <summary>
        /// Number of data bytes available to one PIN block, the upper bound for PinBlockLength.
        /// </summary>
        private int _nLcLen;

        private int _nBlockLen;

        private int _minLength;

        private int _maxLength;

        /// <summary>
        /// Absolute length limits from UpdateLengths; MinLength and MaxLength must stay within
        /// them.
        /// </summary>
        private int _absMinLength;

        private int _absMaxLength;

        private bool _confirm;

        public CardPinControl(CardCommandAPDU aTemplate, PinEncodingIdentifier nEncoding, int nOffset)
        {
            if (aTemplate == null) throw new ArgumentNullException(nameof(aTemplate));
            // Extended-length templates are rejected, so Lc and every offset fit the short form.
            if (aTemplate.IsExtended) throw new ArgumentException();
            if (nOffset < 0 || nOffset > aTemplate.Lc)
                throw new ArgumentOutOfRangeException(nameof(nOffset));
            _nLcLen = aTemplate.Lc - nOffset;
            if (nEncoding == PinEncodingIdentifier.Format2PinBlock)
            {
                // A Format2 PIN block always takes exactly 8 bytes, so at least 8 bytes must
                // follow the offset.
                if (_nLcLen < 8)
                    throw new ArgumentException();
                _nBlockLen = 8;
            }
            else
            {
                _nBlockLen = _nLcLen;
            }
            _command  = aTemplate;
            _encoding = nEncoding;
            _offset   = nOffset;
            _offset2  = -1;
            // Confirmation defaults to on, which keeps the terminal commands from reporting a
            // fixed PIN length.
            _confirm  = true;
            UpdateLengths();
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public CardPinControl(CardCommandAPDU aTemplate, PinEncodingIdentifier nEncoding, int nOffset, int nOffset2) : this(aTemplate, nEncoding, nOffset)
        {
            if (nOffset2 < 0 || nOffset2 > aTemplate.Lc)
                throw new ArgumentOutOfRangeException(nameof(nOffset2));
            // If the first PIN is appended (offset equals Lc), the second must be appended too.
            if (nOffset == aTemplate.Lc && nOffset2 != aTemplate.Lc)
                throw new ArgumentOutOfRangeException();
            // Each PIN may use the bytes up to the other offset when that offset is later, else up
            // to Lc; the smaller gap wins. With Lc 20, offsets 4 and 12: d1 = 8, d2 = 20 − 12 = 8,
            // so 8 bytes each.
            var d1 = nOffset  < nOffset2 ? nOffset2       - nOffset : aTemplate.Lc - nOffset;
            var d2 = nOffset2 < nOffset  ? nOffset - nOffset2        : aTemplate.Lc - nOffset2;
            _nLcLen = Math.Min(d1, d2);
            if (nEncoding == PinEncodingIdentifier.Format2PinBlock)
            {
                if (_nLcLen < 8) throw new ArgumentOutOfRangeException();
                _nBlockLen = 8;
            }
            else
            {
                _nBlockLen = _nLcLen;
            }
            _offset2 = nOffset2;
            UpdateLengths();
        }

        public CardCommandAPDU Template
        {
            get => _command;
        }

        public PinEncodingIdentifier Encoding
        {
            get => _encoding;
        }

        public int Offset
        {
            get => _offset;
        }

        public int Offset2
        {
            get => _offset2;
        }

        public int PinBlockLength
        {
            get => _nBlockLen;
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
            set
            {
                // Format2 fixes the block at 8 bytes; other encodings accept 0 up to the available
                // space.
                if (_encoding == PinEncodingIdentifier.Format2PinBlock && value != 8)
                    throw new ArgumentOutOfRangeException();
                if (value < 0 || value > _nLcLen)
                    throw new ArgumentOutOfRangeException();
                _nBlockLen = value;
                UpdateLengths();
            }
        }

        public int MinLength
        {
            get => _minLength;
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
            set
            {
                // Raising the minimum above the current maximum pulls the maximum up with it, so
                // min ≤ max always holds.
                if (value < _absMinLength || value > _absMaxLength)
                    throw new ArgumentOutOfRangeException(nameof(MinLength));
                _minLength = value;
                if (_minLength > _maxLength) _maxLength = _minLength;
            }
        }

        public int MaxLength
        {
            get => _maxLength;
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
            set
            {
                // Zero is refused as a maximum; lowering it below the minimum pulls the minimum
                // down.
                if (value < _absMinLength || value > _absMaxLength || value == 0)
                    throw new ArgumentOutOfRangeException(nameof(MaxLength));
                _maxLength = value;
                if (_maxLength < _minLength) _minLength = _maxLength;
            }
        }

        public bool MustConfirm
        {
            get => _confirm;
            set => _confirm = value;
        }

        /// <summary>
        /// Only Ascii and Unicode accept letters; the other encodings are treated as digit-only.
        /// </summary>
        public bool IsAlphanumeric
        {
            get => _encoding == PinEncodingIdentifier.Ascii || _encoding == PinEncodingIdentifier.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool IsAcceptablePin(string sPin)
        {
            // A null PIN throws, while a wrong length or character only returns false.
            if (sPin == null) throw new ArgumentNullException(nameof(sPin));
            if (sPin.Length < _minLength || sPin.Length > _maxLength)
                return false;
            for (int n = 0; n < sPin.Length; n++)
            {
                if (!Util.PinProcessing.IsValidPinDigit(_encoding, sPin[n]))
                    return false;
            }
            return true;
        }

        public byte[] EncodePin(string sPin)
        {
            // Returns null instead of throwing for an unacceptable PIN; the Build methods pass
            // that null on.
            if (!IsAcceptablePin(sPin))
                return null;
            return Util.PinProcessing.EncodePin(_encoding, sPin);
        }

        public CardCommandAPDU BuildCardCommandAPDU(string sPin)
        {
            if (!IsAcceptablePin(sPin))
                return null;
            CardCommandAPDU result = (CardCommandAPDU)_command.Clone();
            byte[] aPinBlock = EncodePin(sPin);
            // Offset equal to Lc means the block is appended to the data; otherwise it overwrites
            // the template bytes starting at the offset.
            if (_offset == result.Lc)
            {
                result.AppendData(aPinBlock);
            }
            else
            {
                Buffer.BlockCopy(aPinBlock, 0, result.GetData(), _offset, aPinBlock.Length);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public CardCommandAPDU BuildTerminalCommandAPDU(
            int nSlot, string sLabel, int nTimeout)
        {
            // Slot 0 to 13 becomes P1 1 to 14 in the returned command.
            if (nSlot < 0 || nSlot > 13)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (sLabel != null && sLabel.Length > 16)
            {
                throw new ArgumentOutOfRangeException(nameof(sLabel));
            }
            if (nTimeout < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(nTimeout));
            }
            // Relies on the enum's numeric order: every encoding valued above Unicode is rejected
            // here.
            if (_encoding > PinEncodingIdentifier.Unicode)
            {
                throw new NotSupportedException();
            }
            CardDataObjectList dol1 = new CardDataObjectList();
            if (sLabel != null)
            {
                // The label is stored as ASCII under tag 0x50 and may have at most 16 characters.
                dol1.Add(0x50, System.Text.Encoding.ASCII.GetBytes(sLabel));
            }
            if (nTimeout > 0)
            {
                byte[] aTO = new byte[1];
                // The timeout goes into a single byte, so values above 255 are clamped; 0 leaves
                // the timeout object out entirely.
                aTO[0] = unchecked((byte)(nTimeout > 255 ? 255 : nTimeout));
                dol1.Add(0x80, aTO);
            }
            var aAPDU = _command.GenerateBytes();
            byte[] aDOL2 = new byte[2 + aAPDU.Length];
            int nLen = 0;
            // A fixed PIN length is reported only when min equals max, it fits in four bits and no
            // confirmation is wanted; otherwise 0 is sent.
            if (_minLength == _maxLength && _maxLength < 16 && !_confirm)
            {
                nLen = _maxLength;
            }
            // High nibble holds the length and low nibble the encoding value; a fixed length of 6
            // gives 0x60 plus the encoding value.
            aDOL2[0] = (byte)((nLen << 4) + (int)_encoding);
            // The PIN offset plus 6 is stored in one byte, so offset 4 becomes 10; the full
            // template bytes follow from index 2.
            aDOL2[1] = (byte)(_offset + 6);
            Buffer.BlockCopy(aAPDU, 0, aDOL2, 2, aAPDU.Length);
            dol1.Add(0x41, aDOL2);
            // The whole TLV payload must fit into the data field of a short command, or the call
            // throws.
            if (dol1.ComputeTotalSize(CardDataObjectEncoding.TLVForm) > CardCommandAPDU.MAXSHORTLC)
            {
                throw new ArgumentOutOfRangeException();
            }
            return new CardCommandAPDU(
                0x20,
                0x18,
                (byte)(nSlot + 1),
                0x00,
                dol1.Generate(CardDataObjectEncoding.TLVForm));
        }

        /// <summary>
        /// Both PINs must pass the same length and character checks; if either fails, the method
        /// returns null.
        /// </summary>
        public CardCommandAPDU BuildModifyCardCommandAPDU(string sPin1, string sPin2)
        {
            if (!IsAcceptablePin(sPin1) || !IsAcceptablePin(sPin2))
                return null;
            CardCommandAPDU result = (CardCommandAPDU)_command.Clone();
            byte[] aPinBlock1 = EncodePin(sPin1);
            byte[] aPinBlock2 = EncodePin(sPin2);
            // In append mode both blocks are appended in order; otherwise each overwrites the
            // template at its own offset.
            if (_offset == result.Lc)
            {
                result.AppendData(aPinBlock1);
                result.AppendData(aPinBlock2);
            }
            else
            {
                Buffer.BlockCopy(aPinBlock1, 0, result.GetData(), _offset, aPinBlock1.Length);
                Buffer.BlockCopy(aPinBlock2, 0, result.GetData(), _offset2, aPinBlock2.Length);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public CardCommandAPDU BuildTerminalModifyCommandAPDU(int nSlot, string[] vsLabels, int nTimeout)
        {
            if (nSlot < 0 || nSlot > 13)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Labels are either absent or exactly six, each ASCII-encoded under tag 0x50 in array
            // order.
            if (vsLabels != null && vsLabels.Length != 6)
            {
                throw new ArgumentOutOfRangeException(nameof(vsLabels));
            }
            if (nTimeout < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(nTimeout));
            }
            if (_encoding > PinEncodingIdentifier.Unicode)
            {
                throw new NotSupportedException();
            }
            CardDataObjectList dol1 = new CardDataObjectList();
            if (vsLabels != null)
            {
                foreach (var s in vsLabels)
                {
                    if (s.Length > 16)
                        throw new ArgumentOutOfRangeException(nameof(vsLabels));
                    dol1.Add(0x50, System.Text.Encoding.ASCII.GetBytes(s));
                }
            }
            if (nTimeout > 0)
            {
                byte[] aTO = new byte[1];
                aTO[0] = unchecked((byte)(nTimeout > 255 ? 255 : nTimeout));
                dol1.Add(0x80, aTO);
            }
            var aAPDU = _command.GenerateBytes();
            // Unlike the verify variant, three header bytes precede the template, because the
            // second offset is also included.
            byte[] aDOL2 = new byte[3 + aAPDU.Length];
            int nLen = 0;
            if (_minLength == _maxLength && _maxLength < 16 && !_confirm)
            {
                nLen = _maxLength;
            }
            aDOL2[0] = (byte)((nLen << 4) + (int)_encoding);
            aDOL2[1] = (byte)(_offset    + 6);
            // A second offset equal to the first is sent as 0; otherwise it is shifted by 6 like
            // the first.
            aDOL2[2] = _offset == _offset2 ? (byte)0 
                                           : (byte)(_offset2 + 6);
            Buffer.BlockCopy(aAPDU, 0, aDOL2, 3, aAPDU.Length);
            dol1.Add(0x52, aDOL2);
            if (dol1.ComputeTotalSize(CardDataObjectEncoding.TLVForm) > CardCommandAPDU.MAXSHORTLC)
            {
                throw new ArgumentOutOfRangeException();
            }
            return new CardCommandAPDU(
                0x20,
                0x19,
                (byte)(nSlot + 1),
                0x00,
                dol1.Generate(CardDataObjectEncoding.TLVForm));
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        internal SCardPinBlock BuildPinBlock()
        {
            SCardPinBlock result = new SCardPinBlock();
            // Offsets become bit positions; for example, byte offset 5 gives bit 40.
            result.PINBitOffset = _offset * 8;
            result.PINBlockLength = _nBlockLen;
            switch (_encoding)
            {
                case PinEncodingIdentifier.BCD:
                    result.Attributes = SCardPinAttributes.BCD;
                    break;
                case PinEncodingIdentifier.Ascii:
                    result.Attributes = SCardPinAttributes.Ascii;
                    break;
                case PinEncodingIdentifier.Format2PinBlock:
                    result.Attributes = SCardPinAttributes.BCD;
                    // For Format2 the length nibble sits 4 bits into the block and the digits
                    // start one byte later, so offset 5 gives a length at bit 44 and digits at bit
                    // 48.
                    result.NbCharBitOffset = result.PINBitOffset + 4;
                    result.NbCharBitLength = 4;
                    result.PINBitOffset += 8;
                    break;
                case PinEncodingIdentifier.Unicode:
                    result.Attributes = SCardPinAttributes.Unicode;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // Passes the current MinLength and MaxLength through as the character count bounds.
            result.NbCharMin = _minLength != 0 ? _minLength : 0;
            result.NbCharMax = _maxLength;
            return result;
        }

        private void UpdateLengths()
        {
            // When the PIN is appended, the space runs up to 0xFF minus the offset (offset 10
            // gives 245 bytes); otherwise it is the block length.
            int nLen = _command.Lc == _offset ? 0xFF - _offset : _nBlockLen;
            switch (_encoding)
            {
                case PinEncodingIdentifier.Ascii:
                case PinEncodingIdentifier.Binary:
                    _absMinLength = 0;
                    _absMaxLength = nLen;
                    break;
                case PinEncodingIdentifier.BCD:
                    _absMinLength = 0;
                    // Two BCD digits fit in each byte, so 245 bytes allow 490 digits; Unicode
                    // needs two bytes per character, giving 122.
                    _absMaxLength = nLen * 2;
                    break;
                case PinEncodingIdentifier.Format2PinBlock:
                    _absMinLength = 4;
                    // Format2 limits do not depend on the space and are fixed at 4 to 12 digits.
                    _absMaxLength = 12;
                    break;
                case PinEncodingIdentifier.Unicode:
                    _absMinLength = 0;
                    _absMaxLength = nLen / 2;
                    break;
                default:
                    throw new SCardException(SCardResponseCode.InternalError);
            }
            // Any user-set MinLength or MaxLength is discarded here and replaced by the new
            // absolute limits.
            _minLength = _absMinLength;
            _maxLength = _absMaxLength;
        }
    }
}
