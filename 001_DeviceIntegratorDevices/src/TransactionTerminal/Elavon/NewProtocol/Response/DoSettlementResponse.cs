/*
 * Carries the tags parsed from a settlement reply and passes them, unchecked, to the
 * SettlementOutcome builder given to GetOutcome. All interpretation of the tags lives in that
 * builder.
 */
using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;

public sealed class DoSettlementResponse : IResponse<SettlementOutcome>
{
    private readonly IEnumerable<Tag> _parsedTags;

    public DoSettlementResponse(IEnumerable<Tag> parsedTags)
    {
        _parsedTags = parsedTags;
    }
    
    public SettlementOutcome GetOutcome(IOutcomeBuilder<SettlementOutcome> builder)
    {
        return builder.Build(_parsedTags);
    }
}
