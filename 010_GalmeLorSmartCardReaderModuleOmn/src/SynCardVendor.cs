/*
 * Reads and writes I2C memory cards by sending escape APDUs with class 0xFF through a CardHandle.
 * SCardI2CInit only records the card type and four parameter bytes in static fields.
 * SCardI2CReadData takes the page size from those fields, so init must run first, and the stored
 * values are shared by every card in the process. Reads ask for at most 252 bytes per call. Writes
 * are sent as one APDU, or as two when the buffer exceeds 250 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace GalmeLor.SmartCard.ReaderModule.Omnikey
{
    /// <summary>
    ///     Vendor specific I2C memory card access through reader escape APDUs.
    /// </summary>
    public class SynCardVendor
    {
        //keep last card param of I2C configuration
        private static int I2cCurCardType = -1;
        private static int I2cEepromSizeHs;
        private static int I2cEepromSize1Addr;
        private static int I2cEepromBlockSize = -1;
        /// <summary>
        /// Page size placed into each read command; stays 0 until SCardI2CInit runs.
        /// </summary>
        private static int I2cPageSize = 0;

        public static int SCardI2CInit(CardHandle memoryCard, [In] byte[] cardParameters,
            int cardType)
        {
            // Types above 27 are refused with -1 and leave the stored settings untouched;
            // otherwise cardParameters must hold at least 4 bytes.
            if (cardType > 27)
            {
                return -1;
            }

            I2cCurCardType = cardType;
            I2cEepromBlockSize = cardParameters[0];
            I2cPageSize = cardParameters[1];
            I2cEepromSizeHs = cardParameters[2];
            I2cEepromSize1Addr = cardParameters[3];
            return (int)PcscError.Success;
        }

        public static byte[] SCardI2CReadData(CardHandle memoryCard, int address, int bytesToRead)
        {
            const int maximumresponse = 0xfc;
            byte[] readResponseBuf = new byte[maximumresponse];
            var originalBytesToRead = bytesToRead;
            // 0xfc = 252 bytes is the most one read command asks for; larger requests are cut to
            // 252.
            if (bytesToRead > maximumresponse)
            {
                bytesToRead = maximumresponse;
            }

            try
            {
                const byte cmdtag = 0xa6;
                const int respttag = 0x9d;
                const byte I2cReadDataTag = 0xa1;

                // [cmd tag][len][0xa2][len][page size][bytes to read][read tag][addr MSB][addr LSB]
                var data = new byte[]
                {
                    cmdtag, 0x07, 0xa2, 0x05, (byte)I2cPageSize, (byte)bytesToRead,
                    I2cReadDataTag, (byte)((address & 0xff00) >> 8), (byte)address
                };

                // Only the low 16 bits of address go into the command, MSB then LSB.
                var cApdu = new CardCommandAPDU(0xff, 0x70, 0x07, 0x6b, data, 256);
                CardResponseAPDU rApdu = memoryCard.SendCommand(cApdu);

                if (!rApdu.IsSuccessful)
                {
                    return null;
                }

                var rfid = rApdu.GetData();

                int idx = 0;
                // The reply must start with tag 0x9D, then a length equal to the requested count,
                // either one byte or 0x82 high low; reading 16 bytes expects 0x9D 0x10 with data
                // from offset 2.
                if (rfid[idx++] != respttag)
                {
                    return null;
                }

                //Length length of number of bytes sent back
                if (rfid[idx] == 0x82 && rfid[idx + 1] == (byte)((bytesToRead & 0xff00) >> 8) && rfid[idx + 2] ==
                    (byte)bytesToRead)
                {
                    idx += 3;
                }
                else if (rfid[idx] == (byte)bytesToRead)
                {
                    idx += 1;
                }
                else
                {
                    return null;
                }

                // Example: 16 requested, 2 header bytes, an 18-byte reply: the buffer is cut to 16
                // bytes and filled with the data.
                if (originalBytesToRead + idx >= rfid.Length)
                {
                    Array.Resize(ref readResponseBuf, rfid.Length - idx);
                    Array.Copy(rfid, idx, readResponseBuf, 0, (rfid.Length - idx));
                }
            }
            catch (Exception)
            {
                // Any exception, such as a reply too short to index, yields null like the other
                // failure paths.
                readResponseBuf = null;
            }

            return readResponseBuf; //data
        }

        public static bool SCardI2CWriteData(CardHandle memoryCard, [In] byte[] writeBuffer,
            int address)
        {
            // An empty buffer still sends the 5-byte header with no data.
            int bytesToWrite = writeBuffer.Length;
            // Header 0x01, then the address as 4 big-endian bytes; address 0x1FA gives 01 00 00 01
            // FA.
            var initAPDU = new byte[5]
                { 0x01, (byte)((address & 0xff000000) >> (24)), (byte)((address & 0xff0000) >> (16)), (byte)((address & 0xff00) >> 8), (byte)address };

            var cApdu = new CardCommandAPDU(0xff, 0x30, 0x00, 0x06, initAPDU);

            //write 250 bytes at a time
            const int maximumPageSize = 250;
            int remaining = bytesToWrite;
            int i = 0;

            // A buffer over 250 bytes sends its first 250 bytes at the original address: 300 bytes
            // at 0x100 go as 250 at 0x100, then 50 at 0x1FA.
            if (bytesToWrite > maximumPageSize)
            {
                cApdu.AppendData(writeBuffer, i, maximumPageSize);
                CardResponseAPDU rApdu = memoryCard.SendCommand(cApdu);
                if (!rApdu.IsSuccessful)
                {
                    return false;
                }

                //update with new values
                remaining -= maximumPageSize;
                address = address + maximumPageSize;
                i += maximumPageSize;
            }

            initAPDU[1] = (byte)((address & 0xff000000) >> (24));
            initAPDU[2] = (byte)((address & 0xff0000) >> (16));
            initAPDU[3] = (byte)((address & 0xff00) >> 8);
            initAPDU[4] = (byte)address;

            // Resetting the data to the refreshed header keeps the first chunk out of the second
            // command.
            cApdu.SetData(initAPDU);

            //write remaining bytes
            cApdu.AppendData(writeBuffer, i, remaining);

            {
                CardResponseAPDU rApdu = memoryCard.SendCommand(cApdu);

                // A failed response for either command returns false at once.
                if (!rApdu.IsSuccessful)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
