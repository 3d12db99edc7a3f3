/*
 * Base for card reader drivers: each public operation checks that the object is not disposed, that
 * Init has run and, where a slot is given, that it is in range, then takes a lock on the instance
 * and delegates to an abstract Internal method a subclass implements. Init must be called once
 * before anything else; it stores the configuration and passes its Config string to InternalInit.
 * The lock serializes calls on one instance, so two threads cannot interleave commands on the same
 * reader. Dispose, explicit or via the finalizer, clears configuration and marks the object, after
 * which every guarded method throws ObjectDisposedException.
 */
using System;
using System.Timers;

namespace GalmeLor.SmartCard
{
	public abstract class CardTerminalBase : IDisposable, ICardTerminal
	{
		/// <summary>
		/// Set once by Dispose and checked first by each guarded public operation.
		/// </summary>
		protected bool m_fDisposed;

		protected bool m_fIsInitialized;
		protected CardTerminalProperty m_cardTerminalProperty;
		protected CardTerminalConfig m_aConfig;
		protected string m_sInternalName;
		protected CardTerminalFunctionalUnits m_nFunctionalUnits = CardTerminalFunctionalUnits.None;
		/// <summary>
		/// Slot indices run from 0 to m_nSlots - 1, so with the default of 1 only slot 0 is
		/// accepted; Dispose sets it to 0.
		/// </summary>
		protected int m_nSlots = 1;
		protected int m_nUserSlots = 1;

		protected CardTypes m_nCardType;


		protected CardTerminalBase()
		{
		}

		~CardTerminalBase()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			// The finalizer would only repeat the cleanup just done, so it is suppressed.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool fDisposing)
		{
			// This guard makes repeated Dispose calls, or a finalizer after an explicit Dispose,
			// do nothing.
			if (!m_fDisposed)
			{
				if (fDisposing)
				{
					//for managed objects
				}

				// These resets run on both the explicit and the finalizer path; they touch only
				// this object's own fields.
				m_aConfig = null;
				m_sInternalName = null;
				m_nFunctionalUnits = CardTerminalFunctionalUnits.None;
				m_nSlots = 0;

				m_fIsInitialized = false;
				m_fDisposed = true;
			}
		}

		public CardTerminalConfig Config
		{
			get
			{
				return m_aConfig;
			}
		}

		public string InternalName
		{
			get
			{
				return m_sInternalName;
			}
		}


		public string ManufacturerName
		{
			get
			{
				return m_cardTerminalProperty.ManufacturerName;
			}
		}

		public string ProductName
		{
			get
			{
				return m_cardTerminalProperty.ProductName;
			}
		}

		public string ProductVersion
		{
			get
			{
				return m_cardTerminalProperty.ProductVersion;
			}
		}

		public string ProductAdditionalInfo
		{
			get
			{
				return m_cardTerminalProperty.ProductAdditionalInfo;
			}
		}

		public string ProductSerialNumber
		{
			get
			{
				return m_cardTerminalProperty.ProductSerialNumber;
			}
		}

		public string PhysicalConnection
		{
			get
			{
				return m_cardTerminalProperty.PhysicalConnection;
			}
		}

		public CardTerminalFunctionalUnits FunctionalUnits
		{
			get
			{
				return m_nFunctionalUnits;
			}
		}

		public int Slots
		{
			get
			{
				return m_nSlots;
			}
		}

		public int UserSlots
		{
			get
			{
				return m_nUserSlots;
			}
		}

		public void Init(CardTerminalConfig aConfig)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (aConfig == null)
			{
				throw new ArgumentNullException();
			}

			// The initialized flag is set only after InternalInit returns, so if it throws the
			// object stays uninitialized and Init may be called again, though m_aConfig is already
			// assigned by then.
			m_aConfig = aConfig;
			InternalInit(m_aConfig.Config);
			m_fIsInitialized = true;
		}

		protected abstract void InternalInit(string sXmlConfig);


		public void ResetCardTerminal()
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}

			// Locks on the instance itself, so any other code that locks this object also waits
			// for the reset.
			lock (this)
			{
				InternalResetCardTerminal();
			}
		}

		protected abstract void InternalResetCardTerminal();

		public bool IsCardPresent(int nSlot, ref bool requiresRemoval)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			// Same range check as the other slot methods: nSlot must be below Slots.
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}

			lock (this)
			{
				return InternalIsCardPresent(nSlot, ref requiresRemoval);
			}
		}

		protected abstract bool InternalIsCardPresent(int nSlot, ref bool requiresRemoval);

		public CardActivationResult ConnectCard(int nSlot, CardTypes nCardType, out byte[] vbATR)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}
			
			// The card type is recorded before the lock is taken; InternalConnectCard has no type
			// argument, so m_nCardType is how the requested type reaches it.
			m_nCardType = nCardType;

			lock (this)
			{
				return InternalConnectCard(nSlot, out vbATR);
			}
		}

		protected abstract CardActivationResult InternalConnectCard(int nSlot, out byte[] vbATR);

		public CardActivationResult ReconnectCard(int nSlot, out byte[] vbATR)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}

			lock (this)
			{
				return InternalReconnectCard(nSlot, out vbATR);
			}
		}

		protected abstract CardActivationResult InternalReconnectCard(int nSlot, out byte[] vbATR);

		public CardResponseAPDU SendCommand(int nSlot, CardCommandAPDU aCommand)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (aCommand == null)
			{
				throw new ArgumentNullException();
			}

			CardResponseAPDU aResponse;
			// The response is captured inside the lock and returned after the lock is released.
			lock (this)
			{
				aResponse = InternalSendCommand(nSlot, aCommand);
			}
			return aResponse;
		}

		protected abstract CardResponseAPDU InternalSendCommand(int nSlot, CardCommandAPDU aCommand);

		public CardTransactionResult BeginTransaction(int nSlot)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}

			CardTransactionResult nResult;
			lock (this)
			{
				// The slot is validated above but not passed on, since
				// InternalBeginCardTransaction takes no slot.
				nResult = InternalBeginCardTransaction();
			}
			return nResult;
		}

		protected abstract CardTransactionResult InternalBeginCardTransaction();

		public CardTransactionResult EndTransaction(int nSlot)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}

			CardTransactionResult nResult;
			lock (this)
			{
				// As with BeginTransaction, the checked slot is not passed to the Internal call.
				nResult = InternalEndCardTransaction();
			}
			return nResult;
		}

		protected abstract CardTransactionResult InternalEndCardTransaction();

		public void DisconnectCard(int nSlot)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}

			lock (this)
			{
				InternalDisconnectCard(nSlot);
			}
		}

		protected abstract void InternalDisconnectCard(int nSlot);

		public void DeliverCard(int nSlot, bool fCapture)
		{
			if (m_fDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
			if (!m_fIsInitialized)
			{
				throw new InvalidOperationException();
			}
			if (nSlot < 0 || nSlot >= m_nSlots)
			{
				throw new ArgumentOutOfRangeException();
			}

			lock (this)
			{
				// fCapture is handed through unchanged; its effect is decided by the subclass.
				InternalDeliverCard(nSlot, fCapture);
			}
		}

		protected abstract void InternalDeliverCard(int nSlot, bool fCapture);
	}
}
