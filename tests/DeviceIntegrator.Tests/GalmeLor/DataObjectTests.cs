using System;
using GalmeLor.SmartCard;
using GalmeLor.SmartCard.DataModule.Wiegand;
using GalmeLor.SmartCard.Util;
using Xunit;

namespace DeviceIntegrator.Tests.GalmeLor
{
    public class DataObjectTests
    {
        private static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));

        [Fact]
        public void Constructed_BER_object_is_parsed_searched_and_regenerated()
        {
            // The 6F template holds 84 and an A5 template. A5 nests 50 and the two-byte tag 9F38.
            byte[] vbFci = Hex("6F 0E 84 02 A000 A5 08 50 02 4142 9F38 01 55");

            CardDataObject aFci = CardDataObject.Parse(vbFci);

            Assert.True(aFci.IsConstructed);
            // A recursive Find looks inside nested templates.
            Assert.Equal(Hex("4142"), aFci.Find(0x50, true).Value);
            Assert.Equal(Hex("55"), aFci.Find(0x9F38, true).Value);
            // A non-recursive Find checks only direct children, and 50 sits inside A5.
            Assert.Null(aFci.Find(0x50, false));
            // Regenerating must give back the parsed input byte for byte.
            Assert.Equal(vbFci, aFci.Generate(CardDataObjectEncoding.BER));
        }

        /// <summary>
        /// In BER, lengths up to 127 take one byte. 200 = 0xC8 needs 81 C8, and 300 = 0x012C needs
        /// 82 01 2C. Simple encoding keeps up to 254 in one byte and uses FF plus two bytes above
        /// that.
        /// </summary>
        [Theory]
        [InlineData(CardDataObjectEncoding.BER, 0x80, 1, "80 01")]
        [InlineData(CardDataObjectEncoding.BER, 0x80, 200, "80 81C8")]
        [InlineData(CardDataObjectEncoding.BER, 0x5F20, 300, "5F20 82012C")]
        [InlineData(CardDataObjectEncoding.Simple, 0x80, 254, "80 FE")]
        [InlineData(CardDataObjectEncoding.Simple, 0x80, 300, "80 FF012C")]
        [InlineData(CardDataObjectEncoding.TLVForm, 0x50, 16, "50 10")]
        public void Tag_and_length_follow_the_encoding(CardDataObjectEncoding nEncoding, int nTag, int nLength, string sHead)
        {
            var aList = new CardDataObjectList();
            aList.Add(nTag, new byte[nLength]);

            byte[] vbEncoded = aList.Generate(nEncoding);

            Assert.Equal(Hex(sHead), vbEncoded[..^nLength]);
            // ComputeTotalSize must agree with Generate so callers can size buffers before
            // encoding.
            Assert.Equal(vbEncoded.Length, aList.ComputeTotalSize(nEncoding));
            int nOffset = 0, nSize = vbEncoded.Length;
            Assert.Equal(nLength, CardDataObject.Parse(vbEncoded, ref nOffset, ref nSize, nEncoding).Length);
        }

        [Fact]
        public void Value_longer_than_the_data_is_refused()
        {
            // The length byte says 5, but only two value bytes follow.
            Assert.Throws<FormatException>(() => CardDataObject.Parse(Hex("50 05 4142")));
        }

        [Theory]
        [InlineData(WiegandDataFormat.HID_H10301, WiegandDataIdentifier.CARD_NUMBER, "02246073", 12345)]
        [InlineData(WiegandDataFormat.HID_H10301, WiegandDataIdentifier.FACILITY_CODE, "02246073", 18)]
        [InlineData(WiegandDataFormat.HID_H10304, WiegandDataIdentifier.CARD_NUMBER, "104d2927c1", 300000)]
        [InlineData(WiegandDataFormat.HID_H10304, WiegandDataIdentifier.FACILITY_CODE, "104d2927c1", 1234)]
        [InlineData(WiegandDataFormat.HID_CORP1000_35, WiegandDataIdentifier.CARD_NUMBER, "06fa13f7e3", 654321)]
        [InlineData(WiegandDataFormat.HID_CORP1000_35, WiegandDataIdentifier.CIC, "06fa13f7e3", 2000)]
        [InlineData(WiegandDataFormat.HID_H10320, WiegandDataIdentifier.CARD_NUMBER, "012345678F", 12345678)]
        [InlineData(WiegandDataFormat.HID_H10301, WiegandDataIdentifier.CARD_NUMBER, "FF246073", 0)]
        public void Wiegand_fields_are_read_from_the_low_bit_up(WiegandDataFormat nFormat, WiegandDataIdentifier nIdentifier, string sRaw, long nExpected)
        {
            Assert.Equal(nExpected, new WiegandData(Hex(sRaw)).Extract(nFormat, nIdentifier));
        }

        [Fact]
        public void Wiegand_bit_count_starts_at_the_first_set_bit()
        {
            // 0x02246073 has its highest set bit at position 25, giving 26 bits. All-zero data
            // gives 0.
            Assert.Equal(26, new WiegandData(Hex("02246073")).BitCount);
            Assert.Equal(0, new WiegandData(new byte[4]).BitCount);
        }
    }
}
