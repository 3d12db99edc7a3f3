/*
 * Represents one tag-length-value data object of card data, holding either a raw byte value or,
 * when constructed, a nested CardDataObjectList of child objects. Parse runs a byte-by-byte state
 * machine over the tag and length header for BER, Simple or ZkaNotepadF0 encoding, moving the
 * caller's offset and remaining length by reference. It then copies the value or hands the value
 * region to the child list's Parse. Generate works the other way: it serializes the child list or
 * raw value first, sizes the tag and length fields from that, and writes them big-endian ahead of
 * the value. Whether an object is constructed is fixed by which constructor made it, and the value
 * setters refuse to run on a constructed object.
 */
using System;
using System.Text;
using GalmeLor.SmartCard.Util;

namespace GalmeLor.SmartCard
{
    public class CardDataObject
    {
        #region Instance properties
        /// <summary>
        /// Tag number in the range 1 to 0xFFFFFF, so Generate writes it in at most three bytes.
        /// </summary>
        private int m_nTag;
        /// <summary>
        /// Raw value; null counts as empty, giving Length 0. It stays null for objects built with
        /// the tag-only constructor.
        /// </summary>
        private byte[] m_vbValue;
        /// <summary>
        /// Non-null exactly when the object is constructed. Only the tag-only constructor sets it,
        /// so an object never switches between primitive and constructed.
        /// </summary>
        private CardDataObjectList m_cdolList;

        public int Tag
        {
            get { return m_nTag; }
            set
            {
                // The upper bound is the largest three-byte tag that Generate can write; zero is
                // rejected as well.
                if (value <= 0 || value > 16777215)
                {
                    throw new ArgumentOutOfRangeException();
                }

                m_nTag = value;
            }
        }

        public int Length
        {
            get { return m_vbValue == null ? 0 : m_vbValue.Length; }
        }

        public byte[] Value
        {
            get { return m_vbValue; }
            set
            {
                // 65535 is the largest length that the two-byte length field written by Generate
                // can hold.
                if (value != null && value.Length > ushort.MaxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }

                // Generate takes a constructed object's value from its child list, so raw bytes
                // assigned here would never be written; the setter throws instead.
                if (m_cdolList != null)
                {
                    throw new InvalidOperationException();
                }

                m_vbValue = value;
            }
        }

        /// <summary>
        /// Reads the value as a big-endian signed integer of up to four bytes; a null or empty
        /// value gives 0. Example: FF 10 gives -1, then -1 &lt;&lt; 8 = -256, plus 0x10 = -240.
        /// </summary>
        public int GetIntegerValue()
        {
            if (m_vbValue == null)
            {
                return 0;
            }

            int iLen = m_vbValue.Length;
            if (iLen > 4)
            {
                throw new FormatException();
            }

            int nResult = 0;
            for (int i = 0; i < iLen; i++)
            {
                if (i == 0)
                {
                    // The sbyte cast sign-extends the first byte, so a set high bit makes the
                    // result negative.
                    nResult = (sbyte)m_vbValue[0];
                }
                else
                {
                    nResult <<= 8;
                    nResult += m_vbValue[i];
                }
            }

            return nResult;
        }

        /// <summary>
        /// Reads up to four bytes little-endian as bit flags, with byte i filling bits 8*i upward.
        /// Example: 01 80 gives 0x8001. A fourth byte with its high bit set makes the int negative.
        /// </summary>
        public int GetBitStringValue()
        {
            if (m_vbValue == null)
            {
                return 0;
            }

            int iLen = m_vbValue.Length;
            if (iLen > 4)
            {
                throw new FormatException();
            }

            int nResult = 0;
            for (int i = 0; i < iLen; i++)
            {
                nResult |= (m_vbValue[i] << (8 * i));
            }

            return nResult;
        }

        public string GetStringValue(Encoding aEncoding)
        {
            if (aEncoding == null)
            {
                throw new ArgumentNullException();
            }

            // A null value gives null rather than an empty string.
            return m_vbValue == null
                       ? null
                       : aEncoding.GetString(m_vbValue, 0, m_vbValue.Length);
        }

