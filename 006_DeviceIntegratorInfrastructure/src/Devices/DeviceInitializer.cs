/*
 * Creates, initializes and later shuts down the devices chosen in settings, as one singleton.
 * InitializeConfiguredDevices asks the factory for each selected device by name, calls Initialize
 * and keeps it in a list. HandleStop and Dispose then walk that same list in the order devices
 * were added. Only devices whose Initialize returned without throwing are kept, so a failed device
 * is never stopped or disposed here. Every device step runs in its own try block and log-file
 * scope, so one failing device does not stop the others.
 */
using System;
using System.Collections.Generic;
using Quaratro.Common.Logs;
using NLog;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.Devices
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class DeviceInitializer : IDeviceInitializer, IDisposable, IServiceStopHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISelectedDevicesSettings _selectedDevices;
        private readonly IDeviceFactory _deviceFactory;
        /// <summary>
        /// Filled only by InitializeConfiguredDevices; each call appends, so calling it twice adds
        /// every device again.
        /// </summary>
        private readonly IList<Device> _resolvedDevices;

        public DeviceInitializer(ISelectedDevicesSettings selectedDevices, IDeviceFactory deviceFactory)
        {
            _selectedDevices = selectedDevices;
            _deviceFactory = deviceFactory;
            _resolvedDevices = new List<Device>();
        }

        public void Dispose()
        {
            // The outer scope writes to the shared devices log; the inner scope for each device
            // switches to that device's own log file.
            using (LoggingManager.SetLogFileScope(LogFile.Devices, nameof(Dispose)))
            {
                Logger.Debug("Disposing devices");
                foreach (var device in _resolvedDevices)
                {
                    using (LoggingManager.SetLogFileScope(device.Info.LogFile, $"{nameof(Dispose)}::{device.Info.Name}"))
                    {
                        try
                        {
                            Logger.Debug("Disposing device {0}", device.Info.Name);
                            // An exception from one device is logged and the loop moves on to the
                            // next.
                            device.Instance.Dispose();
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "Failed to dispose device {0}", device.Info.Name);
                        }
                    }
                }
            }
        }

        public void HandleStop()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Devices, nameof(HandleStop)))
            {
                Logger.Debug("Stopping services");
                foreach (var device in _resolvedDevices)
                {
                    // Only devices that also implement IServiceStopHandler get a stop call; the
                    // rest are passed over without logging.
                    if (device.Instance is IServiceStopHandler handler)
                    {
                        using (LoggingManager.SetLogFileScope(device.Info.LogFile, $"{nameof(HandleStop)}::{device.Info.Name}"))
                        {
                            try
                            {
                                Logger.Debug("Executing service stop {0}", device.Info.Name);
                                handler.HandleStop();
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e, "Failed to handle service stop {0}", device.Info.Name);
                            }
                        }
                    }
                }
            }
        }

        public void InitializeConfiguredDevices()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Devices, "Initialize"))
            {
                var devices = _selectedDevices.GetAll();
                
                foreach (var deviceInfo in devices)
                {
                    // A blank name means no device was chosen for that type; it is logged and
                    // skipped before any resolution.
                    if (string.IsNullOrWhiteSpace(deviceInfo.Name))
                    {
                        Logger.Info("No device selected for type {0}", deviceInfo.Type);
                        continue;
                    }

                    using (LoggingManager.SetLogFileScope(deviceInfo.LogFile, $"Initialize::{deviceInfo.Name}"))
                    {
                        try
                        {
                            Logger.Info("Try to resolve device: {0} for type {1}", deviceInfo.Name, deviceInfo.Type);
                            // Resolved as the IDevice instance registered in the container under
                            // deviceInfo.Name.
                            var device = _deviceFactory.Create<IDevice>(deviceInfo.Name);

                            // A null result is logged and skipped, and is never added to the list.
                            if (device == null)
                            {
                                Logger.Info(
                                    "Cannot resolve device due to some registration problems, check if device class have [Device] attribute");
                                continue;
                            }

                            Logger.Info("Initializing {0}", deviceInfo.Name);
                            // Initialize runs before the device is stored, so if it throws, the
                            // catch below logs it and the device stays out of the list.
                            device.Initialize();
                            _resolvedDevices.Add(new Device(deviceInfo, device));
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "An error occure during device initialization");
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Pairs the settings entry, used for its name and log file, with the resolved instance so
        /// shutdown can log each device separately.
        /// </summary>
        private class Device
        {
            public DeviceInfo Info { get;}

            public IDevice Instance { get; }
            public Device(DeviceInfo info, IDevice instance)
            {
                Info = info;
                Instance = instance;
            }
        }
    }
}
