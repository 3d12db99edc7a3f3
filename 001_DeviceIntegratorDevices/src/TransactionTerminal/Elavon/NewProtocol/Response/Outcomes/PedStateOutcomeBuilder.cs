/*
 * Turns the tags of a PED state reply into a PedStateOutcome. It reads the integer value of the
 * first TAG_ECR_PED_STATE tag through the injected value extractor.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;

[Dependency]
public sealed class PedStateOutcomeBuilder : IOutcomeBuilder<PedStateOutcome>
{
    private readonly IValueExtractor _valueExtractor;

    public PedStateOutcomeBuilder(IValueExtractor valueExtractor)
    {
        _valueExtractor = valueExtractor;
    }

    /// <summary>
    /// An integer with no named PedStateOutcome member still casts to the enum. When no tag
    /// matches, null is passed to GetIntOrDefault.
    /// </summary>
    public PedStateOutcome Build(IEnumerable<Tag> tags) =>
        (PedStateOutcome)_valueExtractor.GetIntOrDefault(tags.FirstOrDefault(x =>
            x.TagType.Equals(GenericERCServicesTags.TAG_ECR_PED_STATE)));

}
