/*
 * Restarts a local Windows service through System.ServiceProcess.ServiceController. The service
 * name comes from settings or a default. The service is stopped unless it is already stopped, then
 * started, and each step waits for its target status within a configured or default timeout.
 * TryRestart logs each step and reports the outcome as a bool. Caught exceptions are logged and
 * turned into false instead of being rethrown.
 */
using System;
using NLog;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect
{
	[Dependency]
	public sealed class DirectConnectServiceController: IDirectConnectServiceController
	{
		private readonly IDirectConnectServiceControllerSettings _settings;

		private const string DefaultServiceName = "GATDirect.Connect";
		private const int DefaultWaitForStatusTimeout = 5000;
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


		public DirectConnectServiceController(IDirectConnectServiceControllerSettings settings)
		{
			_settings = settings;
		}

		public bool TryRestart()
		{
			// Only a null setting falls back to the default name; an empty string is passed on as
			// is.
			var serviceName = _settings.ServiceName ?? DefaultServiceName;

			using (LoggingManager.SetActionScope($"Restart::{serviceName}"))
			{
				try
				{
					var timeout = GetWaitForStatusTimeout();

					Logger.Info("Trying to restart the '{0}' service...", serviceName);

					using (var controller = new System.ServiceProcess.ServiceController(serviceName))
					{
						// Stop is only issued when the service is not already stopped, so a
						// stopped service goes straight to Start.
						if (controller.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
						{
							Logger.Info("Trying to stop the '{0}' service...", serviceName);

							controller.Stop();
							// WaitForStatus throws System.ServiceProcess.TimeoutException when the
							// timeout elapses first; the general catch below turns that into
							// false.
							controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, timeout);
						}

						Logger.Info("Trying to start the '{0}' service...", serviceName);

						controller.Start();
						controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, timeout);

						// The status is checked again after the wait, and anything other than
						// Running is reported as a failed restart.
						if (controller.Status != System.ServiceProcess.ServiceControllerStatus.Running)
						{
							Logger.Error("Failed to restart the '{0}' service. Current status is => {1}.", serviceName, controller.Status);

							return false;
						}

						Logger.Info("The '{0}' service is running.", serviceName);

						return true;
					}
				}
				catch (ArgumentException ex)
				{
					// An ArgumentException is logged as the service not being installed. Any other
					// exception gets a generic message. Both paths end at the shared return false.
					Logger.Error(ex, "The '{0}' service is not installed on local machnine.", serviceName);
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Failed to restart the '{0}' service.", serviceName);
				}

				return false;
			}
		}

		private TimeSpan GetWaitForStatusTimeout()
		{
			// Zero or negative settings fall back to 5000 ms. For example, 0 gives a 5 s wait and
			// 2000 gives 2 s.
			return TimeSpan.FromMilliseconds(_settings.WaitForStatusTimeout > 0 ? _settings.WaitForStatusTimeout : DefaultWaitForStatusTimeout);
		}
	}
}
