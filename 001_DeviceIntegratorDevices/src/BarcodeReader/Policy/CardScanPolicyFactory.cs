/*
 * Chooses which card scan policy handles an input. Create skips null entries and sorts the rest by
 * CheckOrder, lowest first. It returns the first policy that accepts the input, wrapped in Some,
 * or None when there are no policies or none accepts. With the policies shown, the Magtek policy
 * (255) is tried before the user card policy (256).
 */
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy
{
    [Dependency]
    public sealed class CardScanPolicyFactory : ICardScanPolicyFactory
    {
        private readonly IEnumerable<ICardScanPolicy> _policies;

        public CardScanPolicyFactory(IEnumerable<ICardScanPolicy> policies)
        {
            _policies = policies;
        }

        public IOptional<ICardScanPolicy> Create(string input)
        {
            if (_policies == null)
            {
                return new None<ICardScanPolicy>();
            }

            // OrderBy is stable, so policies with equal CheckOrder are tried in the order the
            // injected collection supplies them.
            var policyToUse = _policies
                .Where(p => p != null)
                .OrderBy(p => p.CheckOrder)
                .FirstOrDefault(p => CanPolicyBeUsed(p, input));

            return policyToUse == null ? new None<ICardScanPolicy>() : new Some<ICardScanPolicy>(policyToUse);
        }

        private static bool CanPolicyBeUsed(ICardScanPolicy p, string input)
        {
            var result = p.CanBeUsed(input);
            // A check that reports errors or yields no outcome counts as not usable. Selection
            // then moves on to the next policy instead of stopping.
            return result.IsValid && result.HasValue && result.Outcome;
        }
    }
}
