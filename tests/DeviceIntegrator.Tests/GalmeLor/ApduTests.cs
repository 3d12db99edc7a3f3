/*
 * Tests for the smart-card APDU types. Each test builds a command, response, PIN control or CT-API
 * config and compares its encoded bytes or flags with hex written in the test. Hex removes the
 * spaces that the expected strings use to split header, data and trailer. One test reaches the
 * non-public BuildPinBlock by reflection, so renaming that method breaks it at run time, not at
 * compile time.
 */
using System;
using System.Linq;
using System.Reflection;
using GalmeLor.SmartCard;
using Xunit;

namespace DeviceIntegrator.Tests.GalmeLor
{
    public class ApduTests
    {
        private static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));

        /// <summary>
        /// Each row gives Lc, Le, the bytes around the data, and the ISO 7816-4 case. Short Le 256
        /// is encoded as 00. Any length above 256 switches to the extended form. For example, the
        /// row 3, 257 writes Lc as 000003, then data 000102, then Le as two bytes 0101.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "00A40400", "", 1, false)]
        [InlineData(0, 256, "00A40400", "00", 2, false)]
        [InlineData(0, 17, "00A40400", "11", 2, false)]
        [InlineData(2, 0, "00A40400 02", "", 3, false)]
        [InlineData(2, 256, "00A40400 02", "00", 4, false)]
        [InlineData(0, 65536, "00A40400", "000000", 2, true)]
        [InlineData(0, 300, "00A40400", "00012C", 2, true)]
        [InlineData(256, 0, "00A40400 000100", "", 3, true)]
        [InlineData(3, 257, "00A40400 000003", "0101", 4, true)]
        [InlineData(300, 256, "00A40400 00012C", "0100", 4, true)]
        public void Command_is_encoded_by_case(int nLc, int nLe, string sHeader, string sTrailer, int nCase, bool fExtended)
        {
            // The data is 0, 1, 2, and so on, so the expected command is the header, these same
            // bytes, then the trailer.
            byte[] vbData = Enumerable.Range(0, nLc).Select(i => (byte)i).ToArray();
            var aCommand = new CardCommandAPDU(0x00, 0xA4, 0x04, 0x00, vbData, nLe);

            Assert.Equal(nCase, aCommand.Case);
            Assert.Equal(fExtended, aCommand.IsExtended);
            Assert.Equal(Hex(sHeader).Concat(vbData).Concat(Hex(sTrailer)).ToArray(), aCommand.GenerateBytes());
        }

        [Fact]
        public void Clone_does_not_share_data_and_appended_data_follows()
        {
            // Clone must copy the data array: writing 9 into the copy still leaves the original's
            // data as 0102.
            var aCommand = new CardCommandAPDU(0x00, 0xD6, 0x00, 0x00, new byte[] { 1, 2 });
            var aCopy = (CardCommandAPDU)aCommand.Clone();
            aCopy.GetData()[0] = 9;
            // Only one byte, 03 at index 2, is appended, which raises the copy's Lc from 02 to 03.
            aCopy.AppendData(new byte[] { 7, 8, 3 }, 2, 1);

            Assert.Equal(Hex("00D6000002 0102"), aCommand.GenerateBytes());
            Assert.Equal(Hex("00D6000003 090203"), aCopy.GenerateBytes());
        }

        /// <summary>
        /// The status word is the last two bytes. Rows show 61xx counted as success, 62xx as a
        /// warning, and 6Axx and 6Fxx as errors. Lr is the byte count before the status word, for
        /// example 2 for 0102 6F00.
        /// </summary>
        [Theory]
        [InlineData("9000", 0x9000, true, false, false)]
        [InlineData("6110", 0x6110, true, false, false)]
        [InlineData("6283", 0x6283, false, true, false)]
        [InlineData("6A82", 0x6A82, false, false, true)]
        [InlineData("0102 6F00", 0x6F00, false, false, true)]
        public void Response_status_word_is_classified(string sResponse, int nSW, bool fSuccess, bool fWarning, bool fError)
        {
            var aResponse = CardResponseAPDU.ParseBytes(Hex(sResponse));

            Assert.Equal(nSW, aResponse.SW);
            Assert.Equal(fSuccess, aResponse.IsSuccessful);
            Assert.Equal(fWarning, aResponse.IsWarning);
            Assert.Equal(fError, aResponse.IsError);
            Assert.Equal(Hex(sResponse), aResponse.GenerateBytes());
            Assert.Equal(Hex(sResponse).Length - 2, aResponse.Lr);
        }

        [Fact]
        public void Response_shorter_than_status_word_is_rejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => CardResponseAPDU.ParseBytes(new byte[] { 0x90 }));
        }

        /// <summary>
        /// Format 2 writes control nibble 2, the PIN length, the digits, then F padding: 24 1234
        /// FF…. BCD packs the digits over the template's F bytes. ASCII writes the characters over
        /// its zero bytes.
        /// </summary>
        [Theory]
        [InlineData(PinEncodingIdentifier.Format2PinBlock, "1234", "0020008108 FFFFFFFFFFFFFFFF", "0020008108 241234FFFFFFFFFF")]
        [InlineData(PinEncodingIdentifier.BCD, "12345", "0020008104 FFFFFFFF", "0020008104 12345FFF")]
        [InlineData(PinEncodingIdentifier.Ascii, "ab1", "0020008104 00000000", "0020008104 61623100")]
        public void Pin_is_encoded_into_the_verify_template(PinEncodingIdentifier nEncoding, string sPin, string sTemplate, string sExpected)
        {
            byte[] vbTemplate = Hex(sTemplate);
            var aTemplate = new CardCommandAPDU(vbTemplate[0], vbTemplate[1], vbTemplate[2], vbTemplate[3], vbTemplate.Skip(5).ToArray());
            var aControl = new CardPinControl(aTemplate, nEncoding, 0);

            Assert.Equal(Hex(sExpected), aControl.BuildCardCommandAPDU(sPin).GenerateBytes());
            // Building a command must leave the template's own bytes unchanged.
            Assert.Equal(Hex(sTemplate), aTemplate.GenerateBytes());
        }

        [Fact]
        public void CtApi_configs_are_equal_only_with_the_same_dll_name()
        {
            // Equality here depends on the library name; both configs carry the same number.
            Assert.False(new CardCtApiConfig("ctapi32.dll", 1).Equals(new CardCtApiConfig("api32.dll", 1)));
            Assert.True(new CardCtApiConfig().Equals(new CardCtApiConfig()));
        }

        [Fact]
        public void Format2_reader_pin_block_has_the_pin_after_the_control_and_length_nibbles()
        {
            var aControl = new CardPinControl(new CardCommandAPDU(0x00, 0x20, 0x00, 0x81, new byte[8]), PinEncodingIdentifier.Format2PinBlock, 0);
            var aPinBlock = (SCardPinBlock)typeof(CardPinControl).GetMethod("BuildPinBlock", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(aControl, null);

            // bmFormatString: PIN at byte 1, BCD; bmPINBlockString: 4-bit length, 8-byte block; bmPINLengthFormat: length at bit 4
            Assert.Equal(Hex("89 48 04"), new SCardPinStructure { aPinBlock = aPinBlock, vbData = new byte[0] }.BuildPinVerify()[2..5]);
        }

        [Fact]
        public void Pin_with_a_non_digit_is_refused_for_numeric_encodings()
        {
            var aControl = new CardPinControl(new CardCommandAPDU(0x00, 0x20, 0x00, 0x81, new byte[8]), PinEncodingIdentifier.Format2PinBlock, 0);

            // Both a letter in the PIN and a three-digit PIN make the build return null rather
            // than throw.
            Assert.Null(aControl.BuildCardCommandAPDU("12a4"));
            Assert.Null(aControl.BuildCardCommandAPDU("123"));
        }
    }
}
