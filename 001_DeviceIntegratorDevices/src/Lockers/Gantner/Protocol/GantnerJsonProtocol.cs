using System;
using System.Collections.Generic;
using System.Threading;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.Relaxx;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags;
using DeviceIntegrator.Devices.Protocols.Gantner.Controllers;
using NLog;

namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
	/// <summary>
	/// Base for the GAT JSON protocol.
	/// </summary>
	public abstract class GantnerJsonProtocol : TcpIpLockerProtocol
	{
		#region Fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IMainController _communicationMainCtrl;
		private readonly object _keepAliveSuspender = new object();
		private readonly object _receiveLockObj = new object();
		private readonly object _sendLockObj = new object();


		/// <summary>
		/// The keep-alive loop sleeps this many milliseconds between connection checks, so a lost
		/// connection can take about 4 seconds to be noticed.
		/// </summary>
		protected const int KEEP_ALIVE_INTERVAL = 4000;
		protected const int WAITER_TIMEOUT = 2000;
		protected readonly Dictionary<string, AutoResetEvent> _commandWaiter;
		protected bool _isLoggedIn;
		protected bool _isOpened;
		protected Thread _keepAlive;
		protected readonly ManualResetEvent _loginWaiter;
		protected readonly ManualResetEvent _openWaiter;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Ctor.
		/// </summary>
		protected GantnerJsonProtocol()
		{
			// Called from the base constructor, so an override runs before any field initializer
			// of the derived class.
			_communicationMainCtrl = CreateMainGatController();
			_communicationMainCtrl.CommunicationController.LoginCompleted += CommunicationController_LoginCompleted;
			_communicationMainCtrl.CommunicationController.CommandReceived += CommunicationController_CommandReceived;
			_communicationMainCtrl.JsonInterfaceController.ClientDisconnected += JsonInterfaceController_ClientDisconnected;

			_commandWaiter = new Dictionary<string, AutoResetEvent>();
			_loginWaiter = new ManualResetEvent(false);
			_openWaiter = new ManualResetEvent(false);
		}

		/// <summary>
		/// Detaches the event handlers on finalization so the controller stops calling into this
		/// instance.
		/// </summary>
		~GantnerJsonProtocol()
		{
			if (_communicationMainCtrl?.CommunicationController == null)
			{
				return;
			}

			_communicationMainCtrl.CommunicationController.CommandReceived -= CommunicationController_CommandReceived;
			_communicationMainCtrl.CommunicationController.LoginCompleted -= CommunicationController_LoginCompleted;
			_communicationMainCtrl.JsonInterfaceController.ClientDisconnected -= JsonInterfaceController_ClientDisconnected;
		}

		#endregion Constructors

		#region Methods

		#region Abstract

		/// <summary>
		/// Creates the main controller used for the communication with the locker administrator.
		/// </summary>
		/// <returns>Main controller.</returns>
		protected abstract IMainController CreateMainGatController();

		/// <summary>
		/// Handles a response received from the locker administrator.
		/// </summary>
		/// <param name="response">Response.</param>
		protected abstract void OnCommandReceived(CommandResponse response);

		#endregion Abstract

		#region Overrides

		public override void Initialize(System.Net.IPAddress lockersAddress, int lockersPort, byte startOfFrame = 0, byte endOfFrame = 0, string optionalPassword = null)
		{
			base.Initialize(lockersAddress, lockersPort, startOfFrame, endOfFrame, optionalPassword);
			// The keep-alive thread performs the first connect and login, so requests sent right
			// after Initialize may go out before login.
			_keepAlive = new Thread(KeepAliveThread);
			_keepAlive.Start();
		}

		public override void Dispose()
		{
			// The keep-alive thread is stopped before disconnecting so it cannot reconnect during
			// disposal.
			CloseKeepAliveThread();
			Disconnect();

			_openWaiter.Reset();
			_loginWaiter.Reset();

			base.Dispose();
		}

		#endregion Overrides

		/// <summary>
		/// Creating and sending a new generic request.
		/// </summary>
		/// <param name="caption">Request's caption.</param>
		/// <param name="parameters">Optional. Parameters if any (default = null).</param>
		/// <param name="wait">Optional. Wheater or not to wait for the result (default = true). If wait is set to <c>true</c> the result will be returned by the <see cref="OnCommandReceived"/>.</param>
		/// <param name="waiterTimeout">Optional. Waiter timeout for reading the response (default = 2000ms).</param>
		protected void Send(string caption, Dictionary<string, object> parameters = null, bool wait = true, int waiterTimeout = WAITER_TIMEOUT)
		{
			Logger.Debug("{0}.Send:: {1}", ImplementationName, caption);

			// Create the request.
			var msg = new GenericRequest();
			msg.Caption = caption;
			if (parameters != null)
			{
				msg.Parameters = parameters;
			}

			// Send the request.
			SendRequest(msg, wait, waiterTimeout);
		}

		/// <summary>
		/// Creating and sending a new generic request with a certain tag.
		/// </summary>
		/// <typeparam name="TTag">Tag type.</typeparam>
		/// <param name="caption">Request's caption.</param>
		/// <param name="tag">Request's tag.</param>
		/// <param name="parameters">Optional. Parameters if any (default = null).</param>
		/// <param name="wait">Optional. Wheater or not to wait for the result (default = true). If wait is set to <c>true</c> the result will be returned by the <see cref="OnCommandReceived"/>.</param>
		/// <param name="waiterTimeout">Optional. Waiter timeout for reading the response (default = 2000ms).</param>
		protected void Send<TTag>(string caption, TTag tag = null, Dictionary<string, object> parameters = null, bool wait = true, int waiterTimeout = WAITER_TIMEOUT)
			where TTag : BaseTag
		{
			// The tag may be null (its default), so the type name falls back to TTag.
			Logger.Debug("{0}.Send<TTag>:: {1}<{2}>", ImplementationName, caption, tag?.GetType().Name ?? typeof(TTag).Name);

			// Create the request.
			var msg = new GenericRequestEx<TTag>();
			msg.Caption = caption;
			msg.Tag = tag;
			if (parameters != null)
			{
				msg.Parameters = parameters;
			}


			// Send the request.
			SendRequest(msg, wait, waiterTimeout);
		}

		/// <summary>
		/// Sending a ready-made generic request.
		/// </summary>
		/// <param name="request">Readu-made generic request.</param>
		/// <param name="wait">Optional. Wheater or not to wait for the result (default = true). If wait is set to <c>true</c> the result will be returned by the <see cref="OnCommandReceived"/>.</param>
		/// <param name="waiterTimeout">Optional. Waiter timeout for reading the response (default = 2000ms).</param>
		protected void Send(GenericRequest request, bool wait = true, int waiterTimeout = WAITER_TIMEOUT)
		{
			Logger.Debug("{0}.Send:: {1}", ImplementationName, request.GetType().Name);

			SendRequest(request, wait, waiterTimeout);
		}

		/// <summary>
		/// Sending a request.
		/// </summary>
		/// <param name="request">Request.</param>
		/// <param name="wait">Optional. Wheater or not to wait for the result (default = true). If wait is set to <c>true</c> the result will be returned by the <see cref="OnCommandReceived"/>.</param>
		/// <param name="waiterTimeout">Optional. Waiter timeout for reading the response (default = 2000ms).</param>
		private void SendRequest(GenericRequest request, bool wait = true, int waiterTimeout = WAITER_TIMEOUT)
		{
			// Don't allow any other threads to send while waiting for the response.
			lock (_sendLockObj)
			{
				if (wait)
				{
					// Get the command id and create a new waiter.
					var autoEvent = new AutoResetEvent(false);
					// Register the waiter before sending so a fast response can find it. A
					// duplicate request ID throws here.
					lock (_commandWaiter)
					{
						_commandWaiter.Add(request.Id.ToString(), autoEvent);
					}

					// Sending.
					_communicationMainCtrl.CommunicationController.Send(request);

					// Blocking current thread until the response if fetched.
					autoEvent.WaitOne(waiterTimeout);

					// Remove the waiter.
					lock (_commandWaiter)
					{
						_commandWaiter.Remove(request.Id.ToString());
					}
					autoEvent.Dispose();
				}
				else
				{
					// Just sending. Not waiting.
					_communicationMainCtrl.CommunicationController.Send(request);
				}
			}
		}

		/// <summary>
		/// Signaling a waiter for a certain command.
		/// </summary>
		/// <param name="reqId">Request Id.</param>
		protected void SignalWaiter(string reqId)
		{
			// Runs on the receive side without the send lock. A response that arrives after its
			// waiter was removed is dropped.
			lock (_commandWaiter)
			{
				var autoEvent = _commandWaiter.ContainsKey(reqId) ? _commandWaiter[reqId] : null;
				autoEvent?.Set();
			}
		}

		/// <summary>
		/// Closing and waiting for keep alive thread to finish. If the keep alive thread don't end immediatelly after timeout it's interrupted and aborted.
		/// </summary>
		private void CloseKeepAliveThread()
		{
			// Holding this monitor makes the keep-alive loop skip reconnect attempts while the
			// thread is being stopped.
			Monitor.Enter(_keepAliveSuspender);
			if (_keepAlive != null && !_keepAlive.Join(WAITER_TIMEOUT))
			{
				_keepAlive.Interrupt();
				Thread.Sleep(1000);
				if (_keepAlive.IsAlive)
				{
					// Thread.Abort throws PlatformNotSupportedException on .NET 8.
					try
					{
						_keepAlive.Abort();
					}
					catch (PlatformNotSupportedException)
					{
					}
				}
			}
			Monitor.Exit(_keepAliveSuspender);
		}

		/// <summary>
		/// Connect with the device with the provided configuration. Login after successful connection.
		/// </summary>
		private void Connect()
		{
			if (_communicationMainCtrl.JsonInterfaceController.Open(_lockersAddress, _lockersPort, _startOfFrame, _endOfFrame, _optionalPassword, GetType().FullName))
			{
				_loginWaiter.Reset();
				_communicationMainCtrl.CommunicationController.SendLoginRequest();

				// The login result arrives through LoginCompleted; after 2 seconds with no reply,
				// _isLoggedIn stays false.
				_loginWaiter.WaitOne(WAITER_TIMEOUT);
			}
		}

		/// <summary>
		/// Close the connection.
		/// </summary>
		private void Disconnect()
		{
			if (_communicationMainCtrl.JsonInterfaceController.IsConnected)
			{
				_communicationMainCtrl.JsonInterfaceController.Close();
			}

			_isOpened = false;
			_isLoggedIn = false;
			// Pending waiters are dropped without being signaled; their senders still wait out
			// their own timeout.
			lock (_commandWaiter)
			{
				_commandWaiter.Clear();
			}
		}

		/// <summary>
		/// Locker administrator communication controller's login completed event.
		/// </summary>
		/// <param name="loginSuccessful">Wether or not login was successful.</param>
		private void CommunicationController_LoginCompleted(bool loginSuccessful)
		{
			_isLoggedIn = loginSuccessful;
			_loginWaiter.Set();
		}

		/// <summary>
		/// Locker administrator communication controller's command receiver. This method is calling OnCommandReceived where all of commands are translated by the implementation
		/// of GantnerJsonProtocol.
		/// </summary>
		/// <param name="command">Command.</param>
		private void CommunicationController_CommandReceived(CommandBase command)
		{
			// Handles responses one at a time, so OnCommandReceived implementations never run
			// concurrently with each other.
			lock (_receiveLockObj)
			{
				OnCommandReceived((CommandResponse)command);
			}
		}

		/// <summary>
		/// Locker administrator communication controller's client disconnected event.
		/// </summary>
		private void JsonInterfaceController_ClientDisconnected()
		{
			Logger.Warn("GAT JSON protocol's client has disconnected.");
		}

		/// <summary>
		/// Locker administrator communication controller's client error event.
		/// </summary>
		/// <param name="message">Error message.</param>
		private void JsonInterfaceController_ClientError(string message)
		{
			Logger.Error(message);
		}

		/// <summary>
		/// Function which runs the keep alive thread and the keep alive for the locker administrator.
		/// </summary>
		private void KeepAliveThread()
		{
			try
			{
				// The loop continues only while the thread is plainly Running; a sleeping thread
				// reports WaitSleepJoin, so the loop ends after its first sleep.
				while (_keepAlive.ThreadState == ThreadState.Running)
				{
					// Monitor.IsEntered reports only whether this thread holds the lock, and this
					// thread never takes it, so the check is always true here.
					if (!Monitor.IsEntered(_keepAliveSuspender))
					{
						try
						{
							// Reconnect and login if needed.
							if (!_communicationMainCtrl.JsonInterfaceController.IsConnected || !_isLoggedIn)
							{
								Connect();

								if (_isLoggedIn)
								{
									Logger.Info("GAT JSON protocol's client has connected.");
								}
								else
								{
									Logger.Warn("GAT JSON protocol's client has not logged in.");
									Disconnect();
								}
							}
						}
						catch (Exception ex)
						{
							// Suppress until interrupted.
							if (ex is ThreadInterruptedException || ex is ThreadAbortException)
							{
								break;
							}

							Disconnect();
							Logger.Error(ex, ex.Message);
							if (ex.InnerException != null)
							{
								Logger.Error(ex.InnerException, ex.InnerException.Message);
							}
						}
					}

					Thread.Sleep(KEEP_ALIVE_INTERVAL);
				}
			}
			catch (ThreadInterruptedException)
			{
				// Suppress and stop the thread.
			}
			catch (ThreadAbortException)
			{
				// Suppress and stop the thread.
			}
		}

		#endregion Methods
	}
}
