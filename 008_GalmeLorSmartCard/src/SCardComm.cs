#define CODE_ANALYSIS

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using static GalmeLor.SmartCard.Diagnostic.LogHelper;

namespace GalmeLor.SmartCard
{
	/// <summary>
	/// Provides and handles the communication with a smart card reader attached to PC/SC
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("NDepend", "ND1000:AvoidTypesTooBig", Justification = "TODO")]
	public partial class SCardComm : IDisposable
	{
		#region - Fields & Constants -

		private bool m_fDisposed;
		private SCardResourceManager m_ResourceMgr;
		private IntPtr m_Handle;
		private uint m_nActiveProtocol;
		private string m_sConnectedReader;
		private bool m_fInTransaction;
		private bool m_fVerifyModifyStarted;
		private bool m_fFeaturesInitialized;
		private int m_nCtlModifyPinFinish;
		private int m_nCtlGetKeyPressed;
		private int m_nCtlMctReaderDirect;
		private int m_nCtlMctUniversal;
		private int m_nCtlIfdPinProp;
		private int m_nCtlAbort;
		private int m_nCtlSetSpeMessage;
		private int m_nCtlVerifyPinDirectAppId;
		private int m_nCtlModifyPinDirectAppId;
		private int m_nCtlWriteDisplay;
		private int m_nCtlGetKey;
		private int m_nCtlIfdDisplayProperties;
		private int m_nCtlGetTlvProperties;
		private int m_nCtlCcidEscCommand;
		private bool m_fCapabilitiesRead;
		private UInt16 m_nPinLcdLayout;
		private byte m_nPinEntryValidationCondition;
		private byte m_nPinTimeOut2;

		/// <summary>Verify PIN start code (PC/SC Part 10 v2.02.09)</summary>
		public int m_nCtlVerifyPinStart { get; set; }

		/// <summary>Verify PIN finish code (PC/SC Part 10 v2.02.09)</summary>
		public int m_nCtlVerifyPinFinish { get; set; }

		/// <summary>Modify PIN start code (PC/SC Part 10 v2.02.09)</summary>
		public int m_nCtlModifyPinStart { get; set; }

		/// <summary>Verify PIN direct code (PC/SC Part 10 v2.02.09)</summary>
		public int m_nCtlVerifyPinDirect { get; set; }

		/// <summary>Modify PIN direct code (PC/SC Part 10 v2.02.09)</summary>
		public int m_nCtlModifyPinDirect { get; set; }

		/// <summary>
		/// Constructs a control code from a PC/SC feature code (as defined by PC/SC Part 10 v2.02.09)
		/// </summary>
		/// <param name="nFunctionCode">PC/SC feature code (as defined by PC/SC Part 10 v2.02.09)</param>
		/// <returns>Control code for use with SCardComm Control() call</returns>
		 public static int SCardCtlCode(int nFunctionCode)
		{
			return (0x31 << 16) | (nFunctionCode <<  2);
		}

		#endregion

		#region - Constructor/Destructor & Dispose() methods -

		/// <summary>
		/// Initializes the <see cref="SCardComm"/> instance
		/// </summary>
		/// <param name="aResourceManager">a valid resource manager that will supply and maintain the connection to PC/SC</param>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public SCardComm(SCardResourceManager aResourceManager)
		{
			// sanity check
			if (aResourceManager == null)
				throw new ArgumentNullException(
					Res.GetString(Res.Logging, Res.SCardCtrlAssignEmptyResourceMgr),
					Res.GetString(Res.Logging, Res.SCardCtrlAssignEmptyResourceMgr));

			// handle and share the resource manager
			this.m_ResourceMgr = aResourceManager;

			// no connection, ready to create one
			m_Handle = IntPtr.Zero;
			m_nActiveProtocol = (uint)SCardProtocolIdentifiers.Undefined;
			m_sConnectedReader = null;
			m_fInTransaction = false;
			m_fVerifyModifyStarted = false;

			// no class features known yet
			InitializeCtlCodesToDefaultValues();
		}

		/// <summary>
		/// Finalizes the <see cref="SCardComm"/> instance
		/// </summary>
		~SCardComm()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the resources acquired by the instance
		/// </summary>
		public void Dispose()
		{
			// dispose of the allocated resources
			Dispose(true);

			// prevent finalization of the class if the dispose was called explicitly
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the resources acquired by the instance
		/// </summary>
		/// <param name="fDisposing">true if called by Dispose(), false if called by the destructor</param>
		[SecuritySafeCritical]
		private void Dispose(bool fDisposing)
		{
			// check for double disposal
			if (!m_fDisposed)
			{
				// handle cleanup of unmanaged resources
				if (m_Handle != IntPtr.Zero)
				{
					// stop verify/modify
					if (m_fVerifyModifyStarted && m_nCtlAbort != 0)
					{
						// Cancel started session
						byte[] abtResp;
						try
						{
							Control(m_nCtlAbort, null, out abtResp);
						}
						catch (Exception)
						{
							// reader or card gone, the handle is released all the same
						}
						m_fVerifyModifyStarted = false;
					}

					// end any transaction that's in progress
					if (m_fInTransaction)
					{
						// ends the in process transaction
						NativeCardAttributes.SCardEndTransaction(m_Handle, (uint)SCardDisposition.LeaveCard);
						m_fInTransaction = false;
					}

					// disconnect, ejecting the card in the process
					NativeCardAttributes.SCardDisconnect(m_Handle, (uint)SCardDisposition.EjectCard);
					m_Handle = IntPtr.Zero;
					m_nActiveProtocol = (uint)SCardProtocolIdentifiers.Undefined;
					m_sConnectedReader = null;
				}

				// mark as disposed 
				m_fDisposed = true;

				// forget the resource manager as well
				m_ResourceMgr = null;

				// forget the class features
				InitializeCtlCodesToDefaultValues();
			}
		}

		/// <summary>
		/// Resets the class-wide detected feature codes to their default values
		/// </summary>
		private void InitializeCtlCodesToDefaultValues()
		{
			// No class feature holder
			m_nCtlVerifyPinStart = 0;
			m_nCtlVerifyPinFinish = 0;
			m_nCtlModifyPinStart = 0;
			m_nCtlModifyPinFinish = 0;
			m_nCtlGetKeyPressed = 0;
			m_nCtlVerifyPinDirect = 0;
			m_nCtlModifyPinDirect = 0;
			m_nCtlMctReaderDirect = 0;
			m_nCtlMctUniversal = 0;
			m_nCtlIfdPinProp = 0;
			m_nCtlAbort = 0;
			m_nCtlSetSpeMessage = 0;
			m_nCtlVerifyPinDirectAppId = 0;
			m_nCtlModifyPinDirectAppId = 0;
			m_nCtlWriteDisplay = 0;
			m_nCtlGetKey = 0;
			m_nCtlIfdDisplayProperties = 0;
			m_nCtlGetTlvProperties = 0;
			m_nCtlCcidEscCommand = 0;
			m_nPinLcdLayout = 0;
			m_nPinEntryValidationCondition = 7;
			m_nPinTimeOut2 = 0;
			m_fFeaturesInitialized = false;
			m_fCapabilitiesRead = false;
		}

		#endregion

		#region - Basic Operation & Connection methods -

		/// <summary>
		/// Indicates if SCardComm instance is in the transaction state.
		/// </summary>
		/// <value>true if the instance is in a transaction with a card, false if not</value>
		public bool InTransaction
		{
			get { return m_fInTransaction; }
		}

		/// <summary>
		/// Returns current connection status of this instance
		/// </summary>
		/// <value>true if connected, false if not connected</value>
		public bool IsConnected
		{
			get { return (m_sConnectedReader != null); }
		}

		/// <summary>
		/// Returns connection target reader name (returns null value if IsConnected = false).
		/// </summary>
		/// <value>name of the currently connected smart card reader (NULL if no connection made)</value>
		public string ConnectedReader
		{
			get { return m_sConnectedReader; }
		}

		/// <summary>
		/// Connects to the particular smart card reader
		/// </summary>
		/// <param name="sReader">name of the reader to connect to</param>
		/// <param name="nAccessMode">access mode requested (direct/exclusive/shared)</param>
		/// <param name="nPreferredProtocols">protocol(s) preferred for communication with the reader</param>
		/// <returns>true if connected, false if the reader is unknown, the card was removed, the reader is in use or the protocols do not match</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">an attempt to (re)connect to a reader"</exception>
		/// <exception cref="SCardException">
		/// <para>PC/SC Error codes may be<p/>
		/// ServiceStopped The smart card resource manager has shut down.<p/>
		/// InvalidValue The requested sharing mode is not a recognized value.<p/>
		/// InvalidValue The protocol requested is not a recognized value.<p/>
		/// InvalidValue The reader name is not recognized as a valid reader name.<p/>
		/// NoSmartcard The required smart card was not detected in the reader.<p/>
		/// NotReady The smart card resource manager is not ready to grant access to the readers.<p/>
		/// ReaderUnavailable The required resource manager is trying to suspend the reader.<p/>
		/// UnpoweredCard The connection was shared but the reader was already in use by an application that had not set the card to Leave or Reset.<p/>
		/// UnresponsiveCard The card is not responding to a reset.<p/>
		/// UnsupportedCard The reader cannot communicate with the card, due to ATR configuration conflicts.
		/// </para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public bool Connect(string sReader, SCardAccessMode nAccessMode, SCardProtocolIdentifiers nPreferredProtocols)
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlConnectDisposed), this.GetType().ToString()));

			// sanity check -- no connection to be made already!
			if ((m_Handle != IntPtr.Zero) || (m_ResourceMgr.Context == IntPtr.Zero) || (m_sConnectedReader != null))
				throw new InvalidOperationException();

			// connect to the card (resource mgr is queried automatically inside the call)
			uint nResult = NativeCardAttributes.SCardConnect(m_ResourceMgr.Context,
				sReader,
				(uint)nAccessMode,
				(uint)nPreferredProtocols,
				out this.m_Handle,
				out this.m_nActiveProtocol);

			// check for success
			if (nResult == PcscError.Success)
			{
				m_sConnectedReader = sReader;
				return true;
			}

			// condition race : adding/removing the reader
			if (nResult == PcscError.UnknownReader)
			{
				return false;
			}

			// card removed from the reader
			if (nResult == PcscError.RemovedCard)
			{
				return false;
			}

			// connection attempted while another application is using the reader
			if (nResult == PcscError.SharingViolation)
			{
				return false;
			}

			// protocols do not match
			if (nResult == PcscError.ProtocolMismatch)
			{
				// purely informational
				WriteLine(Res.GetString(Res.Pcsc, Res.PcscSharingViolationReporting));
				return false;
			}

			// nothing recognizable, rethrow the exception again
			SCardException.ThrowForStatus(nResult);

			// never reached here
			throw new InvalidProgramException();
		}
		#endregion

		#region - Reconnect/disconnect & transmit/control methods -

		/// <summary>
		/// Reconnects to a previously recognized device as specified by connect() call (or a successive reconnect).
		/// </summary>
		/// <param name="nAccessMode">access mode requested (direct/exclusive/shared)</param>
		/// <param name="nPreferredProtocols">protocol(s) preferred for communication with the reader</param>
		/// <param name="nInitialization">disposition method for the card</param>
		/// <returns>true if successful, false if the card was removed.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">
		/// <para>an attempt to reconnect while there is no connection</para>
		/// </exception>
		/// <exception cref="SCardException">
		/// <para>PC/SC Error codes may be<p/>
		/// ServiceStopped The smart card resource manager has shut down.<p/>
		/// InvalidValue The requested sharing mode is not a recognized value.<p/>
		/// NoSmartcard The required smart card was not detected in the reader.<p/>
		/// NotReady The smart card resource manager is not ready to grant access to the readers.<p/>
		/// ProtocolMismatch The reader is already in use and the protocols do not match.<p/>
		/// ReaderUnavailable The required resource manager is trying to suspend the reader.<p/>
		/// SharingViolation The reader is already being used in exclusive mode by another application.<p/>
		/// UnpoweredCard The connection was shared but the reader was already in use by an application that had not set the card to Leave or Reset.<p/>
		/// UnresponsiveCard The card is not responding to a reset.<p/>
		/// UnsupportedCard The reader cannot communicate with the card, due to ATR configuration conflicts.
		/// </para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public bool Reconnect(SCardAccessMode nAccessMode,
			SCardProtocolIdentifiers nPreferredProtocols,
			SCardDisposition nInitialization)
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlReconnectDisposed), this.GetType().ToString()));

			// sanity check
			if ((m_Handle == IntPtr.Zero) || (m_sConnectedReader == null))
				throw new InvalidOperationException();
			if (nInitialization == SCardDisposition.EjectCard)
				throw new ArgumentException();

			m_nActiveProtocol = (uint) SCardProtocolIdentifiers.Undefined;

			// reconnect to the card (resource mgr is queried automatically inside the call)
			uint nResult = NativeCardAttributes.SCardReconnect(m_Handle,
				(uint)nAccessMode,
				(uint)nPreferredProtocols,
				(uint)nInitialization,
				out this.m_nActiveProtocol);

			// check for success
			if (nResult == PcscError.Success)
			{
				return true;
			}

			// card removed from the reader
			if (nResult == PcscError.RemovedCard)
			{
				Disconnect(SCardDisposition.LeaveCard);
				return false;
			}

			// nothing recognizable, rethrow the exception again
			SCardException.ThrowForStatus(nResult);

			// never reached here
			throw new InvalidProgramException();
		}

		/// <summary>
		/// Closes the established smart card reader connection and marks the connection as terminated.
		/// </summary>
		/// <param name="nDisposition">disposition method for the card</param>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">
		/// <para>an attempt to disconnect while there is no connection</para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public void Disconnect(SCardDisposition nDisposition)
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlDisconnectDisposed), this.GetType().ToString()));

			// sanity check
			if ((m_Handle == IntPtr.Zero) || (m_sConnectedReader == null))
				throw new InvalidOperationException();

			// disconnect from the card
			uint nResult = NativeCardAttributes.SCardDisconnect(m_Handle, (uint)nDisposition);

			// forget the handle & mark as disconnected
			this.m_Handle = IntPtr.Zero;
			this.m_nActiveProtocol = (uint)SCardProtocolIdentifiers.Undefined;
			this.m_sConnectedReader = null;

			// mark it as no longer in the IN Transaction (Disposition may have ended it)
			this.m_fInTransaction = false;

			// stop PIN Modify/Verify
			m_fVerifyModifyStarted = false;

			// forget class features
			InitializeCtlCodesToDefaultValues();

			// check result
			if (nResult > PcscError.Success)
			{
				SCardException.ThrowForStatus(nResult);
			}
		}

		/// <summary>
		/// Returns the current status of the smart card in the reader and the protocol in use, on platforms other than Mono.
		/// </summary>
		/// <returns> Combination of SCardReaderState (Attention Mono: returns other information)</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		public SCardReaderState Status()
		{
			byte[] abtAtr;
			return Status(out abtAtr);
		}

		/// <summary>
		/// Returns the current status of the SCard in the reader and the protocol and ATR in use (Mono: returns other information).
		/// </summary>
		/// <param name="vbATR">card ATR buffer</param>
		/// <returns>combination of SCardReaderState</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="SCardException">
		/// <para>PC/SC Error codes may be<p/>
		/// InsufficientBuffer	The data buffer for returned attributes is too small.<p/>
		/// InvalidHandle		The supplied handle was invalid.<p/>
		/// InvalidValue 		One or more of the supplied parameters values could not be properly interpreted.<p/>
		/// NotTransacted		An ATR obtained by referencing an unrecognized device.<p/>
		/// ReaderUnavailable	The reader has been removed.<p/>
		/// Timeout				A time-out occurred while attempting to retrieve the ATR.<p/>
		/// UnknownReader		An ATR obtained by referencing an unrecognized reader.<p/>
		/// UnpoweredCard 		An ATR was looked up but no card is present.
		/// </para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public SCardReaderState Status(out byte[] vbATR)
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlConnectDisposed), this.GetType().ToString()));

			// no ATR fetched
			vbATR = null;

			// buffer for the reader name
			StringBuilder sbReader = new StringBuilder(256);
			uint dwReaderLen = (uint)sbReader.Capacity;

			// ATR will be at most the max ATR length
			byte[] vbAtr = new byte[32];
			uint dwAtrLen = (uint)vbAtr.Length;

			// dummies
			uint dwState;
			uint dwProtocol;

			// return result
			uint nResult = NativeCardAttributes.SCardStatus(m_Handle,
				sbReader,
				ref dwReaderLen,
				out dwState,
				out dwProtocol,
				vbAtr,
				ref dwAtrLen);

			// handle if the call has failed
			if (nResult > PcscError.Success)
			{
				SCardException.ThrowForStatus(nResult);
			}

			// the ATR may be empty in non-Windows platforms
			if (dwAtrLen > 0)
			{
				vbATR = new byte[(int)dwAtrLen];
				Buffer.BlockCopy(vbAtr, 0, vbATR, 0, (int)dwAtrLen);
			}

			// return transformed int into enum
			return (SCardReaderState)dwState;
		}

		/// <summary>
		/// Manages the initiation of a transaction with the smart card and establishes exclusive use of it by this application. 
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">an attempt to begin while there is no connection</exception>
		/// <exception cref="SCardException">
		/// <para>PC/SC Error codes may be<p/>
		/// InvalidHandle		Supplied handle was incorrect<p/>
		/// NoService			The PC/SC resource manager is not running<p/>
		/// NotReady			The PC/SC resource manager is not ready<p/>
		/// ProtoMisMatch		Requested transaction already started with a different set of parameters (shared mode)<p/>
		/// ReaderUnavailable	Reader was disconnected<p/>
		/// SharingViolation	Reader is already in transaction with another application<p/>
		/// UnpoweredCard		No power is supplied to the card<p/>
		/// UnresponsiveCard	Card is not responding to reset<p/>
		/// UnsupportedCard		The reader cannot handle communication with the card.
		/// </para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public void BeginTransaction()
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlBeginTransDisposed), this.GetType().ToString()));

			// sanity check -- block won't make sense if we are not connected
			if ((m_Handle == IntPtr.Zero) || (m_sConnectedReader == null))
				throw new InvalidOperationException();

			// begin the exclusive access to card
			uint nResult = NativeCardAttributes.SCardBeginTransaction(m_Handle);

			// check for success
			if (nResult > PcscError.Success)
			{
				SCardException.ThrowForStatus(nResult);
			}

			// in transaction now
			m_fInTransaction = true;
		}

		/// <summary>
		/// Ends any transaction that the application has established with a card.
		/// </summary>
		/// <param name="nDisposition">disposition method for the card</param>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">
		/// <para>an attempt to end transaction without a valid active transaction</para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public void EndTransaction(SCardDisposition nDisposition)
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlEndTransDisposed), this.GetType().ToString()));

			// without a connection there is no transaction left to end
			if ((m_Handle == IntPtr.Zero) || (m_sConnectedReader == null))
			{
				m_fInTransaction = false;
			}
			else
			{
				// check if we don't make the calls wrong
				if (!m_fInTransaction)
				{
					throw new InvalidOperationException();
				}

				// end the exclusive access to the card
				uint nResult = NativeCardAttributes.SCardEndTransaction(m_Handle, (uint)nDisposition);

				// check result
				if (nResult > PcscError.Success)
				{
					SCardException.ThrowForStatus(nResult);
				}

				// no longer in transaction
				m_fInTransaction = false;
			}
		}

		/// <summary>
		/// Sends a command APDU to the card and returns the card's response.
		/// </summary>
		/// <param name="vbSendBuffer">commands to execute on the card, refer to the card's APDU reference for real commands</param>
		/// <param name="vbRecvBuffer">response from the card after executing the commands</param>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">
		/// <para>an attempt to transmit with an invalid handle, the card may not be connected or there was an error</para>
		/// </exception>
		/// <exception cref="SCardException">
		/// <para>PC/SC Error codes may be<p/>
		/// InsufficientBuffer 	The data buffer to receive returned data is too small for the returned data.<p/>
		/// InvalidHandle 		The supplied handle was determined to be invalid.<p/>
		/// InvalidParameter 	One or more of the supplied parameters could not be properly interpreted.<p/>
		/// NoService 			The smart card resource manager is not running.<p/>
		/// NotReady 			The smart card resource manager is not ready to handle your request.<p/>
		/// ReaderUnavailable 	The specified reader has been removed.<p/>
		/// SharingViolation 	The smart card cannot be accessed because another application is already using it.<p/>
		/// UnpoweredCard 		Power has been removed from the card.
		/// UnresponsiveCard 	The smart card is not responding to a reset.		
		/// </para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public void Transmit(byte[] vbSendBuffer, out byte[] vbRecvBuffer)
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlTransmitDisposed), this.GetType().ToString()));

			// sanity check -- cannot transmit if not connected or protocol unknown to the call
			if ((m_Handle == IntPtr.Zero) || (m_sConnectedReader == null) || (m_nActiveProtocol == (uint)SCardProtocolIdentifiers.Undefined))
				throw new InvalidOperationException();

			// prepare sender protocol & send pci
			NativeCardAttributes.IoRequest sSendProtocol = new NativeCardAttributes.IoRequest();
			sSendProtocol.nProtocol = m_nActiveProtocol;
			sSendProtocol.nLength = (uint)Marshal.SizeOf(sSendProtocol);

			// prepare recv protocol & recv pci
			NativeCardAttributes.IoRequest sRecvProtocol = new NativeCardAttributes.IoRequest();
			sRecvProtocol.nProtocol = m_nActiveProtocol;
			sRecvProtocol.nLength = (uint)Marshal.SizeOf(sRecvProtocol);

			// fetch the buffer with data
			byte[] vbBuffer = new byte[65538];
			uint nRecvLen = (uint)vbBuffer.Length;

			// issue the command
			uint nResult = NativeCardAttributes.SCardTransmit(m_Handle,
				sSendProtocol,
				vbSendBuffer,
				(uint)vbSendBuffer.Length,
				sRecvProtocol,
				vbBuffer,
				ref nRecvLen);

			// handle if the call has failed
			if (nResult != PcscError.Success)
			{
				SCardException.ThrowForStatus(nResult);
			}

			// a single answer byte 0x1C is turned into the status word 0x64 0x80
			if ((nRecvLen == 1) && (vbBuffer[0] == 0x1C))
			{
				vbBuffer[0] = 0x64;
				vbBuffer[1] = 0x80;
				nRecvLen = 2;
			}

			// transpose the exchanged array for correct output
			vbRecvBuffer = new byte[(int)nRecvLen];
			Buffer.BlockCopy(vbBuffer, 0, vbRecvBuffer, 0, (int)nRecvLen);
		}

		/// <summary>
		/// Sends a control code to the reader driver, e.g. for the PIN pass-through functions.
		/// </summary>
		/// <param name="nControlCode">control code to determine operation registered within the SCardCore</param>
		/// <param name="vbInBuffer">data sent to SCardCore (may be null)</param>
		/// <param name="vbOutBuffer">data received from SCardCore (maybe null)</param>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">
		/// <para>an attempt to control with an invalid handle, the card may not be connected or there was an error</para>
		/// </exception>
		/// <exception cref="SCardException">
		/// <para>PC/SC Error codes may be<p/>
		/// DuplicateReader 	Multiple readers configured in system have the same reader name.<p/>
		/// InvalidHandle 		Supplied handle or pointer value was incorrect.<p/>
		/// InvalidParameter 	The application did not use the provided resource to allocate a read buffer correctly.<p/>
		/// InvalidValue		The supplied data was not formatted correctly.<p/>
		/// NoMemory			Either the applications buffer is too small for the attribute, or the resource manager is out of memory.<p/>
		/// NotTransacted 		Attempt made to end non-existent transaction.<p/>
		/// ReaderUnavailable 	Reader was disconnected.<p/>
		/// ReaderUnsupported 	Reader driver does not meet minimal requirements<p/>
		/// SharingViolation 	Reader is being used exclusively by another applicationStatus.<p/>
		/// UnpoweredCard		Card is not powered.<p/>
		/// UnresponsiveCard	Card is not responding to reset<p/>
		/// UnsupportedCard 	Unsupported card type
		/// </para>
		/// </exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[SecuritySafeCritical]
		public void Control(int nControlCode, byte[] vbInBuffer, out byte[] vbOutBuffer)
		{
			// check if disposed
			if (m_fDisposed)
				throw new System.ObjectDisposedException(
					String.Format(Res.GetString(Res.Logging, Res.SCardCtrlControlDisposed), this.GetType().ToString()));

			// sanity check -- cannot control if not connected
			if ((m_Handle == IntPtr.Zero) || (m_sConnectedReader == null))
				throw new InvalidOperationException();

			// fetch the output buffer for the answer
			byte[] vbBuffer = new byte[SCApiConstants.Control.MaximumBytesReturned];
			uint nBytesReturned = (uint) ((vbInBuffer != null)? vbInBuffer.Length : 0);
			uint nBuffLength;

			// issue the command
			uint nResult = NativeCardAttributes.SCardControl(m_Handle,
				(uint)nControlCode,
				vbInBuffer,
				nBytesReturned,
				vbBuffer,
				(uint)vbBuffer.Length,
				out nBuffLength);

			// handle if the call has failed
			if (nResult == PcscError.Success)
			{
				// transpose the exchanged array for correct output
				if (nBuffLength > 0)
				{
					vbOutBuffer = new byte[(int)nBuffLength];
					Buffer.BlockCopy(vbBuffer, 0, vbOutBuffer, 0, (int)nBuffLength);
				}
				else
				{
					vbOutBuffer = null;
				}

			}
			else
			{
				SCardException.ThrowForStatus(nResult);
				throw new InvalidProgramException();
			}
		}

		#endregion

		#region - Properties -

		/// <summary>
		/// Returns the active protocol
		/// </summary>
		/// <value>protocols supported in reader/card arrangement</value>
		public SCardProtocolIdentifiers ActiveProtocol
		{
			get { return (SCardProtocolIdentifiers)m_nActiveProtocol; }
		}

		// --- Card Reader Capabilities (TAG_IFD_*) ---

		/// <summary>
		/// Reader manufacturer (returns null if connection to the SCardCore is broken)
		/// </summary>
		/// <value>string with the vendor name</value>
		public string VendorName
		{
			get
			{
				return SCardReaderCapabilities.GetReaderCapabilitiesString(m_Handle,
					SCardReaderCapability.VendorName);
			}
		}

		/// <summary>
		/// Vendor-supplied interface device type (model designation used as the reader's name)  (returns null if connection to the SCardCore is broken)
		/// </summary>
		/// <value>string with the vendor reader name</value>
		public string VendorIFDType
		{
			get
			{
				return SCardReaderCapabilities.GetReaderCapabilitiesString(m_Handle,
					SCardReaderCapability.VendorIFDType);
			}
		}

		/// <summary>
		/// Vendor-supplied interface device version
		/// </summary>
		/// <value>version supplied by the vendor</value>
		public System.Version VendorIFDVersion
		{
			get
			{
				// Version  = MMmm-bbbb : M - Major; mm - minor; bbbb - build
				int nVersion = SCardReaderCapabilities.GetReaderCapabilitiesInteger(m_Handle,
					SCardReaderCapability.VendorIFDVersion, -1);

				int nMajor = (int)((nVersion >> 24) & 0xFF);
				int nMinor = (int)((nVersion >> 16) & 0xFF);
				int nBuild = (int)((nVersion >> 0) & 0xFFFF);

				return new System.Version(nMajor, nMinor, nBuild);
			}
		}

		/// <summary>
		/// User-visible serial number  (returns null if connection to the SCardCore is broken)
		/// </summary>
		/// <value>string with the serial number supplied by the vendor</value>
		public string VendorIFDSerialNo
		{
			get
			{
				return SCardReaderCapabilities.GetReaderCapabilitiesString(m_Handle,
					SCardReaderCapability.VendorIFDSerialNo);
			}
		}

		/// <summary>
		/// Communication channel type (returns UnknownChannel if connection to the the SCardCore is broken )
		/// </summary>
		/// <value>type of the channel identified by SCardChannelType enum</value>
		public SCardChannelType ChannelType
		{
			get
			{
				return (SCardChannelType)(int)((uint)SCardReaderCapabilities.GetReaderCapabilitiesInteger(m_Handle,
					SCardReaderCapability.ChannelID, 0) >> 16);
			}
		}

		/// <summary>
		/// Communication channel number (returns 0 if connection to the the SCardCore is broken )
		/// </summary>
		/// <value> number of the channel used </value>
		public int ChannelNumber
		{
			get
			{
				return (SCardReaderCapabilities.GetReaderCapabilitiesInteger(m_Handle,
					SCardReaderCapability.ChannelID, 0) & 0xFFFF);
			}
		}

		/// <summary>
		/// Reader's mechanical properties; returns 0 if connection to the the SCardCore is broken.
		/// </summary>
		/// <value>mechanical properties of the reader</value>
		public SCardMechanicalCharacteristics MechanicalCharacteristics
		{
			get
			{
				return (SCardMechanicalCharacteristics)SCardReaderCapabilities.GetReaderCapabilitiesInteger(m_Handle,
					SCardReaderCapability.Characteristics, 0);
			}
		}

		/// <summary>
		/// Reader's user-to-card authentication device properties; returns NoAuth if connection to the the SCardCore is broken.
		/// </summary>
		/// <value>authentication device of the reader</value>
		public SCardAuthenticationDevice UserToCardAuthDevice
		{
			get
			{
				return (SCardAuthenticationDevice)SCardReaderCapabilities.GetReaderCapabilitiesInteger(m_Handle,
					SCardReaderCapability.UserToCardAuthDevice, 0);
			}
		}

		/// <summary>
		/// Reader's user authentication-input-device properties; returns NoAuthInput if connection to the the SCardCore is broken.
		/// </summary>
		/// <value>authentication input device of the reader</value>
		public SCardAuthenticationDevice UserAuthInputDevice
		{
			get
			{
				return (SCardAuthenticationDevice)SCardReaderCapabilities.GetReaderCapabilitiesInteger(m_Handle,
					SCardReaderCapability.UserAuthInputDevice, 0);
			}
		}

		// --- IFD Features (PC/SC Part 10 : IFD Handling) ---

		/// <summary>
		/// Returns feature code for the verify PIN finish feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with verify PIN finish code (PcscFeatures.VERIFY_PIN_FINISH)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureVerifyPinFinish
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlVerifyPinFinish;
			}
		}

		/// <summary>
		/// Returns feature code for the modify PIN start feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with modify PIN start code (PcscFeatures.MODIFY_PIN_START)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureModifyPinStart
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlModifyPinStart;
			}
		}

		/// <summary>
		/// Returns feature code for the modify PIN finish feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with modify PIN finish code (PcscFeatures.MODIFY_PIN_FINISH)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureModifyPinFinish
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlModifyPinFinish;
			}
		}

		/// <summary>
		/// Returns feature code for the get key pressed feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with get key pressed code (PcscFeatures.GET_KEY_PRESSED)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureGetKeyPressed
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlGetKeyPressed;
			}
		}

		/// <summary>
		/// Returns feature code for the verify pin direct feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with verify pin direct code (PcscFeatures.VERIFY_PIN_DIRECT)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureVerifyPinDirect
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlVerifyPinDirect;
			}
		}

		/// <summary>
		/// Returns feature code for the modify pin direct feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with modify pin direct code (PcscFeatures.MODIFY_PIN_DIRECT)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureModifyPinDirect
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlModifyPinDirect;
			}
		}

		/// <summary>
		/// Returns feature code for the mct reader direct feature, or 0
		/// </summary>
		/// <value>integer with mct reader direct code (PcscFeatures.MCT_READER_DIRECT)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureMctReaderDirect
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlMctReaderDirect;
			}
		}

		/// <summary>
		/// Returns feature code for the mct universal feature, or 0 (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with mct universal code (PcscFeatures.MCT_UNIVERSAL)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureMctUniversal
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlMctUniversal;
			}
		}

		/// <summary>
		/// Returns feature code for the ifd pin properties feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with ifd pin properties code (PcscFeatures.IFD_PIN_PROPERTIES)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureIfdPinProp
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlIfdPinProp;
			}
		}

		/// <summary>
		/// Returns feature code for the abort feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with abort code (PcscFeatures.ABORT)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureAbort
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlAbort;
			}
		}

		/// <summary>
		/// Returns feature code for the set spe message feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with set spe message code (PcscFeatures.SET_SPE_MESSAGE)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureSetSpeMessage
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlSetSpeMessage;
			}
		}

		/// <summary>
		/// Returns feature code for the verify pin direct application parm feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with verify pin direct application parm code (PcscFeatures.VERIFY_PIN_DIRECT_APP_PARM)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureVerifyPinDirectAppId
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlVerifyPinDirectAppId;
			}
		}

		/// <summary>
		/// Returns feature code for the modify pin direct application parm feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with modify pin direct application parm code (PcscFeatures.MODIFY_PIN_DIRECT_APP_PARM)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureModifyPinDirectAppId
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlModifyPinDirectAppId;
			}
		}

		/// <summary>
		/// Returns feature code for the write display feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with write display code (PcscFeatures.WRITE_DISPLAY)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureWriteDisplay
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlWriteDisplay;
			}
		}

		/// <summary>
		/// Returns feature code for the get key feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with get key code (PcscFeatures.GET_KEY)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureGetKey
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlGetKey;
			}
		}

		/// <summary>
		/// Returns feature code for the ifd display properties feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with ifd display properties code (PcscFeatures.IFD_DISPLAY_PROPERTIES)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureIfdDisplayProperties
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlIfdDisplayProperties;
			}
		}

		/// <summary>
		/// Returns feature code for the get tlv properties feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with get tlv properties code (PcscFeatures.GET_TLV_PROPERTIES)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureGetTlvProperties
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlGetTlvProperties;
			}
		}

		/// <summary>
		/// Returns feature code for the ccid esc command feature, or 0  (method will attempt to acquire connection to the SCardCore)
		/// </summary>
		/// <value>integer with ccid esc command code (PcscFeatures.CCID_ESC_COMMAND)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureCcidEscCommand
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlCcidEscCommand;
			}
		}

		/// <summary>
		/// Returns the handle of the currently connected card, or the null handle if we are not connected.
		/// </summary>
		/// <value>handle of card session</value>
		public IntPtr NativePcscCardHandle
		{
			get { return m_Handle; }
		}

		#endregion

		#region - PC/SC Part 10 Wrapper Operations -

		/// <summary>
		/// Gets a key that was pressed on the reader PIN pad or keyboard.
		/// <para>Key value will be as follows: 0x00-0x09 digits 0-9, 0x0D: OK, 0x0E: Cancel, 0x0A: Clear, 0x08: Enter, 0x0C: Backspace.</para>
		/// </summary>
		/// <returns>key code that was pressed on the keyboard. Use the PcscFeatures constants to compare.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a invalid device</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public byte GetKeyPressed()
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			_EnsureFeatureCtlCodes();
			if (m_nCtlGetKeyPressed == 0)
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));

			// obtain the response
			byte[] vbRecvBuffer;
			Control(m_nCtlGetKeyPressed, null, out vbRecvBuffer);

			// check corner cases first
			if ((vbRecvBuffer == null) || (vbRecvBuffer.Length != 1))
			{
				// return invalid key
				return PcscFeatures.VK_INVALID;
			}

			// return first key pressed from the buffer
			return vbRecvBuffer[0];
		}

		/// <summary>
		/// Instruct the reader to abort an ongoing operation e.g. cancel a PIN Pad attempt.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a invalid device</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public void Abort()
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			_EnsureFeatureCtlCodes();
			if ((m_nCtlAbort == 0) )
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// announce we don't expect any pin operations
			m_fVerifyModifyStarted = false;

			// do the actual call and return
			byte[] vbRecvBuffer;
			Control(m_nCtlAbort, null, out vbRecvBuffer);
		}

		/// <summary>
		/// Sends a message to the reader using the MCT_READER_DIRECT feature command.
		/// </summary>
		/// <param name="vbMctIn">message to send to the reader.</param>
		/// <returns>the response from the reader.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a invalid device</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public byte[] MctReaderDirect(byte[] vbMctIn)
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			_EnsureFeatureCtlCodes();
			if ((m_nCtlMctReaderDirect == 0))
			{
				throw new System.NotSupportedException(Res.GetString( Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// do the actual call and return
			byte[] vbRecvBuffer;
			Control(m_nCtlMctReaderDirect, vbMctIn, out vbRecvBuffer);
			return vbRecvBuffer;
		}

		/// <summary>
		/// Use the reader to send an APDU to the card -- function MCT.Universal() that operates with MCT_UNIVERSAL feature command.
		/// </summary>
		/// <param name="nSAD">source address; on return the source address the answer came with.</param>
		/// <param name="nDAD">destination address; on return the destination address the answer came with.</param>
		/// <param name="vbCmdAPDU">APDU message to send.</param>
		/// <returns>the response from the card.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a invalid device</exception>
		/// <exception cref="System.ApplicationException">the reader answered with less than the minimum length</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public byte[] MctUniversal(ref byte nSAD, ref byte nDAD, byte[] vbCmdAPDU)
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			_EnsureFeatureCtlCodes();
			if (m_nCtlMctUniversal == 0)
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// buffer preparation
			int nLength = vbCmdAPDU.Length;
			byte[] vbRawApduBuffer = new byte[nLength + 4];
			vbRawApduBuffer[0] = nSAD;
			vbRawApduBuffer[1] = nDAD;
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)nLength), 0, vbRawApduBuffer, 2, 2);
			Buffer.BlockCopy(vbCmdAPDU, 0, vbRawApduBuffer, 4, nLength);

			// do the actual call and return
			byte[] vbRecvBuffer;
			Control(m_nCtlMctUniversal, vbRawApduBuffer, out vbRecvBuffer);

			// ensure we have at least the minimum length of reply from reader
			if ((vbRecvBuffer == null) || (vbRecvBuffer.Length < 4))
			{
				throw new ApplicationException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// report the SAD,DAD that answer came with
			nSAD = vbRecvBuffer[0];
			nDAD = vbRecvBuffer[1];

			// repackage the data and issue the result
			int nAnsLength = BitConverter.ToUInt16(vbRecvBuffer, 2);
			byte[] vbAnsBuffer = new byte[nAnsLength];
			Buffer.BlockCopy(vbRecvBuffer, 4, vbAnsBuffer, 0, nAnsLength);
			return vbAnsBuffer;
		}

		/// <summary>
		/// Get the PIN Lcd layout instructions
		/// </summary>
		/// <value>number of lines the display on the reader with attached PIN Pad has</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		public int PinPropLcdLayoutLines
		{
			get
			{
				// fetch capabilities
				_EnsurePropertiesRead();

				return ((m_nPinLcdLayout >> 8) & 0xFF);
			}
		}

		/// <summary>
		/// Get the PIN Lcd layout instructions.
		/// </summary>
		/// <value>number of characters per line the display on the reader with attached PIN Pad has</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		public int PinPropLcdLayoutChars
		{
			get
			{
				// fetch capabilities
				_EnsurePropertiesRead();

				return (m_nPinLcdLayout & 0xFF);
			}
		}

		/// <summary>
		/// Get the PIN entry rules
		/// </summary>
		/// <value>validation criteria for the PIN entry; consult SCardPinStructure.Bit* constants</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		public byte PinPropEntryValidationCondition
		{
			get
			{
				// fetch capabilities
				_EnsurePropertiesRead();

				return m_nPinEntryValidationCondition;
			}
		}

		/// <summary>
		/// Whether reader implements timeout 2 for the PIN entry
		/// </summary>
		/// <value>true if the reader has two timeouts, false if there is only one</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		public bool PinPropTimeOut2
		{
			get
			{
				// fetch capabilities
				_EnsurePropertiesRead();

				return (m_nPinTimeOut2 != 0);
			}
		}

		/// <summary>
		/// Ensures that the class-wide set of feature supported is initialized
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method without a connection</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public void _EnsureFeatureCtlCodes()
		{
			// if not initialized yet
			if (m_fFeaturesInitialized == false)
			{
				// check if disposed
				if (m_fDisposed)
					throw new System.ObjectDisposedException(
						String.Format(Res.GetString(Res.Logging, Res.SCardCtrlFeatureCheckDisposed), this.GetType().ToString()));

				// sanity check
				if ((m_Handle == IntPtr.Zero) || (m_sConnectedReader == null))
					throw new InvalidOperationException();

				// query the features from the reader
				if (!this.IsReinerSCT)
					internalGetCtlCodes();

				// mark as initialized
				m_fFeaturesInitialized = true;
			}
		}

		/// <summary>
		/// Reads the class features from the reader
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("NDepend", "ND1003:AvoidMethodsTooBigTooComplex", Justification = "TODO")]
		private void internalGetCtlCodes()
		{
			// try to open the connection to the reader
			byte[] vbFeatBuffer;
			try
			{
				// GET_FEATURE_REQUEST
				this.Control(SCardCtlCode(3400), null, out vbFeatBuffer);
			}
			catch (Exception)
			{
				// connection or card broken, quit with empty control codes
				return;
			}

			if (vbFeatBuffer == null)
			{
				return;
			}

			int i = 0;
			while ((i + 6) <= vbFeatBuffer.Length)
			{
				byte nFeatureTag = vbFeatBuffer[i];

				int nFeatureCtlCode = ((int)vbFeatBuffer[i + 2]) + (((int)vbFeatBuffer[i + 3]) << 8) + (((int)vbFeatBuffer[i + 4]) << 16) + (((int)vbFeatBuffer[i + 5]) << 24);

				if (((nFeatureCtlCode & 0xFFFF0000L) != 3211264L) && ((nFeatureCtlCode & 0xFFFF0000L) != 2228224L))
					nFeatureCtlCode = (((int)vbFeatBuffer[i + 2]) << 24) + (((int)vbFeatBuffer[i + 3]) << 16) + (((int)vbFeatBuffer[i + 4]) << 8) + (((int)vbFeatBuffer[i + 5]) << 0);

				switch (nFeatureTag)
				{
					case 1: // VERIFY_PIN_START
						m_nCtlVerifyPinStart = nFeatureCtlCode;
						break;
					case 2: // VERIFY_PIN_FINISH
						m_nCtlVerifyPinFinish = nFeatureCtlCode;
						break;
					case 3: // MODIFY_PIN_START
						m_nCtlModifyPinStart = nFeatureCtlCode;
						break;
					case 4: // MODIFY_PIN_FINISH
						m_nCtlModifyPinFinish = nFeatureCtlCode;
						break;
					case 5: // GET_KEY_PRESSED
						m_nCtlGetKeyPressed = nFeatureCtlCode;
						break;
					case 6: // VERIFY_PIN_DIRECT
						m_nCtlVerifyPinDirect = nFeatureCtlCode;
						break;
					case 7: // MODIFY_PIN_DIRECT
						m_nCtlModifyPinDirect = nFeatureCtlCode;
						break;
					case 8: // MCT_READER_DIRECT
						m_nCtlMctReaderDirect = nFeatureCtlCode;
						break;
					case 9: // MCT_UNIVERSAL
						m_nCtlMctUniversal = nFeatureCtlCode;
						break;
					case 10: // IFD_PIN_PROPERTIES
						m_nCtlIfdPinProp = nFeatureCtlCode;
						break;
					case 11: // ABORT
						m_nCtlAbort = nFeatureCtlCode;
						break;
					case 12: // SET_SPE_MESSAGE
						m_nCtlSetSpeMessage = nFeatureCtlCode;
						break;
					case 13: // VERIFY_PIN_DIRECT_APP_PARM
						m_nCtlVerifyPinDirectAppId = nFeatureCtlCode;
						break;
					case 14: // MODIFY_PIN_DIRECT_APP_PARM
						m_nCtlModifyPinDirectAppId = nFeatureCtlCode;
						break;
					case 15: // WRITE_DISPLAY
						m_nCtlWriteDisplay = nFeatureCtlCode;
						break;
					case 16: // GET_KEY
						m_nCtlGetKey = nFeatureCtlCode;
						break;
					case 17: // IFD_DISPLAY_PROPERTIES
						m_nCtlIfdDisplayProperties = nFeatureCtlCode;
						break;
					case 18: // GET_TLV_PROPERTIES
						m_nCtlGetTlvProperties = nFeatureCtlCode;
						break;
					case 19: // CCID_ESC_COMMAND
						m_nCtlCcidEscCommand = nFeatureCtlCode;
						break;
					default:
						break;
				}

				// next TLV entry
				i += 6;
			}
		}

		/// <summary>
		/// Ensures that the class-wide set of reader properties has been fetched and made available
		/// </summary>
		private void _EnsurePropertiesRead()
		{
			// if not re-read yet
			if (!m_fCapabilitiesRead)
			{
				// ensure features are initialized
				_EnsureFeatureCtlCodes();

				// no implementation for pinprop defined, rather quit
				if (m_nCtlIfdPinProp != 0)
				{
					internalReadPinProp();
				}

				// Mark as read
				m_fCapabilitiesRead = true;
			}
		}

		/// <summary>
		/// Reads the PIN-related class parameters
		/// </summary>
		private void internalReadPinProp()
		{
			// try to open the connection to the reader
			byte[] vbPropBuffer;
			try
			{
				this.Control(m_nCtlIfdPinProp, null, out vbPropBuffer);
			}
			catch (Exception)
			{
				// connection or card broken, quit with empty control codes
				return;
			}

			// what if no data returned
			if (vbPropBuffer == null)
			{
				return;
			}
			else if (vbPropBuffer.Length < 4)
			{
				return;
			}

			// the structure looks like PIN_PROPERTIES_STRUCTURE
			m_nPinLcdLayout = BitConverter.ToUInt16(vbPropBuffer, 0);
			m_nPinEntryValidationCondition = vbPropBuffer[2];
			m_nPinTimeOut2 = vbPropBuffer[3];
		}

		/// <summary>
		/// Returns whether a PIN verify/modify operation has been started on the reader
		/// </summary>
		public bool VerifyModifyStarted
		{ get { return m_fVerifyModifyStarted; } }

		#endregion

		#region - Pin Modify/Verify Support -

		/// <summary>Returns feature code for the verify PIN start feature, or 0</summary>
		/// <value>integer with verify PIN start code (PcscFeatures.VERIFY_PIN_START)</value>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.InvalidOperationException">attempt to execute a method on a invalid device</exception>
		public int FeatureVerifyPinStart
		{
			get
			{
				// ensure the class-wide features variable has been initialized
				_EnsureFeatureCtlCodes();

				return m_nCtlVerifyPinStart;
			}
		}

		/// <summary>
		/// Performs the Modify PIN direct call
		/// </summary>
		/// <param name="pinStructure">verification PIN structure initialized with PIN operations</param>
		/// <returns>PIN pass-through call result status SW1SW2.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a device without needed features</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public int ModifyPinDirect(SCardPinStructure pinStructure)
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			if (pinStructure == null)
				throw new ArgumentNullException(
					Res.GetString(Res.Logging, Res.SCardCtrlPinModifyEmptyStruct),
					Res.GetString(Res.Logging, Res.SCardCtrlPinModifyEmptyStruct));

			_EnsureFeatureCtlCodes();
			if (FeatureModifyPinDirect == 0)
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// do the actual call and return
			byte[] vbSendBuffer = pinStructure.BuildModify();
			byte[] vbRecvBuffer;
			Control(m_nCtlModifyPinDirect, vbSendBuffer, out vbRecvBuffer);

			// check corner cases first
			if ((vbRecvBuffer == null) || (vbRecvBuffer.Length != 2))
			{
				return ApduError.ApplicationError;
			}

			// return result
			int nSw1Sw2 = (vbRecvBuffer[0] << 8) + vbRecvBuffer[1];
			return nSw1Sw2;
		}

		/// <summary>
		/// Performs the Verify PIN direct call
		/// </summary>
		/// <param name="pinStructure">verification PIN structure initialized with PIN operations</param>
		/// <returns>PIN pass-through call result status SW1SW2.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a device without needed features</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public int VerifyPinDirect(SCardPinStructure pinStructure)
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			if (pinStructure == null)
				throw new ArgumentNullException(
					Res.GetString(Res.Logging, Res.SCardCtrlPinVerifyEmptyStruct),
					Res.GetString(Res.Logging, Res.SCardCtrlPinVerifyEmptyStruct));

			_EnsureFeatureCtlCodes();
			if (FeatureVerifyPinDirect == 0)
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// do the actual call and return
			byte[] vbSendBuffer = pinStructure.BuildPinVerify();
			byte[] vbRecvBuffer;
			Control(m_nCtlVerifyPinDirect, vbSendBuffer, out vbRecvBuffer);

			// check corner cases first
			if ((vbRecvBuffer == null) || (vbRecvBuffer.Length != 2))
			{
				return ApduError.ApplicationError;
			}

			// return result
			int nSw1Sw2 = (vbRecvBuffer[0] << 8) + vbRecvBuffer[1];
			return nSw1Sw2;
		}

		/// <summary>
		/// Starts the Verify PIN operation on the reader
		/// </summary>
		/// <param name="pinStructure">verification PIN structure initialized with PIN operations</param>
		/// <returns>true once the operation has been started</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a device without needed features</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public bool VerifyPinStart(SCardPinStructure pinStructure)
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			if (pinStructure == null)
				throw new ArgumentNullException(
					Res.GetString(Res.Logging, Res.SCardCtrlPinVerifyEmptyStruct),
					Res.GetString(Res.Logging, Res.SCardCtrlPinVerifyEmptyStruct));

			_EnsureFeatureCtlCodes();
			if (FeatureVerifyPinStart == 0)
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// do the actual call and return
			byte[] vbSendBuffer = pinStructure.BuildPinVerify();
			byte[] vbRecvBuffer;
			Control(FeatureVerifyPinStart, vbSendBuffer, out vbRecvBuffer);

			// the PIN operation is now running on the device
			m_fVerifyModifyStarted = true;

			return true;
		}

		/// <summary>
		/// Provides the result of the Verify PIN
		/// </summary>
		/// <returns> PIN pass-through call result status SW1SW2.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a device without needed features</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public int VerifyPinFinish()
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			_EnsureFeatureCtlCodes();
			if (FeatureVerifyPinFinish == 0)
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// mark the operation as finished
			m_fVerifyModifyStarted = false;

			// do the actual call and return
			byte[] vbRecvBuffer;
			Control(m_nCtlVerifyPinFinish, null, out vbRecvBuffer);

			// check corner cases first
			int nSw1Sw2;
			if ((vbRecvBuffer == null) || (vbRecvBuffer.Length != 2))
			{
				nSw1Sw2 = ApduError.ApplicationError;
			}
			else
			{
				// return result
				nSw1Sw2 = (vbRecvBuffer[0] << 8) + vbRecvBuffer[1];
			}
			
			return nSw1Sw2;
		}

		/// <summary>
		/// Starts the Modify PIN operation on the reader
		/// </summary>
		/// <param name="pinStructure">verification PIN structure initialized with PIN operations</param>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a device without needed features</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public void ModifyPinStart(SCardPinStructure pinStructure)
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			if (pinStructure == null)
				throw new ArgumentNullException(
					Res.GetString(Res.Logging, Res.SCardCtrlPinModifyEmptyStruct),
					Res.GetString(Res.Logging, Res.SCardCtrlPinModifyEmptyStruct));

			_EnsureFeatureCtlCodes();
			if (FeatureModifyPinStart == 0)
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// do the actual call and return
			byte[] vbSendBuffer = pinStructure.BuildModify();

			// the PIN operation is now running on the device
			m_fVerifyModifyStarted = true;
			byte[] vbRecvBuffer;
			Control(m_nCtlModifyPinStart, vbSendBuffer, out vbRecvBuffer);
		}

		/// <summary>
		/// Provides the result of the Modify PIN
		/// </summary>
		/// <returns>PIN pass-through call result status SW1SW2.</returns>
		/// <exception cref="System.ObjectDisposedException">attempt to execute a method on a disposed SCardComm instance</exception>
		/// <exception cref="System.NotSupportedException">attempt to execute a method on a device without needed features</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public int ModifyPinFinish()
		{
			// check for invalid usage - ensure the class-wide features variable has been initialized
			_EnsureFeatureCtlCodes();
			if (FeatureModifyPinFinish == 0)
			{
				throw new System.NotSupportedException(Res.GetString(Res.Logging, Res.SCardCtrlFeatureNotSupported));
			}

			// do the actual call and return
			byte[] vbRecvBuffer;
			Control(m_nCtlModifyPinFinish, null, out vbRecvBuffer);

			// mark the operation as finished
			m_fVerifyModifyStarted = false;

			// check corner cases first
			if ((vbRecvBuffer == null) || (vbRecvBuffer.Length != 2))
			{
				return ApduError.ApplicationError;
			}

			// return result
			int nSw1Sw2 = (vbRecvBuffer[0] << 8) + vbRecvBuffer[1];

			return nSw1Sw2;
		}
		#endregion
	}
}
