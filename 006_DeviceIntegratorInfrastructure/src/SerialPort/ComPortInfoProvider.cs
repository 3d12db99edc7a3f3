/*
 * Finds serial ports by querying WMI on the local machine for Plug and Play entities and keeping
 * those whose caption contains "(COM". It then maps such captions to port names and picks a port
 * for a device. GetAllCOMPortsInfo is a lazy iterator: the WMI connection and query run only when
 * the result is enumerated, and the searcher is disposed when enumeration ends or stops early. The
 * filter and the device lookup enumerate it anew, so each call queries WMI again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    [Dependency]
    public sealed class ComPortInfoProvider : IComPortInfoProvider
    {
        public IEnumerable<COMPortInfo> GetAllCOMPortsInfo()
        {
            var connectionOptions = ProcessConnection.ProcessConnectionOptions();
            var connectionScope = ProcessConnection.ConnectionScope(Environment.MachineName, connectionOptions, @"\root\CIMV2");
            var objectQuery = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");
            var comPortSearcher = new ManagementObjectSearcher(connectionScope, objectQuery);

            using (comPortSearcher)
            {
                foreach (var p in comPortSearcher.Get())
                {
                    var captionObject = p?["Caption"];
                    if (captionObject != null)
                    {
                        var caption = captionObject.ToString();
                        // A caption such as "USB Serial Port (COM3)" is kept; captions without
                        // "(COM" are skipped.
                        if (caption.Contains("(COM"))
                        {
                            COMPortInfo port = new COMPortInfo(caption, caption);
                            yield return port;
                        }
                    }
                }
            }
        }

        public IEnumerable<COMPortInfo> GetFilterdComPortInfo(Func<COMPortInfo, bool> predicate)
        {
            return GetAllCOMPortsInfo().Where(predicate);
        }

        public string GetSerialPortFromName(COMPortInfo comPortInfo, bool asInt = false)
        {
            // Takes the text from the last "(COM" and strips the parentheses: "USB Serial Port
            // (COM3)" gives "COM3", or "3" when asInt is set. A name without "(COM" makes
            // Substring throw ArgumentOutOfRangeException.
            string serialPort = comPortInfo.Name.Substring(comPortInfo.Name.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);

            if (asInt)
                return serialPort.Replace("COM", string.Empty);

            return serialPort;
        }

        public COMPortInfo GetInfoForDevice(IOptional<DeviceMetadata> metadata, int comPortNumber = 0, bool useFixedComPort = false)
        {
            switch (metadata)
            {
                case Some<DeviceMetadata> some:
                {
                    // Picks the first port whose caption contains the device's display name. When
                    // nothing matches and useFixedComPort is false, null is returned.
                    var comInRegistry = GetAllCOMPortsInfo().FirstOrDefault(x => x.Name.Contains(some.Value.DisplayName));

                    if (comInRegistry == null && useFixedComPort)
                    {
                        comInRegistry = new COMPortInfo($"(COM{comPortNumber})", string.Empty);
                    }

                    return comInRegistry;
                }
                default:
                {
                    break;
                }
            }

            // Reached for any metadata that is not Some. It yields a port named from
            // comPortNumber, "(COM0)" by default.
            return new COMPortInfo($"(COM{comPortNumber})", string.Empty);
        }

        private static class ProcessConnection
        {
            public static ConnectionOptions ProcessConnectionOptions()
            {
                var options = new ConnectionOptions
                {
                    Impersonation = ImpersonationLevel.Impersonate,
                    Authentication = AuthenticationLevel.Default,
                    EnablePrivileges = true
                };

                return options;
            }


            public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
            {
                var connection = new ManagementScope()
                {
                    Path = new ManagementPath(@"\\" + machineName + path),
                    Options = options
                };

                // Connects at once, so the scope is ready before the searcher uses it.
                connection.Connect();

                return connection;
            }
        }
    }
}
