using System;
using System.Net;

namespace Quaratro.Common
{
    public static class ServicePointManagerHelper
    {
        /// <summary>
        /// Leaves the protocol choice to the operating system (SystemDefault) unless it was set on
        /// purpose to TLS 1.2 or newer.
        /// </summary>
        public static void EnsureDefaultSecurityProtocolIsSet()
        {
            var current = ServicePointManager.SecurityProtocol;
            if (current != SecurityProtocolType.SystemDefault && (current & (SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13)) == 0)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            }
        }

        /// <summary>
        /// Sets the protocol until the returned scope is disposed, then restores the previous one.
        /// </summary>
        public static IDisposable SetSecurityProtocolScope(SecurityProtocolType securityProtocol)
        {
            var previous = ServicePointManager.SecurityProtocol;
            ServicePointManager.SecurityProtocol = securityProtocol;
            return new RestoreScope(previous);
        }

        private sealed class RestoreScope : IDisposable
        {
            private readonly SecurityProtocolType _previous;

            public RestoreScope(SecurityProtocolType previous)
            {
                _previous = previous;
            }

            public void Dispose()
            {
                ServicePointManager.SecurityProtocol = _previous;
            }
        }
    }
}
