namespace GalmeLor.SmartCard
{
	/// <summary>Outcome of ICardTerminal.ConnectCard and ReconnectCard.</summary>
	public enum CardActivationResult
	{
		Success = 0,
		NoCard,
		Failed
	}

	/// <summary>Outcome of ICardTerminal.BeginTransaction and EndTransaction.</summary>
	public enum CardTransactionResult
	{
		Success = 0,
		Failed
	}

	/// <summary>Kind of card asked for by ICardTerminal.ConnectCard.</summary>
	public enum CardTypes
	{
		Unknown = 0
	}

	[System.Flags]
	public enum CardTerminalFunctionalUnits
	{
		None = 0
	}

	public enum CardTerminalType
	{
		UNKNOWN = 0
	}

	public enum CardIdentifier
	{
		Unknown = 0
	}

	public enum CardStandardIdentifier
	{
		Unknown = 0
	}

	public enum CardTerminalExceptionCode
	{
		Unknown = 0,
		/// <summary>No PC/SC context could be established.</summary>
		NoContext
	}

	/// <summary>
	/// PIN encodings. BCD and Ascii carry the values of the terminal command's encoding field;
	/// every encoding above Unicode is one terminals cannot take.
	/// </summary>
	public enum PinEncodingIdentifier
	{
		BCD = 0,
		Ascii = 1,
		Binary = 2,
		Unicode = 3,
		Format2PinBlock = 4
	}
}
