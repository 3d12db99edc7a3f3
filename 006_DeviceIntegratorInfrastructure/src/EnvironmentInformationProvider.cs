/*
 * Gathers a snapshot of host facts into one EnvironmentInformation: endpoint id, version, OS,
 * screen, memory, CPU, last hotfix date, uptime, service account and start mode. TryGet is the
 * only public entry, and it fails only when the station context cannot supply an endpoint id.
 * Every other probe catches its own exceptions, logs them and yields null or an empty string, so
 * one failed check leaves the rest filled. Probes read WMI through ManagementObjectSearcher, the
 * 32-bit registry view, a performance counter, the current Windows identity and a user32 call.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Principal;
using System.Management;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using NLog;

namespace DeviceIntegrator.Infrastructure
{
    [Dependency]
    public class EnvironmentInformationProvider : IEnvironmentInformationProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Get is called once for the endpoint id and again, separately, for the version.
        /// </summary>
        private readonly IStationContextProvider _stationContextProvider;

        /// <summary>
        /// Fills a DEVMODE for a display; only the pixel width and height are read from it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        public EnvironmentInformationProvider(IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        public bool TryGet(out EnvironmentInformation environmentInformation)
        {
            if (!TryGetEndpointId(out Guid endpointId))
            {
                environmentInformation = null;
                return false;
            }

            environmentInformation = new EnvironmentInformation
            {
                EndpointId = endpointId,
                WindowsUpdateDate = GetWindowsUpdateDate(),
                IsAdmin = CheckIfLoggedUserIsAdmin(),
                ResolutionOfScreen = GetScreenResolution(),
                MachineName = GetMachineName(),
                RamQuantityGB = GetRamQuantityGB(),
                CpuInformation = GetCpuInformation(),
                SystemUpTimeSec = GetUpTimeSec(),
                IsLogOnAsLocalSystem = CheckIfLogOnAsLocalSystem(),
                DIVersion = GetDiVersion(),
                ApplicationPlatform = GetApplicationPlatform()
            };

            // Edition and architecture come from one WMI row. When that query failed or returned
            // no rows, both fields stay null through the null-conditional access.
            var operatingSystemInformation = GetOperatingSystemInformation(); 
            environmentInformation.OsEdition = operatingSystemInformation?.OsEdition;
            environmentInformation.OsArchitecture = operatingSystemInformation?.OsArchitecture;

            environmentInformation.IsWindowsService = CheckIfAppIsRunAsWindowsService();
            // The startup type is read only when IsWindowsService is true. A null result from the
            // check counts as false, so StartupType then stays null.
            if (environmentInformation.IsWindowsService.GetValueOrDefault())
            {
                environmentInformation.StartupType = GetStartupType();
            }

            return true;
        }

        /// <summary>
        /// Any exception from the context provider is logged and becomes false with an empty Guid,
        /// which makes TryGet give up.
        /// </summary>
        private bool TryGetEndpointId(out Guid endpointId)
        {
            try
            {
                endpointId = _stationContextProvider.Get().EndpointId;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting EndpointId.");
                endpointId = default;
                return false;
            }
        }

        /// <summary>
        /// Unlike the endpoint id, a failure here does not abort TryGet; it only yields an empty
        /// version string.
        /// </summary>
        private string GetDiVersion()
        {
            try
            {
                return _stationContextProvider.Get().Version;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on getting Device Integrator version.");
                return string.Empty;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if application platform check fail.")]
        private static string GetApplicationPlatform()
        {
            try
            {
                return AppConstants.OsArchitecture;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting application platform.");
                return string.Empty;
            }
        }

        private static string GetDotNetVersion()
        {
            return DotNetVersionUpgradeHelper.GetAvailableDotNetVersion();
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static OperatingSystemInformation GetOperatingSystemInformation()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, OSArchitecture FROM Win32_OperatingSystem"))
                {
                    return searcher
                        .Get()
                        .Cast<ManagementObject>()
                        .Select(x => 
                        {
                            using (x)
                            {
                                return new OperatingSystemInformation
                                {
                                    OsEdition = x.GetPropertyValue("Caption")?.ToString(),
                                    OsArchitecture = x.GetPropertyValue("OSArchitecture")?.ToString()
                                };
                            }
                        })
                        .FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on checking operating system version.");
                return null;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static bool? CheckIfLoggedUserIsAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on checking if logged user have admin permission.");
                return null;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static string GetScreenResolution()
        {
            try
            {
                DEVMODE devMode = default;
                // The size must be set to the marshalled size of this struct before the call, so
                // the native side knows which layout it was given.
                devMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
                // -1 is ENUM_CURRENT_SETTINGS and a null device means the current display. The
                // return value is ignored, so a failed call yields "0x0".
                EnumDisplaySettings(null, -1, ref devMode);

                // Width, then "x", then height; for example, 1920 and 1080 give "1920x1080".
                return devMode.dmPelsWidth + "x" + devMode.dmPelsHeight;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting screen resolution.");
                return string.Empty;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static string GetMachineName()
        {
            try
            {
                return Environment.MachineName?.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting machine name.");
                return string.Empty;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static long? GetRamQuantityGB()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory"))
                {
                    ulong capacity = 0;
                    foreach (ManagementObject memory in searcher.Get())
                    {
                        using (memory)
                        {
                            object capacityValue = memory.Properties["Capacity"].Value;
                            if (capacityValue is ulong capacityUlongValue)
                            {
                                capacity += capacityUlongValue;
                            }
                            else
                            {
                                Logger.Error("Unable to parse '{0}' to ulong.", capacityValue);
                                return null;
                            }
                        }
                    }

                    // Division is done on ulong before Convert.ToInt64, so the remainder is
                    // dropped; 17179869183 bytes gives 15, not 16.
                    return Convert.ToInt64(capacity / 1024 / 1024 / 1024);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting amount of RAM.");
                return null;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static string GetCpuInformation()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name from Win32_Processor"))
                {
                    return searcher
                        .Get()
                        .Cast<ManagementObject>()
                        .Select(x => 
                        {
                            using (x)
                            {
                                return x.GetPropertyValue("Name")?.ToString();
                            }
                        })
                        .FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting CPU model.");
                return string.Empty;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static DateTime? GetWindowsUpdateDate()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT InstalledOn FROM Win32_QuickFixEngineering"))
                {
                    var updateDate = searcher
                                .Get()
                                .Cast<ManagementObject>()
                                .Select(x => 
                                {
                                    using (x)
                                    {
                                        // InstalledOn is taken from the hotfix row with the
                                        // newest parseable date.
                                        return x.GetPropertyValue("InstalledOn")?.ToString();
                                    }
                                })
                                .OrderBy(d => DateTime.TryParseExact(d, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed) ? parsed : DateTime.MinValue)
                                .LastOrDefault();

                    // The chosen string is parsed again to produce the result. This fails when no
                    // row parsed or there were no rows, which is logged and gives null.
                    if (DateTime.TryParseExact(updateDate, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var updateDateParsed))
                    {
                        return updateDateParsed;
                    }
                    else
                    {
                        Logger.Error("Unable to parse '{0}' to DateTime.", updateDate);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting the last windows update date.");
                return null;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static long? GetUpTimeSec()
        {
            try
            {
                using (PerformanceCounter performanceCounter = new PerformanceCounter("System", "System Up Time"))
                {
                    performanceCounter.NextValue();
                    return Convert.ToInt64(performanceCounter.NextValue());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting system up time.");
                return null;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static bool? CheckIfAppIsRunAsWindowsService()
        {
            try
            {
                // NOTE: Returns true if started in interactive mode
                return !Environment.UserInteractive;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on checking if app is run as a windows service.");
                return null;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static bool? CheckIfLogOnAsLocalSystem()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT StartName FROM Win32_Service WHERE name = '{AppConstants.ServiceName}'"))
                {
                    var startName = searcher
                        .Get()
                        .Cast<ManagementObject>()
                        .Select(x => 
                        {
                            using (x)
                            {
                                return x.GetPropertyValue("StartName")?.ToString();
                            }
                        })
                        .FirstOrDefault();

                    return string.Equals(startName, "LocalSystem", StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred while checking that the Local System account checkbox was selected in Windows Services.");
                return null;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We don't want provider to stop if any check fail.")]
        private static string GetStartupType()
        {
            try
            {
                using (RegistryKey localMachine32RegHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    try
                    {
                        using (RegistryKey serviceKey = localMachine32RegHive.OpenSubKey($@"System\CurrentControlSet\Services\{AppConstants.ServiceName}", false))
                        {
                            return ParseStartupTypeOrDefault(serviceKey);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Exception occurred while connecting to subkey.");
                        return string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred while connecting to the registry.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps the Start value to a name: 2 becomes Automatic or AutomaticDelayed, 3 becomes
        /// Manual and 4 becomes Disabled. Any other number is echoed, so 1 gives "StartMode::1". A
        /// missing key gives an empty string. A missing Start value defaults to 0 and so yields
        /// "StartMode::0".
        /// </summary>
        private static string ParseStartupTypeOrDefault(RegistryKey serviceKey)
        {
            if (serviceKey == null)
            {
                Logger.Debug("Service key is empty.");
                return string.Empty;
            }

            object startupTypeKey = serviceKey.GetValue("Start", 0);

            if (!TryGetServiceKeyValue(startupTypeKey, out int startupType))
            {
                Logger.Error("Unable to convert service key value '{0}' to int.", startupTypeKey);
                return string.Empty;
            }

            if (startupType == 2)
            {
                // For Start 2, DelayedAutostart chooses between delayed and plain automatic; when
                // absent it defaults to 0, which means Automatic. A non-integer value falls back
                // to "StartMode::2".
                object autostartTypeKey = serviceKey.GetValue("DelayedAutostart", 0);

                if (!TryGetServiceKeyValue(autostartTypeKey, out int autostartType))
                {
                    Logger.Error("Unable to convert service key value '{0}' for autostart to int.", autostartTypeKey);
                    return $"StartMode::{startupType}";
                }

                if (autostartType == 1)
                {
                    return "AutomaticDelayed";
                }

                return "Automatic";
            }

            if (startupType == 3)
            {
                return "Manual";
            }
            if (startupType == 4)
            {
                return "Disabled";
            }
            return $"StartMode::{startupType}";
        }

        /// <summary>
        /// Accepts only a boxed int, the form in which a DWORD registry value is returned. Strings
        /// and other types fail, with 0.
        /// </summary>
        private static bool TryGetServiceKeyValue(object serviceKey, out int outValue)
        {
            if (serviceKey is int startupTypeIntValue)
            {
                outValue = startupTypeIntValue;
                return true;
            }

            outValue = 0;
            return false;
        }

        /// <summary>
        /// Carries both WMI strings, so one query fills OsEdition and OsArchitecture together.
        /// </summary>
        private class OperatingSystemInformation
        {
            public string OsEdition { get; set; }
            public string OsArchitecture { get; set; }
        }

        /// <summary>
        /// Mirrors the native DEVMODE layout. dmSize is set by the caller.
        /// </summary>
        private struct DEVMODE
        {
            /// <summary>
            /// Field order and the two 32-character inline strings must match the native layout, or
            /// dmPelsWidth and dmPelsHeight land at the wrong offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
    }
}
