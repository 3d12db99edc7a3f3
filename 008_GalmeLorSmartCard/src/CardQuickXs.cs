/*
 * Builds ISO 7816-4 style command APDUs for selecting applications and files and for reading and
 * writing transparent and record files, each stamped with the class byte held in CLA. Every
 * command goes through SendCommandEx, which hands it to the inherited SendCommand and, depending
 * on the status word, makes at most one follow-up exchange: a GET RESPONSE to fetch pending data,
 * or a resend of the same command with a corrected Le. Set CLA before the first command; until
 * then it is zero.
 */
using System;
using System.Diagnostics;

namespace GalmeLor.SmartCard
{
	public class CardQuickXs: CardPcScTerminalBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte m_CLA;

		public CardQuickXs(SCardResourceManager aResourceManager): base(aResourceManager)
		{
		}

		public byte CLA
		{
			get
			{
				return m_CLA;
			}
			set
			{
				m_CLA = value;
			}
		}

		public CardResponseAPDU SelectApplication(byte[] vbApplicationID)
		{
			if (vbApplicationID == null)
			{
				throw new ArgumentNullException();
			}
			if (vbApplicationID.Length == 0 || vbApplicationID.Length > 256)
			{
				throw new ArgumentException();
			}

			// INS 0xA4 with P1 0x04 selects by name, here the application identifier; P2 0x0C asks
			// the card to return no file control information, so a bare status word is the
			// expected reply.
			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xA4, 0x04, 0x0C, vbApplicationID);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU SelectRoot()
		{
			// 0x3F00 is the master file identifier, selected with P1 0x00 so the card starts from
			// its root.
			byte[] vbParameters = new byte[2] { 0x3F, 0x00 };

			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xA4, 0x00, 0x0C, vbParameters);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU SelectFile(int nFileID)
		{
			if (nFileID < 0 || nFileID > 65535)
			{
				throw new ArgumentOutOfRangeException();
			}

			// The 16-bit identifier is sent big-endian: 0x2F01 becomes the bytes 0x2F, 0x01.
			byte[] vbParameters = new byte[2] { (byte)((nFileID >> 8) & 0xFF), (byte)(nFileID & 0xFF) };

			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xA4, 0x02, 0x0C, vbParameters);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU ReadBinary(int nOffset, byte nLength)
		{
			// The 32767 limit keeps bit 8 of P1 clear; with it set the card would read P1 as a
			// short file identifier, the form the other overload uses. Offset 0x0123 goes out as
			// P1 0x01, P2 0x23.
			if (nOffset < 0 || nOffset > 32767)
			{
				throw new ArgumentOutOfRangeException();
			}

			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xB0, (byte)((nOffset >> 8) & 0xFF), (byte)(nOffset & 0xFF), (int)nLength);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU ReadBinary(byte nSFI, byte nOffset, byte nLength)
		{
			if (nSFI > 31)
			{
				throw new ArgumentOutOfRangeException();
			}

			// Setting bit 8 of P1 selects the short-file-identifier form, with the identifier in
			// the low five bits and the offset limited to one byte in P2; nSFI 5 gives P1 0x85.
			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xB0, (byte)(0x80 | nSFI), nOffset, (int)nLength);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU UpdateBinary(int nOffset, byte[] vbData)
		{
			if (nOffset < 0 || nOffset > 32767)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (vbData.Length == 0 || vbData.Length > CardResponseAPDU.MAXSHORTLR)
			{
				throw new ArgumentException();
			}

			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xD6, (byte)((nOffset >> 8) & 0xFF), (byte)(nOffset & 0xFF), vbData);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU WriteBinary(int nOffset, byte[] vbData)
		{
			if (nOffset < 0 || nOffset > 32767)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (vbData.Length == 0 || vbData.Length > CardResponseAPDU.MAXSHORTLR)
			{
				throw new ArgumentException();
			}

			// INS 0xD0 is WRITE BINARY, whereas UpdateBinary sends 0xD6; offset and length rules
			// are the same for both.
			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xD0, (byte)((nOffset >> 8) & 0xFF), (byte)(nOffset & 0xFF), vbData);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU ReadRecord(byte nRecNo, byte nLength)
		{
			// P2 0x04 tells the card that P1 holds the record number itself, within the currently
			// selected file.
			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xB2, nRecNo, 0x04, (int)nLength);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU UpdateRecord(byte nRecNo, byte[] vbData)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (vbData.Length == 0 || vbData.Length > CardResponseAPDU.MAXSHORTLR)
			{
				throw new ArgumentException();
			}

			CardCommandAPDU aCommand = new CardCommandAPDU(CLA, 0xDC, nRecNo, 0x04, vbData);
			CardResponseAPDU aResponse = SendCommandEx(aCommand);
			return aResponse;
		}

		public CardResponseAPDU SendCommandEx(CardCommandAPDU aCommandAPDU)
		{
			CardResponseAPDU aResponse = SendCommand(aCommandAPDU);

			// SW1 0x61 or 0x9F with no data means the card holds response bytes and SW2 gives
			// their count; SW1 0x6C or 0x67 with nonzero SW2 reports the length the card wants as
			// Le.
			if ((aResponse.SW1 == 0x61 || aResponse.SW1 == 0x9F) && aResponse.Lr == 0)
			{
				// Example: status 61 1A leads to GET RESPONSE (INS 0xC0) asking for 0x1A, that is
				// 26, bytes, and its reply replaces the first one.
				CardCommandAPDU aGetResponse = new CardCommandAPDU(CLA, 0xC0, 0x00, 0x00, (int)aResponse.SW2);
				aResponse = SendCommand(aGetResponse);
			}
			else if ((aResponse.SW1 == 0x6C || aResponse.SW1 == 0x67) && aResponse.SW2 != 0)
			{
				// The caller's command object is changed in place, so it keeps the new Le after
				// this call. Only one retry is made, and its response is returned whatever its
				// status.
				aCommandAPDU.Le = aResponse.SW2;
				aResponse = SendCommand(aCommandAPDU);
			}

			return aResponse;
		}
	}
}
