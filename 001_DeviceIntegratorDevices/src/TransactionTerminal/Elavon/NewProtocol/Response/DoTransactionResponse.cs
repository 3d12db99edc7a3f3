/*
 * Carries the tags parsed from a transaction reply and passes them to the TransactionStatusOutcome
 * builder given to GetOutcome, which does all of the interpretation.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;

public sealed class DoTransactionResponse : IResponse<TransactionStatusOutcome>
{
    private readonly IEnumerable<Tag> _parsedTags;

    public DoTransactionResponse(IEnumerable<Tag> parsedTags)
    {
        // A null or empty tag sequence is rejected at construction, so builders never receive an
        // empty transaction reply.
        ContractValidation.Validate(() => parsedTags is not null && parsedTags.Any(), "Incorrect tags were parsed while performing transaction.");
        _parsedTags = parsedTags;
    }

    public TransactionStatusOutcome GetOutcome(IOutcomeBuilder<TransactionStatusOutcome> builder)
    {
        return builder.Build(_parsedTags);
    }
}
