/*
 * Builds complete UX301 command frames as byte arrays. Every method chains the frame builder in
 * the same order: length, PID, class id, two-byte app id, then tag or payload bytes. Build then
 * closes the frame with ETX and a checksum. The length passed is the payload string's character
 * count plus a fixed count of the other bytes between the length field and ETX, so each fixed
 * count must change whenever a fixed byte is added or removed.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    [Dependency]
    public class MonerisCommandBuilder : IMonerisCommandBuilder
    {
        public byte[] CreatePosStatus()
        {
            // The count 5 covers PID, class id, the two app-id bytes and the tag, with no payload.
            // The frame before its checksum is 02 00 05 02 0D 00 02 00 03.
            return new MonerisFrameBuilder()
                   .AddLength(null, 5)
                   .AddByte(MonerisConstants.PID)
                   .AddByte(MonerisClassId.PpPos)
                   .AddAppId(MonerisApiId.Status)
                   .AddByte(MonerisTagId.LanStatus)
                   .Build();
        }

        public byte[] CreateTmsInit(string merchantId)
        {
            // The count 4 covers PID, class id and the two app-id bytes, and the merchant id adds
            // its length, so an 8-character id gives 12.
            return new MonerisFrameBuilder()
                   .AddLength(merchantId, 4)
                   .AddByte(MonerisConstants.PID)
                   .AddByte(MonerisClassId.PpTms)
                   .AddAppId(MonerisApiId.TmsInit)
                   .AddString(merchantId)
                   .Build();
        }

        public byte[] CreateHostInit()
        {
            return new MonerisFrameBuilder()
                   .AddLength(null, 5)
                   .AddByte(MonerisConstants.PID)
                   .AddByte(MonerisClassId.PpPos)
                   .AddAppId(MonerisApiId.PpPosInfo)
                   .AddByte(MonerisTagId.Initialization)
                   .Build();
        }

        public byte[] CreatePurchaseTransaction(decimal amount)
        {
            // Converts the amount to cents, zero-padded to at least six digits: 12.34 gives
            // "001234". Larger amounts keep all their digits, so 12345.67 gives "1234567".
            var formattedAmount = (amount * 100).ToString("0").PadLeft(6, '0');

            return new MonerisFrameBuilder()
                   .AddLength(formattedAmount, 5)
                   .AddByte(MonerisConstants.PID)
                   .AddByte(MonerisClassId.PpPos)
                   .AddAppId(MonerisApiId.PpPosInfo)
                   .AddByte(MonerisTagId.Purchase)
                   .AddString(formattedAmount)
                   .Build();
        }

        public byte[] CreateDisplayText(string message)
        {
            // The outer count 8 covers PID, class id, two app-id bytes, IDX, RFX and the inner
            // two-byte length. The inner AddLength carries the message length alone, so "HELLO"
            // gives an outer 13 and an inner 5.
            return new MonerisFrameBuilder()
                   .AddLength(message, 8)
                   .AddByte(MonerisConstants.PID)
                   .AddByte(MonerisClassId.PpLcd)
                   .AddAppId(MonerisApiId.DisplayText)
                   .AddByte(MonerisConstants.IDX)
                   .AddByte(MonerisConstants.RFX)
                   .AddLength(message, 0)
                   .AddString(message)
                   .Build();
        }

        public byte[] CreateGetReceipt()
        {
            // 2000 is written big-endian after the layout option, as 0x07 0xD0.
            var receiptLength = 2000;
            var byte0 = (byte) ((receiptLength >> 8) & 0xFF);
            var byte1 = (byte) (receiptLength & 0xFF);

            return new MonerisFrameBuilder()
                   .AddLength(null, 7)
                   .AddByte(MonerisConstants.PID)
                   .AddByte(MonerisClassId.PpPos)
                   .AddAppId(MonerisApiId.GetReceipt)
                   .AddByte(MonerisConstants.LayoutOptions)
                   .AddByte(byte0)
                   .AddByte(byte1)
                   .Build();
        }
    }
}
