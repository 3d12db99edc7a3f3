/*
 * Drives the reader's beeper and red and green LEDs by sending on and off request captions through
 * the communication controller, with a pause between the two. Each Send registers an
 * AutoResetEvent under the request's id, sends, waits up to 500 ms for the matching response, then
 * unregisters and disposes the event. The CommandReceived handler releases a waiting Send by
 * looking up the response's RequestId in the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DeviceIntegrator.Devices.CardReader.Common;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Controllers;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect
{
	public class DirectConnectSignalHelper : SignalHelper
	{
		private readonly string _deviceId;
		private readonly Dictionary<string, AutoResetEvent> _signalWaiter;
		private readonly MainController<GenericRequest, GenericResponse> _communicationMainCtrl;

		public DirectConnectSignalHelper(string deviceId, bool silentMode, MainController<GenericRequest, GenericResponse> communicationMainCtrl) : base(silentMode)
		{
			_deviceId = deviceId;
			_signalWaiter = new Dictionary<string, AutoResetEvent>();
			_communicationMainCtrl = communicationMainCtrl;
			// Subscribed once per instance so that responses to this helper's requests can release
			// the Send calls waiting on them.
			_communicationMainCtrl.CommunicationController.CommandReceived += CommunicationController_CommandReceived;
		}

		protected override void SignalDevice(SignalParameter signalPar)
		{
			try
			{
				if (signalPar != null)
				{
					// Pause only sleeps. The other three types turn something on, sleep Time and
					// turn it off, so a Beep with Time 200 can take up to 200 + 2×500 ms. A null
					// parameter or any other type does nothing.
					switch (signalPar.SignalType)
					{
						case SignalType.Pause:
							Thread.Sleep(signalPar.Time);
							break;
						case SignalType.Beep:
							Send("CR_SetBeepOnRequest1");
							Thread.Sleep(signalPar.Time);
							Send("CR_SetBeepOffRequest");
							break;
						case SignalType.RedLight:
							Send("CR_SetRedLEDOnRequest1");
							Thread.Sleep(signalPar.Time);
							Send("CR_SetRedLEDOffRequest");
							break;
						case SignalType.GreenLight:
							Send("CR_SetGreenLEDOnRequest1");
							Thread.Sleep(signalPar.Time);
							Send("CR_SetGreenLEDOffRequest");
							break;
					}
				}
			}
			catch (Exception)
			{
				
			}
		}

		/// <summary>
		/// Runs on the communication controller's thread while Send waits on another; both
		/// reach the waiters only under a lock on the dictionary.
		/// </summary>
		private void CommunicationController_CommandReceived(CommandBase command)
		{
			switch (command.Caption)
			{
				case "CR_SetBeepOnResponse1":
				case "CR_SetBeepOffResponse":
				case "CR_SetRedLEDOnResponse1":
				case "CR_SetRedLEDOffResponse":
				case "CR_SetGreenLEDOnResponse1":
				case "CR_SetGreenLEDOffResponse":
					// The response's RequestId string is the key Send registered. If Send has
					// already timed out and removed its entry, the response is ignored.
					SignalWaiter(command.RequestId.ToString());
					break;
			}
		}

		private void Send(string caption)
		{
			var request = new GenericRequest
			{
				Caption = caption,
				UniqueDeviceId = _deviceId
			};
			// The waiter is registered before the request goes out so that even a very fast
			// response finds an event to set.
			var reqId = request.Id.ToString();
			var wtr = new AutoResetEvent(false);
			lock (_signalWaiter)
			{
				_signalWaiter.Add(reqId, wtr);
			}

			_communicationMainCtrl.CommunicationController.Send(request);
			// The WaitOne result is not checked. A missing response just costs 500 ms and Send
			// returns normally.
			wtr.WaitOne(500);

			lock (_signalWaiter)
			{
				_signalWaiter.Remove(reqId);
			}
			// Disposal comes after removal under the lock, and SignalWaiter only calls Set under
			// that lock, so a removed event is never set afterwards.
			wtr.Dispose();
		}

		private void SignalWaiter(string reqId)
		{
			lock (_signalWaiter)
			{
				var wtr = _signalWaiter.TryGetValue(reqId, out var autoResetEvent) ? autoResetEvent : null;
				wtr?.Set();
			}
		}
	}
}
