using System.Linq;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command;
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class KasikornFrameTests
    {
        private const byte FS = 0x1C;
        private readonly FrameFormatter _formatter = new();

        public KasikornFrameTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        private static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

        /// <summary>A length as four BCD digits in two bytes: 43 is 00 43.</summary>
        private static byte[] Bcd(int length) => new[] { (byte)(length / 1000 * 16 + length / 100 % 10), (byte)(length / 10 % 10 * 16 + length % 10) };

        private static byte[] Field(string tag, string value) =>
            Ascii(tag).Concat(Bcd(value.Length)).Concat(Ascii(value)).Append(FS).ToArray();

        /// <summary>STX, the data length, the data, ETX and the XOR of everything after STX.</summary>
        private static byte[] Serial(byte[] data)
        {
            var framed = new byte[] { 0x02 }.Concat(Bcd(data.Length)).Concat(data).Append((byte)0x03).ToArray();
            return framed.Append(framed.Skip(1).Aggregate((byte)0, (a, b) => (byte)(a ^ b))).ToArray();
        }

        [Fact]
        public void SaleFrame_HasHeader_AmountAndMerchantFields_InASerialEnvelopeWithLrc()
        {
            var frame = new FrameBuilder(_formatter).BuildSaleFrame(new SaleCommand(1250, 2));

            var data = Ascii("60000000003020000").Append(FS)
                .Concat(Field("40", "000000001250")).Concat(Field("45", "2")).ToArray();
            Assert.Equal(Serial(data), frame);
        }

        [Fact]
        public void SettleFrame_WithoutMerchant_LeavesOutTheMerchantField()
        {
            var frame = new FrameBuilder(_formatter).BuildSettleFrame(new SettleCommand(0));

            Assert.Equal(Serial(Ascii("60000000003050000").Append(FS).Concat(Field("HN", "999")).ToArray()), frame);
        }

        [Theory]
        [InlineData("00", TransactionStatusOut.Authorised, true)]
        [InlineData("ND", TransactionStatusOut.NotAuthorised, false)]
        [InlineData("TO", TransactionStatusOut.TimeoutReached, false)]
        [InlineData("UC", TransactionStatusOut.Cancelled, false)]
        [InlineData("ED", TransactionStatusOut.ConnectionFailure, false)]
        [InlineData("ZZ", TransactionStatusOut.NotAuthorised, false)]
        public void CardResponse_CodeMapsToTheResult_FieldsReadOnlyWhenApproved(string code, TransactionStatusOut expected, bool approved)
        {
            var data = Ascii("60000000003020" + code + "0").Append(FS)
                .Concat(Field("01", "AB1234")).Concat(Field("D2", "VISA ")).Concat(Field("D3", "123456789012")).ToArray();

            var decomposed = new FrameDecomposer(_formatter).Decompose<CardOperationDecomposedResponse>(Serial(data));
            var result = new TransactionResultDto(decomposed.Outcome);

            Assert.Equal((approved, expected, approved ? "AB1234" : null, approved ? "123456789012" : null),
                (decomposed.IsValid, result.TransactionStatusOut, decomposed.Outcome.ApprovalCode, result.GetPaymentNumber()));
            Assert.Equal(approved, result.CreditCardInfo.HasValue);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MalformedFrame_WithoutEtxOrNotPosData_IsNotDecomposed(bool dropEtx)
        {
            var frame = Serial(Ascii(dropEtx ? "60000000003020000" : "50000000003020000").Append(FS).ToArray());
            if (dropEtx)
                frame[^2] = 0x00;

            Assert.Null(new FrameDecomposer(_formatter).Decompose<CardOperationDecomposedResponse>(frame));
        }

        [Theory]
        [InlineData(new byte[] { 0x06 }, true)]
        [InlineData(new byte[] { 0x15 }, true)]
        [InlineData(new byte[0], true)]
        [InlineData(new byte[] { 0x02, 0x00 }, false)]
        public void AckNackAndEmptyFrames_AreSkipped(byte[] frame, bool skipped)
        {
            Assert.Equal(skipped, new FrameDecomposer(_formatter).CanSkipFrame(frame));
        }
    }
}
