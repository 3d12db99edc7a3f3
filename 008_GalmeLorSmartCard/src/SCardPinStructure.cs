/*
 * Serializes PIN entry settings plus a trailing data payload into the byte buffers returned by
 * BuildModify and BuildPinVerify. Both builders take three packed bytes and the length limits from
 * aPinBlock, the timeout and validation properties from this class, and the current UI culture's
 * LCID. They then append vbData after a four-byte length. aPinBlock and vbData must be set before
 * either builder runs, or it throws NullReferenceException. Invalid pin block settings surface as
 * NotSupportedException from aPinBlock's methods.
 */
namespace GalmeLor.SmartCard
{
    public class SCardPinStructure
    {
        private SCardPinBlock _mPINBlockString;
        private byte _wTimeOut;
        private byte _wTimeOut2;
        private byte _bInsertionOffsetOld;
        private byte _bInsertionOffsetNew;
        private byte _bConfirmPIN;
        private byte _mValidationCondition;
        private byte[] _vbData;

        /// <summary>
        /// Builds a fixed 24-byte header followed by vbData. The header holds the timeouts, the
        /// packed format bytes, the old and new insertion offsets, the PIN length limits, the
        /// confirmation and validation bytes, the message settings, the language, the prologue and
        /// the payload length. A 10-byte vbData yields a 34-byte array.
        /// </summary>
        public byte[] BuildModify()
        {
            var buf = new byte[(24 + vbData.Length) - 1 + 1];
            buf[0] = bTimeOut;
            buf[1] = bTimeOut2;
            buf[2] = aPinBlock.FormatStringByte();
            buf[3] = aPinBlock.PinBlockStringByte();
            buf[4] = aPinBlock.PinLengthFormatByte();
            buf[5] = bInsertionOffsetOld;
            buf[6] = bInsertionOffsetNew;
            // NbCharMax and NbCharMin are truncated to a byte, so a value of 300 is written as 44.
            buf[7] = (byte)aPinBlock.NbCharMax;
            buf[8] = (byte)aPinBlock.NbCharMin;
            buf[9] = bConfirmPIN;
            buf[10] = bEntryValidationCondition;
            buf[11] = 0xFF;  // bNumberMessage
            // The LCID is narrowed to 16 bits and written with BitConverter, in the machine's byte
            // order.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes((short)System.Globalization.CultureInfo.CurrentUICulture.LCID), 0, buf, 12, 2);
            buf[14] = 0x00; // bMsgIndex1
            buf[15] = 0x01; // bMsgIndex2
            buf[16] = 0x02; // bMsgIndex3
            buf[17] = 0x00; // bTeoPrologue[0]
            buf[18] = 0x00; // bTeoPrologue[1]
            buf[19] = 0x00; // bTeoPrologue[2]
            // The payload length is written as a four-byte int just before the payload, also in
            // machine byte order.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(vbData.Length), 0, buf, 20, 4);
            System.Buffer.BlockCopy(vbData, 0, buf, 24, vbData.Length);
            return buf;
        }

        /// <summary>
        /// Works like BuildModify but leaves out the insertion offsets and the confirmation byte.
        /// That gives a 19-byte header, so a 10-byte vbData yields 29 bytes, and the later fields
        /// sit at lower offsets.
        /// </summary>
        public byte[] BuildPinVerify()
        {
            var buf = new byte[(19 + vbData.Length) - 1 + 1];
            buf[0] = bTimeOut;
            buf[1] = bTimeOut2;
            buf[2] = aPinBlock.FormatStringByte();
            buf[3] = aPinBlock.PinBlockStringByte();
            buf[4] = aPinBlock.PinLengthFormatByte();
            buf[5] = (byte)aPinBlock.NbCharMax;
            buf[6] = (byte)aPinBlock.NbCharMin;
            buf[7] = bEntryValidationCondition;
            buf[8] = 0x01; // bNumberMessage
            System.Buffer.BlockCopy(System.BitConverter.GetBytes((short)System.Globalization.CultureInfo.CurrentUICulture.LCID), 0, buf, 9, 2);
            // A new array is already zero-filled, so these four writes only spell out the layout.
            buf[11] = 0x00;
            buf[12] = 0x00;
            buf[13] = 0x00;
            buf[14] = 0x00;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(vbData.Length), 0, buf, 15, 4);
            System.Buffer.BlockCopy(vbData, 0, buf, 19, vbData.Length);
            return buf;
        }

        public SCardPinBlock aPinBlock
        {
            get
            {
                return _mPINBlockString;
            }
            set
            {
                _mPINBlockString = value;
            }
        }

        public byte bTimeOut
        {
            get
            {
                return _wTimeOut;
            }
            set
            {
                _wTimeOut = value;
            }
        }

        public byte bTimeOut2
        {
            get
            {
                return _wTimeOut2;
            }
            set
            {
                _wTimeOut2 = value;
            }
        }

        public byte bInsertionOffsetOld
        {
            get
            {
                return _bInsertionOffsetOld;
            }
            set
            {
                _bInsertionOffsetOld = value;
            }
        }

        public byte bInsertionOffsetNew
        {
            get
            {
                return _bInsertionOffsetNew;
            }
            set
            {
                _bInsertionOffsetNew = value;
            }
        }

        public byte bConfirmPIN
        {
            get
            {
                return _bConfirmPIN;
            }
            set
            {
                _bConfirmPIN = value;
            }
        }

        public byte bEntryValidationCondition
        {
            get
            {
                return _mValidationCondition;
            }
            set
            {
                _mValidationCondition = value;
            }
        }

        public byte[] vbData
        {
            get
            {
                return _vbData;
            }
            set
            {
                _vbData = value;
            }
        }
    }
}
