namespace GalmeLor.SmartCard.ReaderModule.Omnikey
{
	/// <summary>What a secure session with an OMNIKEY reader runs on: the card, the reader key and the mode.</summary>
	public class SecureSessionParameter
	{
		public CardHandle cardHandle;
		public byte[] readerKey;
		public ReaderSessionMode sessionMode;
	}

	/// <summary>
	/// Base of the OMNIKEY reader secure channels: Init hands the session parameters over,
	/// Release ends the session; commands sent through SendCommand travel inside the session.
	/// </summary>
	public abstract class OmnikeyReaderSecureChannel
	{
		protected bool IsSecureSession;

		protected SecureSessionParameter secureSessionParameter;

		public void Init(CardHandle cardHandle, byte[] readerKey, ReaderSessionMode sessionMode)
		{
			secureSessionParameter = new SecureSessionParameter { cardHandle = cardHandle, readerKey = readerKey, sessionMode = sessionMode };
			_internalInit();
		}

		public void Release()
		{
			EndSession();
			_internalRelease();
		}

		public abstract bool BeginSession();

		public abstract void EndSession();

		public abstract byte[] GetPacsBits();

		public abstract string Info { get; }

		public abstract void _internalInit();

		public abstract void _internalRelease();

		public abstract CardResponseAPDU SendCommand(CardCommandAPDU cApdu);
	}
}
