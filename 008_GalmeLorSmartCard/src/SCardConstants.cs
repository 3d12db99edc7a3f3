namespace GalmeLor.SmartCard
{
	/// <summary>Card state as SCardStatus reports it (SCARD_UNKNOWN .. SCARD_SPECIFIC).</summary>
	public enum SCardReaderState
	{
		Unknown = 0,
		Absent = 1,
		Present = 2,
		Swallowed = 3,
		Powered = 4,
		Negotiable = 5,
		Specific = 6
	}

	/// <summary>Reader attribute ids for SCardGetAttrib (SCARD_ATTR_*).</summary>
	public enum SCardReaderCapability
	{
		VendorName = 0x10100,
		VendorIFDType = 0x10101,
		VendorIFDVersion = 0x10102,
		VendorIFDSerialNo = 0x10103,
		ChannelID = 0x20110,
		UserToCardAuthDevice = 0x50140,
		UserAuthInputDevice = 0x50142,
		Characteristics = 0x60150,
		ATRString = 0x90303
	}

	/// <summary>
	/// PC/SC result codes without their facility part: SCARD_x = 0x80100000 | code.
	/// </summary>
	public enum SCardResponseCode
	{
		Success = 0x00,
		InternalError = 0x01,
		UnknownReader = 0x09,
		SharingViolation = 0x0B,
		NoSmartcard = 0x0C,
		ProtocolMismatch = 0x0F,
		NoReadersAvailable = 0x2E,
		RemovedCard = 0x69
	}

	/// <summary>The <see cref="SCardResponseCode"/> values as the native calls return them.</summary>
	internal static class PcscError
	{
		private const uint Facility = 0x80100000u;
		public const uint Success = (uint)SCardResponseCode.Success;
		public const uint UnknownReader = Facility | (uint)SCardResponseCode.UnknownReader;
		public const uint SharingViolation = Facility | (uint)SCardResponseCode.SharingViolation;
		public const uint ProtocolMismatch = Facility | (uint)SCardResponseCode.ProtocolMismatch;
		public const uint NoReadersAvailable = Facility | (uint)SCardResponseCode.NoReadersAvailable;
		public const uint RemovedCard = Facility | (uint)SCardResponseCode.RemovedCard;
	}

	/// <summary>First status byte values.</summary>
	public enum SW1 : byte
	{
		MoreData = 0x61,
		BadLength = 0x6C,
		NoError = 0x90
	}

	/// <summary>Whole status words.</summary>
	public enum SW : ushort
	{
		NoError = 0x9000
	}

	internal static class ApduError
	{
		/// <summary>Status word given when the reader's answer holds no status word (6F00, no precise diagnosis).</summary>
		public const int ApplicationError = 0x6F00;
	}

	internal static class PcscFeatures
	{
		/// <summary>GET_KEY_PRESSED answer that names no key.</summary>
		public const byte VK_INVALID = 0xFF;
	}

	internal static class SCApiConstants
	{
		internal static class Control
		{
			/// <summary>Largest answer of a control call: extended APDU data plus status word.</summary>
			public const int MaximumBytesReturned = 65538;
		}
	}
}
