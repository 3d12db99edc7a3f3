/*
 * Builds a SettlementOutcome from the tags of one terminal response. The message number is read
 * directly from the first TAG_EFT_MESSAGE_NUMBER tag through the value extractor. The merchant,
 * terminal, cash and base settlement parts are each handed to an injected part builder, and every
 * one of them receives the same tag sequence. All fields are readonly and set only in the
 * constructor, so Build keeps no state between calls.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using TerminalInformation = DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations.TerminalInformation;

[Dependency]
public sealed class SettlementOutcomeBuilder
    : IOutcomeBuilder<SettlementOutcome>
{
    private readonly IValueExtractor _valueExtractor;

    private readonly IOutcomePartBuilder<BaseSettlementInformation> _baseSettlementInformationOutcomePartBuilder;
    private readonly IOutcomePartBuilder<CashInformation> _cashInformationOutcomePartBuilder;
    private readonly IOutcomePartBuilder<MerchantInformation> _merchantInformationOutcomePartBuilder;
    /// <summary>
    /// Through the using alias, TerminalInformation here is the SettlementInformations type, not
    /// the TransactionInformations type of the same name that the transaction status builder uses.
    /// </summary>
    private readonly IOutcomePartBuilder<TerminalInformation> _terminalInformationOutcomePartBuilder;

    public SettlementOutcomeBuilder(
        IValueExtractor valueExtractor,
        IOutcomePartBuilder<BaseSettlementInformation> baseSettlementInformationOutcomePartBuilder,
        IOutcomePartBuilder<CashInformation> cashInformationOutcomePartBuilder,
        IOutcomePartBuilder<MerchantInformation> merchantInformationOutcomePartBuilder,
        IOutcomePartBuilder<TerminalInformation> terminalInformationOutcomePartBuilder)
    {
        _valueExtractor = valueExtractor;

        _baseSettlementInformationOutcomePartBuilder = baseSettlementInformationOutcomePartBuilder;
        _cashInformationOutcomePartBuilder = cashInformationOutcomePartBuilder;
        _merchantInformationOutcomePartBuilder = merchantInformationOutcomePartBuilder;
        _terminalInformationOutcomePartBuilder = terminalInformationOutcomePartBuilder;
    }

    public SettlementOutcome Build(IEnumerable<Tag> tags)
    {
        // FirstOrDefault takes the first matching tag in sequence order and ignores later
        // duplicates. When no tag matches, it passes the default Tag on, and what that becomes is
        // left to GetIntOrDefault. Each lookup and each part builder enumerates tags again, so a
        // deferred query behind tags is re-run once per lookup.
        var messageNumber = _valueExtractor.GetIntOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_MESSAGE_NUMBER)));
        var merchantInformation = _merchantInformationOutcomePartBuilder.Build(tags);
        var terminalInformation = _terminalInformationOutcomePartBuilder.Build(tags);
        var cashInformation = _cashInformationOutcomePartBuilder.Build(tags);
        var baseSettlementInformation = _baseSettlementInformationOutcomePartBuilder.Build(tags);

        return new SettlementOutcome(
            messageNumber,
            merchantInformation,
            terminalInformation,
            cashInformation,
            baseSettlementInformation);
    }
}
