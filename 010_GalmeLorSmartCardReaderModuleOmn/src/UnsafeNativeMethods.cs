using System;
using System.Runtime.InteropServices;

namespace GalmeLor.SmartCard.ReaderModule.Omnikey
{
    public sealed class UnsafeNativeMethods
    {
        [DllImport("scardsynx64.dll", EntryPoint = "SCardCLICCTransmit", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardCLICCTransmit3(IntPtr hCard, [In] byte[] commandBuffer,
            uint commandBufferSize,
            [Out] byte[] responseBuffer, out uint responseBufferSize);

        [DllImport("scardsyn.dll", EntryPoint = "SCardCLICCTransmit", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardCLICCTransmit2(IntPtr hCard, [In] byte[] commandBuffer,
            uint commandBufferSize,
            [Out] byte[] responseBuffer, out uint responseBufferSize);

        [DllImport("scardsyn.dll", EntryPoint = "SCardI2CInit", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardI2CInit3(IntPtr hCard, [In] byte[] cardParameters, int cardType);

        [DllImport("scardsynx64.dll", EntryPoint = "SCardI2CInit", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardI2CInit2(IntPtr hCard, [In] byte[] cardParameters, int cardType);


        [DllImport("scardsyn.dll", EntryPoint = "SCardI2CReadData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardI2CReadData3(IntPtr hCard, [Out] byte[] readBuffer, uint readBufferSize,
            uint address,
            uint bytesToRead);

        [DllImport("scardsynx64.dll", EntryPoint = "SCardI2CReadData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardI2CReadData2(IntPtr hCard, [Out] byte[] readBuffer, uint readBufferSize,
            uint address, uint bytesToRead);

        [DllImport("scardsyn.dll", EntryPoint = "SCardI2CWriteData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardI2CWriteData3(IntPtr hCard, [In] byte[] writeBuffer, uint writeBufferSize,
            uint address, uint bytesToWrite);

        [DllImport("scardsynx64.dll", EntryPoint = "SCardI2CWriteData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCardI2CWriteData2(IntPtr hCard, [In] byte[] writeBuffer, uint writeBufferSize,
            uint address, uint bytesToWrite);

        [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPReadData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCard2WBPReadData(IntPtr hCard, uint bytesToRead, [Out] byte[] readBuffer,
            uint address);

        [DllImport("scardsynx64.dll", EntryPoint = "SCard2WBPReadData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCard2WBPReadData2(IntPtr hCard, uint bytesToRead, [Out] byte[] readBuffer,
            uint address);

        [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPWriteData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCard2WBPWriteData3(IntPtr hCard, uint bytesToWrite, [In] byte[] writeBuffer,
            uint address);

        [DllImport("scardsynx64.dll", EntryPoint = "SCard2WBPWriteData", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCard2WBPWriteData2(IntPtr hCard, uint bytesToWrite, [In] byte[] writeBuffer,
            uint address);

        [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPPresentPIN", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCard2WBPPresentPIN(IntPtr hCard, uint sw, [In] byte[] pin);

        [DllImport("scardsynx64.dll", EntryPoint = "SCard2WBPPresentPIN", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SCard2WBPPresentPIN2(IntPtr hCard, uint sw, [In] byte[] pin);

        /// <summary>
        ///     Transmits a command to a contactless card and trims the response buffer to the received length.
        /// </summary>
        /// <param name="hCard">Access to native PC/SC handle of the card inserted into the reader.</param>
        /// <param name="commandBuffer">Command bytes to send.</param>
        /// <param name="responseBuffer">Buffer to receive the response; resized to the received length.</param>
        /// <returns>Result code of the native call.</returns>
        public static int SCardCLICCTransmit(IntPtr hCard, byte[] commandBuffer, ref byte[] responseBuffer)
        {
            uint commandBufferSize = (uint)commandBuffer.Length;
            uint responseBufferSize = (uint)responseBuffer.Length;
            int result = IntPtr.Size == 8
                ? SCardCLICCTransmit3(hCard, commandBuffer, commandBufferSize, responseBuffer, out responseBufferSize)
                : SCardCLICCTransmit2(hCard, commandBuffer, commandBufferSize, responseBuffer, out responseBufferSize);
            Array.Resize(ref responseBuffer, (int)responseBufferSize);
            return result;
        }

        /// <summary>
        ///     Initializes the hardware specific card parameters for I2C smart cards.
        /// </summary>
        /// <param name="hCard">Access to native PC/SC handle of the memory card inserted into the reader.</param>
        /// <param name="cardParameters">Buffer of parameters as passed.</param>
        /// <param name="cardType">Card type as used by the PC/SC client.</param>
        /// <returns>Result code of the native call.</returns>
        /// <remarks>
        ///     (Omnikey X.21) This function should only be used with I2C cards.
        /// </remarks>
        public static int SCardI2CInit(IntPtr hCard, [In] byte[] cardParameters, int cardType)
        {
            if (IntPtr.Size == 8)
            {
                return SCardI2CInit2(hCard, cardParameters, cardType);
            }

            return SCardI2CInit3(hCard, cardParameters, cardType);
        }

        /// <summary>
        ///     Reads data from I2C smart cards.
        /// </summary>
        /// <param name="hCard">Access to native PC/SC handle of the memory card inserted into the reader.</param>
        /// <param name="readBuffer">Buffer to receive data.</param>
        /// <param name="readBufferSize">Length of buffer given.</param>
        /// <param name="address">Start address within the card's memory where read has to start.</param>
        /// <param name="bytesToRead">Number of byte to read.</param>
        /// <returns>Result code of the native call.</returns>
        /// <remarks>
        ///     (Omnikey X.21) This function should only be used with I2C cards.
        /// </remarks>
        public static int SCardI2CReadData(IntPtr hCard, [Out] byte[] readBuffer, int readBufferSize, int address,
            int bytesToRead)
        {
            if (IntPtr.Size == 8)
            {
                return SCardI2CReadData2(hCard, readBuffer, (uint)readBufferSize, (uint)address,
                    (uint)bytesToRead);
            }

            return SCardI2CReadData3(hCard, readBuffer, (uint)readBufferSize, (uint)address, (uint)bytesToRead);
        }

        /// <summary>
        ///     Writes data to I2C smart cards.
        /// </summary>
        /// <param name="hCard">Access to native PC/SC handle of the memory card inserted into the reader.</param>
        /// <param name="writeBuffer">Buffer containing the data to be written.</param>
        /// <param name="writeBufferSize">Length of given buffer.</param>
        /// <param name="address">Start address within the card's memory where write has to start.</param>
        /// <param name="bytesToWrite">Number of byte to write.</param>
        /// <returns>Result code of the native call.</returns>
        /// <remarks>
        ///     (Omnikey X.21) This function should only be used with I2C cards.
        ///     (Omnikey X.05) For using 2WBP, refer to <see cref="SCard2WBPWriteData(IntPtr, int, byte[], int)" />.
        /// </remarks>
        public static int SCardI2CWriteData(IntPtr hCard, [In] byte[] writeBuffer, int writeBufferSize, int address,
            int bytesToWrite)
        {
            if (IntPtr.Size == 8)
            {
                return SCardI2CWriteData2(hCard, writeBuffer, (uint)writeBufferSize, (uint)address,
                    (uint)bytesToWrite);
            }

            return SCardI2CWriteData3(hCard, writeBuffer, (uint)writeBufferSize, (uint)address, (uint)bytesToWrite);
        }

        /// <summary>
        ///     Writes data to contact smart cards.
        /// </summary>
        /// <param name="hCard">Access to native PC/SC handle of the contact smart card inserted into the reader.</param>
        /// <param name="bytesToWrite">Number of bytes to write.</param>
        /// <param name="writeBuffer">Buffer containing the data to be written.</param>
        /// <param name="address">Start address within the card's memory where write has to start.</param>
        /// <returns>Result code of the native call.</returns>
        /// <remarks>
        ///     (Omnikey X.21) For I2C smart cards, refer to <see cref="SCardI2CWriteData(IntPtr, byte[], int, int, int)" />
        ///     .
        /// </remarks>
        public static int SCard2WBPWriteData(IntPtr hCard, int bytesToWrite, [In] byte[] writeBuffer, int address)
        {
            if (IntPtr.Size == 8)
            {
                return SCard2WBPWriteData2(hCard, (uint)bytesToWrite, writeBuffer, (uint)address);
            }

            return SCard2WBPWriteData3(hCard, (uint)bytesToWrite, writeBuffer, (uint)address);
        }
    }
}
