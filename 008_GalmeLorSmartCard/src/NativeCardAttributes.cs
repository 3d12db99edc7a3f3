using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GalmeLor.SmartCard
{
	/// <summary>PC/SC calls of winscard.dll used by SCardComm, SCardResourceManager and SCardReaderCapabilities.</summary>
	internal static class NativeCardAttributes
	{
		/// <summary>
		/// No path is given, so the system copy is loaded; where it is absent, every call throws
		/// DllNotFoundException.
		/// </summary>
		private const string WinSCard = "winscard.dll";

		/// <summary>SCARD_IO_REQUEST; a class, so it is passed as a pointer.</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal class IoRequest
		{
			/// <summary>
			/// nLength must hold the byte size of the header, 8 for this layout, because PC/SC
			/// reads it as the header length.
			/// </summary>
			public uint nProtocol;
			public uint nLength;
		}

		/// <summary>
		/// Every call returns a PC/SC status code rather than throwing; callers compare it with
		/// PcscError.Success.
		/// </summary>
		[DllImport(WinSCard)]
		internal static extern uint SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

		[DllImport(WinSCard)]
		internal static extern uint SCardReleaseContext(IntPtr hContext);

		/// <summary>
		/// The result is a multi-string: names are separated by '\0' and ended by an extra '\0'.
		/// pcchReaders counts chars, including those nulls.
		/// </summary>
		[DllImport(WinSCard, EntryPoint = "SCardListReadersW", CharSet = CharSet.Unicode)]
		internal static extern uint SCardListReaders(IntPtr hContext, string mszGroups, [Out] char[] mszReaders, ref uint pcchReaders);

		[DllImport(WinSCard, EntryPoint = "SCardConnectW", CharSet = CharSet.Unicode)]
		internal static extern uint SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

		[DllImport(WinSCard)]
		internal static extern uint SCardReconnect(IntPtr hCard, uint dwShareMode, uint dwPreferredProtocols, uint dwInitialization, out uint pdwActiveProtocol);

		[DllImport(WinSCard)]
		internal static extern uint SCardDisconnect(IntPtr hCard, uint dwDisposition);

		[DllImport(WinSCard)]
		internal static extern uint SCardBeginTransaction(IntPtr hCard);

		[DllImport(WinSCard)]
		internal static extern uint SCardEndTransaction(IntPtr hCard, uint dwDisposition);

		/// <summary>
		/// pcchReaderLen counts chars and pcbAtrLen counts bytes; each goes in as a capacity and
		/// comes back as the length used.
		/// </summary>
		[DllImport(WinSCard, EntryPoint = "SCardStatusW", CharSet = CharSet.Unicode)]
		internal static extern uint SCardStatus(IntPtr hCard, StringBuilder szReaderName, ref uint pcchReaderLen, out uint pdwState, out uint pdwProtocol, byte[] pbAtr, ref uint pcbAtrLen);

		/// <summary>
		/// pcbRecvLength goes in as the size of pbRecvBuffer and comes back as the number of bytes
		/// received.
		/// </summary>
		[DllImport(WinSCard)]
		internal static extern uint SCardTransmit(IntPtr hCard, [In] IoRequest pioSendPci, byte[] pbSendBuffer, uint cbSendLength, [In, Out] IoRequest pioRecvPci, [Out] byte[] pbRecvBuffer, ref uint pcbRecvLength);

		[DllImport(WinSCard)]
		internal static extern uint SCardControl(IntPtr hCard, uint dwControlCode, byte[] lpInBuffer, uint nInBufferSize, [Out] byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned);

		[DllImport(WinSCard)]
		internal static extern uint SCardGetAttrib(IntPtr hCard, uint dwAttrId, [Out] byte[] pbAttr, ref uint pcbAttrLen);
	}
}
