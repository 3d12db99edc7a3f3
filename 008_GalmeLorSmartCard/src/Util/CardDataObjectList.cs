using System.Collections.Generic;

namespace GalmeLor.SmartCard.Util
{
	/// <summary>The data objects held by a constructed data object, or a sequence of them.</summary>
	public class CardDataObjectList : List<CardDataObject>
	{
		public CardDataObject Add(int nTag, byte[] vbValue)
		{
			CardDataObject aObject = new CardDataObject(nTag, vbValue);
			Add(aObject);
			return aObject;
		}

		/// <summary>First object with the tag, searching constructed objects depth-first if fRecurse.</summary>
		public CardDataObject Find(int nTag, bool fRecurse)
		{
			foreach (CardDataObject aObject in this)
			{
				if (aObject.Tag == nTag)
				{
					return aObject;
				}
				if (fRecurse && aObject.IsConstructed)
				{
					CardDataObject aFound = aObject.List.Find(nTag, true);
					if (aFound != null)
					{
						return aFound;
					}
				}
			}
			return null;
		}

		public int ComputeTotalSize(CardDataObjectEncoding nEncoding)
		{
			int nSize = 0;
			foreach (CardDataObject aObject in this)
			{
				nSize += aObject.ComputeTotalSize(nEncoding);
			}
			return nSize;
		}

		public byte[] Generate(CardDataObjectEncoding nEncoding)
		{
			List<byte> vbResult = new List<byte>();
			foreach (CardDataObject aObject in this)
			{
				vbResult.AddRange(aObject.Generate(nEncoding));
			}
			return vbResult.ToArray();
		}

		/// <summary>Parses objects from nLength bytes at nOffset (advancing both) into this list.</summary>
		public void Parse(byte[] vbData, ref int nOffset, ref int nLength, CardDataObjectEncoding nEncoding)
		{
			while (nLength > 0)
			{
				CardDataObject aObject = CardDataObject.Parse(vbData, ref nOffset, ref nLength, nEncoding);
				if (aObject == null)
				{
					break;
				}
				Add(aObject);
			}
		}
	}
}
