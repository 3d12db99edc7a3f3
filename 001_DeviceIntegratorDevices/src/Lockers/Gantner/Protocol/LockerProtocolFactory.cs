/*
 * Picks the locker protocol to use from all injected implementations by matching
 * ImplementationName against the configured selection.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
    [Dependency]
    public sealed class LockerProtocolFactory : ILockerProtocolFactory
    {
        private readonly ILockerProtocolSettings _settings;
        private readonly IEnumerable<ITcpIpLockerProtocol> _protocols;

        public LockerProtocolFactory(
            ILockerProtocolSettings settings,
            IEnumerable<ITcpIpLockerProtocol> protocols)
        {
            _settings = settings;
            _protocols = protocols;
        }

        public ITcpIpLockerProtocol Create()
        {
            // The match is case-sensitive and exact. With duplicates, the first in enumeration
            // order wins; with no match, the result is null.
            return _protocols.FirstOrDefault(x => x.ImplementationName == _settings.SelectedLockerProtocol);
        }
    }
}
