/*
 * Holds the terminal's identity and currency settings from a settlement response and builds them
 * from TMS tags. TerminalInformationOutcomePartBuilder takes the first tag of each of four types.
 * Through the value extractor it reads the ID, country code and currency code as strings and the
 * currency exponent as a short. It then passes all four to the TerminalInformation constructor.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations;

public sealed class TerminalInformation
{
    public string TerminalIdentifier { get; private set; }
    public string TerminalCountryCode { get; private set; }
    public string TerminalCurrencyCode { get; private set; }
    /// <summary>
    /// This is the only non-string value in the class. It comes from GetShortOrDefault, so an
    /// absent tag yields whatever default that method returns.
    /// </summary>
    public short TerminalCurrencyExponent { get; private set; }

    public TerminalInformation(string terminalIdentifier, string terminalCountryCode, string terminalCurrencyCode, short terminalCurrencyExponent)
    {
        TerminalIdentifier = terminalIdentifier;
        TerminalCountryCode = terminalCountryCode;
        TerminalCurrencyCode = terminalCurrencyCode;
        TerminalCurrencyExponent = terminalCurrencyExponent;
    }
}

[DependencyAttribute]
public sealed class TerminalInformationOutcomePartBuilder : IOutcomePartBuilder<TerminalInformation>
{
    private readonly IValueExtractor _valueExtractor;

    public TerminalInformationOutcomePartBuilder(IValueExtractor valueExtractor) 
        => _valueExtractor = valueExtractor;

    /// <summary>
    /// As in the other part builders, a null tag list throws ArgumentNullException on the first
    /// FirstOrDefault call.
    /// </summary>
    public TerminalInformation Build(IEnumerable<Tag> tags)
    {
        var terminalId = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_ID)));
        var countryCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_COUNTRY_CODE)));
        var currencyCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_CURRENCY_CODE)));
        // The exponent is read with GetShortOrDefault, unlike the three string lookups above, so
        // it must fit a short.
        var currencyExponent = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_CURRENCY_EXPONENT)));

        return new TerminalInformation
        (
            terminalId,
            countryCode,
            currencyCode,
            currencyExponent
        );
    }
}
