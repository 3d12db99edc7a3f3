using System;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DeviceIntegrator.Devices.Errors;

namespace SignalRHost.TransactionTerminal
{
    internal static class HubExtensions
    {
        /// <summary>
        /// Exception types that map to DeviceNotConnected. The match is on the exact type, so
        /// subclasses fall through to Unknown.
        /// </summary>
        private static readonly Type[] KnownTypes = new[]
        {
            typeof(SocketException),
            typeof(System.IO.IOException),
            typeof(COMException),
            typeof(UnauthorizedAccessException)
        };

        /// <summary>
        /// Convert to a DeviceException with a proper Error Code.
        /// </summary>
        /// <param name="ex">Original Exception</param>
        /// <param name="prefixEnum">Prefix Type</param>
        /// <returns></returns>
        public static DeviceException CreateDeviceException(this Exception ex, ErrorPrefixEnum prefixEnum)
        {
            // An existing DeviceException is passed back unchanged so that its own code and prefix
            // are kept.
            if (ex is DeviceException deviceException)
            {
                return deviceException;
            }

            return KnownTypes.Contains(ex.GetType()) ? new DeviceException(ErrorCodes.CreateErrorCode(prefixEnum, ErrorCodeEnum.DeviceNotConnected), ex) : new DeviceException(ErrorCodes.CreateErrorCode(prefixEnum, ErrorCodeEnum.Unknown), ex);
        }
    }
}
