namespace GalmeLor.SmartCard.Util
{
	public enum CardDataObjectEncoding
	{
		/// <summary>ISO 7816-4 BER-TLV: multi-byte tags, lengths 81 xx / 82 xx xx.</summary>
		BER,
		/// <summary>SIMPLE-TLV: one-byte tag, length FF xx xx above 254.</summary>
		Simple,
		/// <summary>BER-TLV, except that the ZKA notepad control field F0 is primitive with a two-byte length.</summary>
		ZkaNotepadF0,
		/// <summary>
		/// The TLV form of terminal commands; CardDataObject sizes and writes only the three forms
		/// above, and this is the BER one.
		/// </summary>
		TLVForm = BER
	}
}
