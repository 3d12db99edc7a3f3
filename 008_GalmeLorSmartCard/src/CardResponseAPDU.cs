/*
 * Holds a card response as an optional data field plus a 16-bit status word, and converts between
 * that form and the raw bytes of a reader exchange, where the status always sits in the last two
 * bytes. Absence of data is stored as null, which Lr reports as 0 and GetData as an empty array;
 * the data-taking constructors and SetData refuse zero-length arrays. The status-class properties
 * sort SW1 into the ISO 7816-4 groups of success, warning and error.
 */
using System;
using System.Text;
using GalmeLor.SmartCard.Util;

namespace GalmeLor.SmartCard
{
	public class CardResponseAPDU: ICloneable
	{
		/// <summary>
		/// Total-length limits count the two status bytes: 258 is 256 data bytes plus SW1 and SW2,
		/// 65538 is 65536 plus two; the LR limits count data only.
		/// </summary>
		public static readonly int		MAXSHORTLENGTH		= 258;
		public static readonly int		MAXEXTENDEDLENGTH	= 65538;
		public static readonly int		MINLENGTH			= 2;
		public static readonly int		MAXSHORTLR			= 256;
		public static readonly int		MAXEXTENDEDLR		= 65536;

		private byte[] m_vbData;
		private int m_nSW;


		public CardResponseAPDU(int nSW)
		{
			if (nSW < 0 || nSW > 65535)
			{
				throw new ArgumentOutOfRangeException();
			}

			m_vbData = null;
			m_nSW = nSW;
		}
		
		public CardResponseAPDU(byte[] vbData, int nSW)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (vbData.Length == 0 || vbData.Length > MAXEXTENDEDLR)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (nSW < 0 || nSW > 65535)
			{
				throw new ArgumentOutOfRangeException();
			}

			// The array is kept by reference, so later changes by the caller show in this
			// response.
			m_vbData = vbData;
			m_nSW = nSW;
		}

		public CardResponseAPDU(byte[] vbData, int nOffset, int nLength, int nSW)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (nOffset < 0 || nLength <= 0 || nLength > MAXEXTENDEDLR || nOffset + nLength > vbData.Length)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (nSW < 0 || nSW > 65535)
			{
				throw new ArgumentOutOfRangeException();
			}

