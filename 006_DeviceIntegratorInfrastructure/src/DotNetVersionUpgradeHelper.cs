/*
 * Finds which .NET Framework 4.5-or-later release is installed by reading the Release value under
 * the NDP v4 Full key in the 32-bit view of HKLM. That value is mapped through descending
 * thresholds to an enum member. The result sits in a lazy holder and is returned as the member's
 * name. A missing key or value, or a non-integer value, gives NotDetected450OrLater, and any
 * exception gives Undefined.
 */
using Quaratro.Common;
using Microsoft.Win32;
using System;
using NLog;

namespace DeviceIntegrator.Infrastructure
{
    public static class DotNetVersionUpgradeHelper
    {
        /// <summary>
        /// Callers receive these members by name, so renaming one changes the reported string.
        /// </summary>
        private enum AvailableDotNetVersion
        {
            Undefined,
            DotNet480OrLater,
            DotNet472,
            DotNet471,
            DotNet470,
            DotNet462,
            DotNet461,
            DotNet460,
            DotNet452,
            DotNet451,
            DotNet450,
            NotDetected450OrLater
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly AtomicLazy<AvailableDotNetVersion> AvailableDotNetVersionLazy = new AtomicLazy<AvailableDotNetVersion>(GetAvailableDotNetVersionInternal);

        public static string GetAvailableDotNetVersion()
        {
            // Format "G" yields the member name, for example "DotNet480OrLater".
            return AvailableDotNetVersionLazy.Value.ToString("G");
        }

        private static AvailableDotNetVersion GetAvailableDotNetVersionInternal()
        {
            try
            {
                // Opening the 32-bit view explicitly means the same registry view is read whatever
                // the bitness of the process.
                using (RegistryKey localMachine32RegHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey ndpKey = localMachine32RegHive.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                    {
                        if (!TryGetIntValue(ndpKey, out int releaseValue))
                        {
                            return AvailableDotNetVersion.NotDetected450OrLater;
                        }

                        return CheckFor45PlusVersion(releaseValue);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting available .Net Framework versions");
                return AvailableDotNetVersion.Undefined;
            }
        }

        /// <summary>
        /// ndpKey is null when the subkey is absent; that case and a missing Release value both
        /// give false with 0. A DWORD value comes back boxed as int, and any other type is logged
        /// and rejected.
        /// </summary>
        private static bool TryGetIntValue(RegistryKey ndpKey, out int ndpReleaseValue)
        {
            object value = ndpKey?.GetValue("Release");

            if (value == null)
            {
                ndpReleaseValue = 0;
                return false;
            }
            else if (value is int intValue)
            {
                ndpReleaseValue = intValue;
                return true;
            }
            else
            {
                Logger.Error("Unable to convert value of type {0} to int", value.GetType().FullName);
                ndpReleaseValue = 0;
                return false;
            }
        }

        // Checking the version using >= enables forward compatibility.
        private static AvailableDotNetVersion CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds are tested from highest to lowest and the first match wins. For example,
            // 461814 fails the first test but passes >= 461808, giving DotNet472. Anything below
            // 378389 falls through to the final return.
            if (releaseKey >= 528040)
                return AvailableDotNetVersion.DotNet480OrLater;
            if (releaseKey >= 461808)
                return AvailableDotNetVersion.DotNet472;
            else if (releaseKey >= 461308)
                return AvailableDotNetVersion.DotNet471;
            else if (releaseKey >= 460798)
                return AvailableDotNetVersion.DotNet470;
            else if (releaseKey >= 394802)
                return AvailableDotNetVersion.DotNet462;
            else if (releaseKey >= 394254)
                return AvailableDotNetVersion.DotNet461;
            else if (releaseKey >= 393295)
                return AvailableDotNetVersion.DotNet460;
            else if (releaseKey >= 379893)
                return AvailableDotNetVersion.DotNet452;
            else if (releaseKey >= 378675)
                return AvailableDotNetVersion.DotNet451;
            else if (releaseKey >= 378389)
                return AvailableDotNetVersion.DotNet450;
            // This line should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return AvailableDotNetVersion.NotDetected450OrLater;
        }
    }
}
