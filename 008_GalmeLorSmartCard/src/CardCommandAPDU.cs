using System;

namespace GalmeLor.SmartCard
{
	/// <summary>
	/// A command message (ISO 7816-4): CLA INS P1 P2, optional data (Lc) and an optional expected
	/// response length Le. Le 0 means no Le field; Le 256 (short) or 65536 (extended) is sent as
	/// zeros. The command is extended when Lc exceeds 255 or Le exceeds 256, and then both length
	/// fields use the extended form.
	/// </summary>
	public class CardCommandAPDU : ICloneable
	{
		public const int MAXSHORTLC = 255;
		public const int MAXSHORTLE = 256;
		public const int MAXEXTENDEDLC = 65535;
		public const int MAXEXTENDEDLE = 65536;

		private byte m_nCLA;
		private readonly byte m_nINS;
		private readonly byte m_nP1;
		private readonly byte m_nP2;
		private byte[] m_vbData;
		private int m_nLe;

		public CardCommandAPDU(byte nCLA, byte nINS, byte nP1, byte nP2)
		{
			m_nCLA = nCLA;
			m_nINS = nINS;
			m_nP1 = nP1;
			m_nP2 = nP2;
		}

		public CardCommandAPDU(byte nCLA, byte nINS, byte nP1, byte nP2, int nLe) : this(nCLA, nINS, nP1, nP2)
		{
			Le = nLe;
		}

		public CardCommandAPDU(byte nCLA, byte nINS, byte nP1, byte nP2, byte[] vbData) : this(nCLA, nINS, nP1, nP2)
		{
			SetData(vbData);
		}

		public CardCommandAPDU(byte nCLA, byte nINS, byte nP1, byte nP2, byte[] vbData, int nLe) : this(nCLA, nINS, nP1, nP2, vbData)
		{
			Le = nLe;
		}

		public object Clone()
		{
			CardCommandAPDU aCommand = (CardCommandAPDU)MemberwiseClone();
			aCommand.m_vbData = (byte[])m_vbData?.Clone();
			return aCommand;
		}

		public byte CLA
		{
			get { return m_nCLA; }
			set { m_nCLA = value; }
		}

		public int Lc
		{
			get { return m_vbData == null ? 0 : m_vbData.Length; }
		}

		public int Le
		{
			get { return m_nLe; }
			set
			{
				if (value < 0 || value > MAXEXTENDEDLE)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_nLe = value;
			}
		}

		/// <summary>ISO 7816-3 case: 1 no data and no Le, 2 Le only, 3 data only, 4 data and Le.</summary>
		public int Case
		{
			get { return Lc == 0 ? (m_nLe == 0 ? 1 : 2) : (m_nLe == 0 ? 3 : 4); }
		}

		public bool IsExtended
		{
			get { return Lc > MAXSHORTLC || m_nLe > MAXSHORTLE; }
		}

		/// <summary>
		/// Returns the stored array itself, so callers may fill it in place; no data gives an empty
		/// array.
		/// </summary>
		public byte[] GetData()
		{
			return m_vbData ?? Array.Empty<byte>();
		}

		/// <summary>Null or an empty array removes the data.</summary>
		public void SetData(byte[] vbData)
		{
			if (vbData != null && vbData.Length > MAXEXTENDEDLC)
			{
				throw new ArgumentOutOfRangeException();
			}
			m_vbData = (vbData == null || vbData.Length == 0) ? null : vbData;
		}

		public void SetData(byte[] vbData, int nOffset, int nLength)
		{
			m_vbData = null;
			AppendData(vbData, nOffset, nLength);
		}

		public void AppendData(byte[] vbData)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			AppendData(vbData, 0, vbData.Length);
		}

		public void AppendData(byte[] vbData, int nOffset, int nLength)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (nOffset < 0 || nLength < 0 || nOffset + nLength > vbData.Length || Lc + nLength > MAXEXTENDEDLC)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (nLength == 0)
			{
				return;
			}
			byte[] vbResult = new byte[Lc + nLength];
			if (m_vbData != null)
			{
				Buffer.BlockCopy(m_vbData, 0, vbResult, 0, m_vbData.Length);
			}
			Buffer.BlockCopy(vbData, nOffset, vbResult, Lc, nLength);
			m_vbData = vbResult;
		}

		public byte[] GenerateBytes()
		{
			bool fExtended = IsExtended;
			int nLc = Lc;
			int nLcField = nLc == 0 ? 0 : (fExtended ? 3 : 1);
			int nLeField = m_nLe == 0 ? 0 : (fExtended ? (nLc == 0 ? 3 : 2) : 1);
			byte[] vbResult = new byte[4 + nLcField + nLc + nLeField];
			vbResult[0] = m_nCLA;
			vbResult[1] = m_nINS;
			vbResult[2] = m_nP1;
			vbResult[3] = m_nP2;
			int nPos = 4;
			if (nLc > 0)
			{
				if (fExtended)
				{
					vbResult[nPos++] = 0x00;
					vbResult[nPos++] = (byte)(nLc >> 8);
				}
				vbResult[nPos++] = (byte)nLc;
				Buffer.BlockCopy(m_vbData, 0, vbResult, nPos, nLc);
				nPos += nLc;
			}
			if (m_nLe > 0)
			{
				// 256 and 65536 wrap to zero bytes, which ask for the maximum.
				if (fExtended)
				{
					if (nLc == 0)
					{
						vbResult[nPos++] = 0x00;
					}
					vbResult[nPos++] = (byte)(m_nLe >> 8);
				}
				vbResult[nPos] = (byte)m_nLe;
			}
			return vbResult;
		}
	}
}
