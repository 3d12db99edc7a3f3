namespace GalmeLor.SmartCard
{
	/// <summary>
	/// The PC/SC card terminal that CardTerminalConfig.PCSCCARDTERMINALCLASSNAME names: one slot,
	/// the reader whose PC/SC name is the configuration's AssignedName, driven through CardComm.
	/// </summary>
	public class CardPcScTerminal : CardTerminalBase
	{
		private SCardResourceManager m_aResourceManager;
		private CardPcScTerminalBase m_aCardComm;

		public CardPcScTerminalBase CardComm
		{
			get { return m_aCardComm; }
		}

		protected override void InternalInit(string sXmlConfig)
		{
			m_aResourceManager = new SCardResourceManager();
			// Without a PC/SC context no reader can be used, so initialization fails with
			// NoContext.
			if (!m_aResourceManager.EstablishContext(SCardContextScope.User))
			{
				throw new CardTerminalException(CardTerminalExceptionCode.NoContext);
			}
			// CardComm connects to the reader by this configured name.
			m_sInternalName = m_aConfig.AssignedName;
			m_aCardComm = new CardPcScTerminalBase(m_aResourceManager);
			m_cardTerminalProperty = new CardTerminalProperty { ProductName = m_sInternalName, PhysicalConnection = "PC/SC" };
		}

		protected override void InternalResetCardTerminal()
		{
			if (m_aCardComm.IsConnected)
			{
				// ResetCard resets the card, so the next connect starts from a fresh card state.
				m_aCardComm.Disconnect(SCardDisposition.ResetCard);
			}
		}

		protected override bool InternalIsCardPresent(int nSlot, ref bool requiresRemoval)
		{
			if (m_aCardComm.IsConnected)
			{
				// While connected, the reader status decides. Present and every state ordered
				// after it count as a card.
				return m_aCardComm.Status() >= SCardReaderState.Present;
			}
			byte[] vbATR;
			// Otherwise presence is probed by connecting. The probe then disconnects with
			// LeaveCard, so the card keeps its state.
			if (InternalConnectCard(nSlot, out vbATR) != CardActivationResult.Success)
			{
				return false;
			}
			m_aCardComm.Disconnect(SCardDisposition.LeaveCard);
			return true;
		}

		protected override CardActivationResult InternalConnectCard(int nSlot, out byte[] vbATR)
		{
			vbATR = null;
			try
			{
				// Shared access leaves the reader open to other applications. Any accepts
				// whichever protocol the card offers.
				if (!m_aCardComm.Connect(m_sInternalName, SCardAccessMode.Shared, SCardProtocolIdentifiers.Any))
				{
					return CardActivationResult.NoCard;
				}
			}
			catch (SCardException)
			{
				// A reader error counts as no card rather than reaching the caller.
				return CardActivationResult.NoCard;
			}
			// The ATR is taken from the reader status after the connect.
			m_aCardComm.Status(out vbATR);
			return CardActivationResult.Success;
		}

		protected override CardActivationResult InternalReconnectCard(int nSlot, out byte[] vbATR)
		{
			vbATR = null;
			// Reconnecting needs an open connection. It resets the card, and the new ATR is then
			// read.
			if (!m_aCardComm.IsConnected || !m_aCardComm.Reconnect(SCardAccessMode.Shared, SCardProtocolIdentifiers.Any, SCardDisposition.ResetCard))
			{
				return CardActivationResult.NoCard;
			}
			m_aCardComm.Status(out vbATR);
			return CardActivationResult.Success;
		}

		protected override CardResponseAPDU InternalSendCommand(int nSlot, CardCommandAPDU aCommand)
		{
			// nSlot is ignored throughout, because the terminal has a single slot.
			return m_aCardComm.SendCommand(aCommand);
		}

		protected override CardTransactionResult InternalBeginCardTransaction()
		{
			try
			{
				m_aCardComm.BeginTransaction();
				return CardTransactionResult.Success;
			}
			catch (System.Exception)
			{
				// Any failure becomes Failed instead of escaping to the base class.
				return CardTransactionResult.Failed;
			}
		}

		protected override CardTransactionResult InternalEndCardTransaction()
		{
			try
			{
				// LeaveCard ends the transaction without resetting the card.
				m_aCardComm.EndTransaction(SCardDisposition.LeaveCard);
				return CardTransactionResult.Success;
			}
			catch (System.Exception)
			{
				return CardTransactionResult.Failed;
			}
		}

		protected override void InternalDisconnectCard(int nSlot)
		{
			if (m_aCardComm.IsConnected)
			{
				m_aCardComm.Disconnect(SCardDisposition.LeaveCard);
			}
		}

		protected override void InternalDeliverCard(int nSlot, bool fCapture)
		{
			if (m_aCardComm.IsConnected)
			{
				// Capture retains the card with Confiscate; otherwise the card is ejected.
				m_aCardComm.Disconnect(fCapture ? SCardDisposition.Confiscate : SCardDisposition.EjectCard);
			}
		}

		protected override void Dispose(bool fDisposing)
		{
			if (fDisposing)
			{
				// CardComm is disposed before the resource manager it was built on.
				m_aCardComm?.Dispose();
				m_aResourceManager?.Dispose();
			}
			base.Dispose(fDisposing);
		}
	}
}