			// Copies only the requested slice, so this response owns its data.
			m_vbData = new byte[nLength];
			Buffer.BlockCopy(vbData, nOffset, m_vbData, 0, nLength);
			m_nSW = nSW;
		}

		public object Clone()
		{
			// Copies the data array so clone and original can change independently; a response
			// without data clones to one without data.
			CardResponseAPDU aResponse = new CardResponseAPDU(m_nSW);
			if (m_vbData != null)
			{
				aResponse.SetData((byte[])m_vbData.Clone());
			}
			return aResponse;
		}

		public static CardResponseAPDU ParseBytes(byte[] vbResponseAPDU)
		{
			if (vbResponseAPDU == null)
			{
				throw new ArgumentNullException();
			}

			return ParseBytes(vbResponseAPDU, 0, vbResponseAPDU.Length);
		}

		public static CardResponseAPDU ParseBytes(byte[] vbResponseAPDU, int nOffset, int nLength)
		{
			if (vbResponseAPDU == null)
			{
				throw new ArgumentNullException();
			}
			// At least the two status bytes must be present.
			if (nOffset < 0 || nLength < 0 || nOffset + nLength > vbResponseAPDU.Length || nLength < MINLENGTH || nLength > MAXEXTENDEDLENGTH)
			{
				throw new ArgumentOutOfRangeException();
			}

			// Example: bytes 6F 10 90 00 give data 6F 10 and SW 0x9000; a two-byte input gives a
			// response with no data.
			int nDataLength = nLength - 2;
			int nSW = (vbResponseAPDU[nOffset + nDataLength] << 8) + vbResponseAPDU[nOffset + nDataLength + 1];
			if (nDataLength > 0)
			{
				byte[] vbData = new byte[nDataLength];
				Buffer.BlockCopy(vbResponseAPDU, nOffset, vbData, 0, nDataLength);
				CardResponseAPDU aResponse = new CardResponseAPDU(vbData, nSW);
				return aResponse;
			}
			else
			{
				CardResponseAPDU aResponse = new CardResponseAPDU(nSW);
				return aResponse;
			}
		}

		public byte[] GenerateBytes()
		{
			int nLen = (m_vbData == null) ? 0 : m_vbData.Length;
			byte[] vbResult = new byte[nLen + 2];
			if (nLen > 0)
			{
				Buffer.BlockCopy(m_vbData, 0, vbResult, 0, nLen);
			}
			vbResult[nLen] = this.SW1;
			vbResult[nLen + 1] = this.SW2;
			return vbResult;
		}

		public int SW
		{
			get
			{
				return m_nSW;
			}
			set
			{
				if (value < 0 || value > 65535)
				{
					throw new ArgumentOutOfRangeException();
				}

				m_nSW = value;
			}
		}
		
		public byte SW1
		{
			get
			{
				return (byte)((m_nSW >> 8) & 0xFF);
			}
			set
			{
				// Keeps the other half of the status word: with SW 0x6A82, setting SW1 to 0x90
				// gives 0x9082.
				m_nSW = (value << 8) + this.SW2;
			}
		}

		public byte SW2
		{
			get
			{
				return (byte)(m_nSW & 0xFF);
			}
			set
			{
				m_nSW = (this.SW1 << 8) + value;
			}
		}

		public bool IsSuccessful
		{
			get
			{
				// 0x61 and 0x9F count as success because they signal that more response data can
				// be fetched, not a failure.
				return m_nSW == 0x9000 ||
					   this.SW1 == 0x61 || 
					   this.SW1 == 0x9F;
			}
		}

		public bool IsWarning
		{
			get
			{
				return this.SW1 == 0x62 || 
					   this.SW1 == 0x63;
			}
		}

		public bool IsError
		{
			get
			{
				// Covers 0x64 to 0x6F; IsExecutionError and IsCheckingError split this range, but
				// 0x66 falls in neither.
				return this.SW1 >= 0x64 && 
					   this.SW1 <= 0x6F;
			}
		}

		public bool IsExecutionError
		{
			get
			{
				return this.SW1 == 0x64 || 
					   this.SW1 == 0x65;
			}
		}

		public bool IsCheckingError
		{
			get
			{
				return this.SW1 >= 0x67 && 
					   this.SW1 <= 0x6F;
			}
		}


		public int Lr
		{
			get
			{
				return (m_vbData == null) ? 0 : m_vbData.Length;
			}
		}

		public bool IsExtended
		{
			get
			{
				// More than 256 data bytes cannot be carried in a short response.
				return this.Lr > MAXSHORTLR;
			}
		}

		public byte[] GetData()
		{
			// Returns the stored array itself, so changing it changes this response.
			return (m_vbData == null) ? Array.Empty<byte>() : m_vbData;
		}

		public void SetData(byte[] vbData)
		{
			if (vbData != null)
			{
				if (vbData.Length == 0 || vbData.Length > MAXEXTENDEDLR)
				{
					throw new ArgumentOutOfRangeException();
				}
			}

			// null is accepted and clears the data; an empty array is rejected above.
			m_vbData = vbData;
		}

		public void SetData(byte[] vbData, int nOffset, int nLength)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (nOffset < 0 || nLength <= 0 || nLength > MAXEXTENDEDLR || nOffset + nLength > vbData.Length)
			{
				throw new ArgumentOutOfRangeException();
			}

			m_vbData = new byte[nLength];
			Buffer.BlockCopy(vbData, nOffset, m_vbData, 0, nLength);
		}

		public void AppendData(byte[] vbData)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			// The combined length is checked before anything changes, so a failed append leaves
			// the data intact.
			if (this.Lr + vbData.Length > MAXEXTENDEDLR)
			{
				throw new ArgumentOutOfRangeException();
			}

			if (m_vbData == null)
			{
				// With no existing data the caller's array is adopted, not copied.
				m_vbData = vbData;
			}
			else
			{
				byte[] vbResult = new byte[m_vbData.Length + vbData.Length];
				Buffer.BlockCopy(m_vbData, 0, vbResult, 0, m_vbData.Length);
				Buffer.BlockCopy(vbData, 0, vbResult, m_vbData.Length, vbData.Length);
				m_vbData = vbResult;
			}
		}

		public void TruncateData(int nLr)
		{
			if (nLr < 0 || nLr > MAXEXTENDEDLR)
			{
				throw new ArgumentOutOfRangeException();
			}

			// Zero clears the data; a length at or above Lr leaves it unchanged, so with Lr 10,
			// TruncateData(4) keeps the first four bytes and TruncateData(12) keeps all ten.
			if (nLr == 0)
			{
				m_vbData = null;
			}
			else if (nLr < this.Lr)
			{
				byte[] vbData = new byte[nLr];
				Buffer.BlockCopy(m_vbData, 0, vbData, 0, nLr);
				m_vbData = vbData;
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(128);
			sb.Append(" Data: ");
			if (m_vbData != null)
			{
				sb.Append(CardHex.FromByteArray(m_vbData));
				sb.Append(" Data Trace: ");
				sb.Append(CardHex.DataToTrace(m_vbData));
			}
			// The status word is always written as four uppercase hex digits, e.g. SW: 9000, even
			// when there is no data.
			sb.AppendFormat(null," SW: {0:X4}", m_nSW);
			return sb.ToString();
		}
	}
}
