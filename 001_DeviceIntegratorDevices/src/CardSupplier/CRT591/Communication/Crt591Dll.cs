/*
 * P/Invoke declarations into the native CRT_591.dll for serial and USB connections. Both command
 * entry points take a handle, an address, command and parameter bytes and outgoing data. They
 * return the reply type, three status bytes and reply data through ref and buffer arguments.
 */
using System.Runtime.InteropServices;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once IdentifierTypo
    internal class Crt591Dll
    {
        [DllImport("CRT_591.dll")]
        public static extern uint CommOpen(string port);

        [DllImport("CRT_591.dll")]
        public static extern long CommOpenWithBaut(string port, uint Baudrate);

        [DllImport("CRT_591.dll")]
        public static extern int CommClose(uint ComHandle);

        /// <summary>
        /// RxData must be allocated by the caller; the native side writes into it and reports the
        /// length through RxDataLen.
        /// </summary>
        [DllImport("CRT_591.dll")]
        public static extern int ExecuteCommand(uint ComHandle, byte TxAddr, byte TxCmCode, byte TxPmCode, ushort TxDataLen, byte[] TxData, ref byte RxReplyType, ref byte RxStCode0, ref byte RxStCode1, ref byte RxStCode2, ref ushort RxDataLen, byte[] RxData);

        // USB API
        [DllImport("CRT_591.dll")]
        public static extern uint CRT591UOpen();

        [DllImport("CRT_591.dll")]
        public static extern int CRT591UClose(uint ComHandle);

        [DllImport("CRT_591.dll")]
        public static extern int USB_ExeCommand(uint ComHandle, byte TxAddr, byte TxCmCode, byte TxPmCode, ushort TxDataLen, byte[] TxData, ref byte RxReplyType, ref byte RxStCode0, ref byte RxStCode1, ref byte RxStCode2, ref ushort RxDataLen, byte[] RxData);
    }
}