        public void SetStringValue(Encoding aEncoding, string sValue)
        {
            if (aEncoding == null)
            {
                throw new ArgumentNullException();
            }

            if (m_cdolList != null)
            {
                throw new InvalidOperationException();
            }

            // A null string clears the value back to empty.
            m_vbValue = sValue == null ? null : aEncoding.GetBytes(sValue);
        }

        public CardDataObjectList List
        {
            get { return m_cdolList; }
        }

        public bool IsConstructed
        {
            get { return m_cdolList != null; }
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// The value size is computed first because the length field's size depends on it. For a
        /// constructed object this recurses through the child list. Example in BER: tag 0x5F20 with
        /// a 200-byte value gives 2 + 2 + 200 = 204.
        /// </summary>
        public int ComputeTotalSize(CardDataObjectEncoding nEncoding)
        {
            int nValLen = ComputeValueSize(nEncoding);
            int nTagLen = ComputeTagSize(nEncoding);
            int nLenLen = ComputeLengthSize(nEncoding, nValLen);

            return nTagLen + nLenLen + nValLen;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds a primitive object. A null value is allowed and means zero length. The array is
        /// stored as passed, not copied.
        /// </summary>
        public CardDataObject(int nTag, byte[] vbValue)
        {
            if (nTag <= 0 || nTag > 16777215 ||
                (vbValue != null && vbValue.Length > 65535))
            {
                throw new ArgumentOutOfRangeException();
            }

            m_nTag = nTag;
            m_vbValue = vbValue;
            m_cdolList = null;
        }

        /// <summary>
        /// Builds a constructed object that starts with an empty child list.
        /// </summary>
        public CardDataObject(int nTag)
        {
            if (nTag <= 0 || nTag > 16777215)
            {
                throw new ArgumentOutOfRangeException();
            }

            m_nTag = nTag;
            m_vbValue = null;
            m_cdolList = new CardDataObjectList();
        }
        #endregion

        #region Static methods
        [System.Diagnostics.CodeAnalysis.SuppressMessage("NDepend", "ND1003:AvoidMethodsTooBigTooComplex", Justification = "TODO")]
        public static CardDataObject Parse(byte[] vbData, ref int nOffset, ref int nLength, CardDataObjectEncoding nEncoding)
        {
            if (vbData == null)
            {
                throw new ArgumentNullException();
            }
            // nOffset equal to the array length is allowed only with zero length, which then
            // returns null.
            if (nOffset < 0 || nLength < 0 || nOffset > vbData.Length || nOffset + nLength > vbData.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            ParseState nState = ParseState.TagStart;
            int nTag = 0, nValLen = 0, nLenBytes = 0;
            bool fConstructed = false;

            // Each pass consumes exactly one header byte. The value bytes are handled after the
            // loop, once Done is reached.
            while (nLength > 0 && nState != ParseState.Done)
            {
                byte bCurBte = vbData[nOffset];

                switch (nState)
                {
                    case ParseState.TagStart:
                        // Padding is skipped only in TagStart. The increment at the bottom of the
                        // loop still consumes it.
                        if (bCurBte == 0x00 || bCurBte == 0xFF)
                        {
                            // padding byte between data objects
                            break;
                        }

                        nTag = bCurBte;
                        // Simple encoding has a single-byte tag and no constructed bit, so Simple
                        // objects always parse as primitive.
                        if (nEncoding == CardDataObjectEncoding.Simple)
                        {
                            nState = ParseState.LengthStart;
                        }
                        else
                        {
                            if (nEncoding == CardDataObjectEncoding.ZkaNotepadF0)
                            {
                                // ZKA control field F0 is primitive although its constructed bit is set
                                fConstructed = (bCurBte & 0x20) != 0 && bCurBte != 0xF0;
                            }
                            else
                            {
                                fConstructed = (bCurBte & 0x20) > 0;
                            }

                            // If the low five bits are all set, the tag continues in the following
                            // bytes.
                            if ((bCurBte & 0x1F) == 0x1F)
                            {
                                nState = ParseState.TagContinuation;
                            }
                            else
                            {
                                nState = ParseState.LengthStart;
                            }
                        }
                        break;

                    case ParseState.TagContinuation:
                        if (bCurBte == 0xFF)
                        {
                            throw new FormatException(LanguageXlat.Catalog.ResUnsupportedTag);
                        }

                        // Tag bytes are accumulated raw, including their continuation bits.
                        // Example: 9F 81 02 yields 0x9F8102. A third byte that still has its high
                        // bit set pushes the tag above 0xFFFF and is rejected, so parsed tags
                        // never exceed three bytes.
                        nTag <<= 8;
                        nTag |= bCurBte;

                        if ((bCurBte & 0x80) == 0)
                        {
                            nState = ParseState.LengthStart;
                        }
                        else if (nTag > 0xFFFF)
                        {
                            throw new FormatException(LanguageXlat.Catalog.ResUnsupportedTag);
                        }
                        break;

                    case ParseState.LengthStart:
                        // A Simple length is one byte from 0 to 0xFE, or the escape 0xFF followed
                        // by two big-endian length bytes.
                        if (nEncoding == CardDataObjectEncoding.Simple)
                        {
                            if (bCurBte == 0xFF)
                            {
                                nLenBytes = 2;
                                nState = ParseState.LengthContinuation;
                            }
                            else
                            {
                                nValLen = bCurBte;
                                nState = ParseState.Done;
                            }
                        }
                        else
                        {
                            // BER short form uses the high bit clear and a length of 0 to 127.
                            // Long form 0x81 or 0x82 gives one or two length bytes. The indefinite
                            // form 0x80 and more than two length bytes are both rejected.
                            if ((bCurBte & 0x80) == 0)
                            {
                                nValLen = bCurBte & 0x7F;
                                nState = ParseState.Done;
                            }
                            else
                            {
                                nLenBytes = bCurBte & 0x7F;
                                if (nLenBytes == 0)
                                {
                                    throw new FormatException(LanguageXlat.Catalog.ResValueTooLong);
                                }
                                if (nLenBytes > 2)
                                {
                                    throw new FormatException(LanguageXlat.Catalog.ResValueTooLong);
                                }
                                nState = ParseState.LengthContinuation;
                            }
                        }
                        break;

                    case ParseState.LengthContinuation:
                        // Length bytes are accumulated big-endian. Example: 82 01 2C gives 0x012C
                        // = 300.
                        nValLen <<= 8;
                        nValLen += bCurBte;
                        nLenBytes--;
                        if (nLenBytes == 0)
                        {
                            nState = ParseState.Done;
                        }
                        break;
                }

                nOffset += 1;
                nLength -= 1;
            }

            // Input ran out while still looking for a tag, either empty or padding only. nOffset
            // and nLength have still moved past any padding.
            if (nState == ParseState.TagStart)
            {
                return null;
            }
            // Input ended inside the tag or length header.
            if (nState != ParseState.Done)
            {
                throw new FormatException(LanguageXlat.Catalog.ResUnsupportedTag);
            }
            
            if (nEncoding == CardDataObjectEncoding.Simple)
            {
                // Simple checks the value against the whole array, not the caller's window.
                if (nValLen > vbData.Length - nOffset)
                {
                    throw new FormatException(LanguageXlat.Catalog.ResValueTooLong);
                }
                // If the value runs past the window, the window is widened to cover it. The later
                // subtraction then leaves nLength at zero.
                if (nValLen > nLength)
                {
                    nLength = nValLen;
                }
            }
            else
            {
                // BER and ZkaNotepadF0 values must fit within the remaining window.
                if (nValLen > nLength)
                {
                    throw new FormatException(LanguageXlat.Catalog.ResMissingValue);
                }
            }

            CardDataObject cdoResult;
            // The value length is removed from the outer window up front. The child list then
            // parses the value region with nValLen as its own window, and nOffset is passed by
            // reference so that parse can move it.
            if (fConstructed)
            {
                cdoResult = new CardDataObject(nTag);
                nLength -= nValLen;
                cdoResult.List.Parse(vbData, ref nOffset, ref nValLen, nEncoding);
            }
            else
            {
                // A zero-length primitive gets a null value, so Value is null and Length is 0.
                if (nValLen > 0)
                {
                    byte[] vbVal = new byte[nValLen];
                    Buffer.BlockCopy(vbData, nOffset, vbVal, 0, nValLen);
                    nOffset += nValLen;
                    nLength -= nValLen;
                    cdoResult = new CardDataObject(nTag, vbVal);
                }
                else
                {
                    cdoResult = new CardDataObject(nTag, null);
                }
            }

            return cdoResult;
        }

        /// <summary>
        /// Parses the first BER object of the whole array; the final offset is discarded and any
        /// trailing bytes are ignored.
        /// </summary>
        public static CardDataObject Parse(byte[] vbData)
        {
            int nDummy = 0;
            int nSize = vbData.Length;

            return Parse(vbData, ref nDummy, ref nSize, CardDataObjectEncoding.BER);
        }

        /// <summary>
        /// Same as Parse(byte[]) but with Simple encoding.
        /// </summary>
        public static CardDataObject ParseSimple(byte[] vbData)
        {
            int nDummy = 0;
            int nSize = vbData.Length;

            return Parse(vbData, ref nDummy, ref nSize, CardDataObjectEncoding.Simple);
        }
        #endregion

        #region Implementation
        public byte[] Generate(CardDataObjectEncoding nEncoding)
        {
            byte[] vbCompleteCdo;

            // The child list is serialized first because its size decides the length field's size.
            byte[] vbValue = m_cdolList != null ? m_cdolList.Generate(nEncoding) : m_vbValue;
            int iValLen = vbValue == null ? 0 : vbValue.Length;

            int nTagLen = ComputeTagSize(nEncoding);
            int nLenLen = ComputeLengthSize(nEncoding, iValLen);

            vbCompleteCdo = new byte[nTagLen + nLenLen + iValLen];

            // write tag
            if (nTagLen == 1)
            {
                vbCompleteCdo[0] = (byte)m_nTag;
            }
            else if (nTagLen == 2)
            {
                vbCompleteCdo[0] = (byte)((m_nTag >> 8) & 0xFF);
                vbCompleteCdo[1] = (byte)(m_nTag & 0xFF);
            }
            else
            {
                vbCompleteCdo[0] = (byte)((m_nTag >> 16) & 0xFF);
                vbCompleteCdo[1] = (byte)((m_nTag >> 8) & 0xFF);
                vbCompleteCdo[2] = (byte)(m_nTag & 0xFF);
            }

            // write length
            if (nLenLen == 1)
            {
                vbCompleteCdo[nTagLen] = (byte)iValLen;
            }
            else if (nLenLen == 2)
            {
                vbCompleteCdo[nTagLen] = 0x81;
                vbCompleteCdo[nTagLen + 1] = (byte)(iValLen & 0xFF);
            }
            else
            {
                if (nEncoding == CardDataObjectEncoding.Simple)
                {
                    vbCompleteCdo[nTagLen] = 0xFF;
                }
                else
                {
                    vbCompleteCdo[nTagLen] = 0x82;
                }
                vbCompleteCdo[nTagLen + 1] = (byte)((iValLen >> 8) & 0xFF);
                vbCompleteCdo[nTagLen + 2] = (byte)(iValLen & 0xFF);
            }

            // write value
            if (vbValue != null)
            {
                // The value bytes follow the tag and length header directly.
                Buffer.BlockCopy(vbValue, 0, vbCompleteCdo, nTagLen + nLenLen, iValLen);
            }

            return vbCompleteCdo;
        }

        /// <summary>
        /// Only constructed objects can be searched; the search itself is delegated to the child
        /// list.
        /// </summary>
        public CardDataObject Find(int nTag, bool fRecurse)
        {
            if (!IsConstructed)
            {
                throw new InvalidOperationException(LanguageXlat.Catalog.ResInValidState);
            }
            return m_cdolList.Find(nTag, fRecurse);
        }
        
        /// <summary>
        /// Prints the tag in hex, the value length in unpadded uppercase hex, and the value bytes.
        /// Example: a 20-byte value shows length "14".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbBuf = new StringBuilder();

            if (m_nTag <= 0xFF)
            {
                sbBuf.Append(CardHex.FromByte((byte) m_nTag));
            }
            else
            {
                sbBuf.Append(CardHex.FromWord(m_nTag));
            }
            sbBuf.Append(' ');

            // The branch tests the raw value rather than the list, so a primitive object with no
            // value also prints the constructed marker.
            if (m_vbValue != null)
            {
                sbBuf.Append(m_vbValue.Length.ToString("X"));
                sbBuf.Append(' ');
                sbBuf.Append(CardHex.FromByteArray(m_vbValue));
            }
            else
            {
                sbBuf.Append("[constructed]");
            }

            return sbBuf.ToString();
        }

        private int ComputeTagSize(CardDataObjectEncoding nEncoding)
        {
            int nResult;

            switch (nEncoding)
            {
                case CardDataObjectEncoding.Simple:
                    // A Simple tag is a single byte. 0xFF is refused, which matches Parse skipping
                    // 0xFF as padding at a tag start.
                    if (m_nTag > 0xFE)
                    {
                        throw new FormatException();
                    }
                    nResult = 1;
                    break;
                case CardDataObjectEncoding.BER:
                    // SPECIAL-CASE IMPORTANT: using the same method for ZKA Notepad F0 Control Field generation         
                    // only support fixed Tag values of only one byte. But in general it's runtime relevant size.
                case CardDataObjectEncoding.ZkaNotepadF0:
                    // The byte count comes from the tag's magnitude. 0x5F20 needs 2 bytes;
                    // 0x9F8102 needs 3.
                    if (m_nTag >= 0x010000)
                    {
                        nResult = 3;
                    }
                    else if (m_nTag >= 0x000100)
                    {
                        nResult = 2;
                    }
                    else
                    {
                        nResult = 1;
                    }
                    break;
                default:
                    throw new InvalidProgramException();
            }

            return nResult;
        }

        private int ComputeLengthSize(CardDataObjectEncoding nEncoding, int nValSize)
        {
            int nResult;

            switch (nEncoding)
            {
                case CardDataObjectEncoding.Simple:
                    // Values of up to 254 bytes fit the one-byte form, because 0xFF is the escape
                    // for a two-byte length.
                    if (nValSize > 254)
                    {
                        nResult = 3;
                    }
                    else
                    {
                        nResult = 1;
                    }
                    break;
                case CardDataObjectEncoding.ZkaNotepadF0:
                    // A ZkaNotepadF0 control field F0 always uses the two-byte 0x81 form, which
                    // limits its value to 255 bytes.
                    if (m_nTag == 0xF0)
                    {
                        if (nValSize > 255)
                        {
                            throw new FormatException();
                        }
                        nResult = 2;
                    }
                    else
                    {
                        // Under ZkaNotepadF0, every tag other than F0 follows the BER sizing
                        // rules.
                        goto case CardDataObjectEncoding.BER;
                    }
                    break;
                case CardDataObjectEncoding.BER:
                    // Lengths 0 to 127 take one byte, 128 to 255 take 0x81 plus one byte, and
                    // larger lengths take 0x82 plus two bytes.
                    if (nValSize > 255)
                    {
                        nResult = 3;
                    }
                    else if (nValSize > 127)
                    {
                        nResult = 2;
                    }
                    else
                    {
                        nResult = 1;
                    }
                    break;
                default:
                    throw new InvalidProgramException();
            }

            return nResult;
        }

        private int ComputeValueSize(CardDataObjectEncoding nEncoding)
        {
            int nResult;

            if (m_cdolList != null)
            {
                // For a constructed object, the value size is the full encoded size of its
                // children.
                nResult = m_cdolList.ComputeTotalSize(nEncoding);
            }
            else
            {
                nResult = m_vbValue == null ? 0 : m_vbValue.Length;
            }

            return nResult;
        }
        #endregion

        #region State decls
        /// <summary>
        /// Header states in the order Parse moves through them; Done ends the header loop.
        /// </summary>
        private enum ParseState 
        {
            TagStart = 0,
            TagContinuation = 1,
            LengthStart = 2,
            LengthContinuation = 3,
            Done = 4,
        }
        #endregion
    }
}
