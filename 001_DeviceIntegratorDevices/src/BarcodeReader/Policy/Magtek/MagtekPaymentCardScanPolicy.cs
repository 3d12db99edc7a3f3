/*
 * Recognises and parses payment-card reads by matching the input against the provider's regular
 * expressions. CanBeUsed reports whether any pattern's InputPattern matches. Use takes the first
 * matching pattern in provider order, builds a parser for it, and assembles a
 * CreditCardScanNotification from the parsed number, holder name and expiry. Exceptions in either
 * method are logged and returned as an error Result instead of being thrown.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek
{
    [Dependency]
    public sealed class MagtekPaymentCardScanPolicy : IMagtekPaymentCardScanPolicy
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IMagtekRegexPatternProvider _patternProvider;
        private readonly IMagtekRegexParserBuilder _parserBuilder;

        public MagtekPaymentCardScanPolicy(
            IMagtekRegexPatternProvider patternProvider,
            IMagtekRegexParserBuilder parserBuilder)
        {
            _patternProvider = patternProvider;
            _parserBuilder = parserBuilder;
        }

        /// <summary>
        /// The factory sorts lowest first, so 255 puts this policy ahead of the user card policy's
        /// 256 whenever both would accept an input.
        /// </summary>
        public short CheckOrder => 255;

        public Result<CreditCardScanNotification> Use(string input)
        {
            try
            {
                ContractValidation.Strings.IsNotEmpty(input, "Parameter cannot be empty");

                // First throws when no pattern matches, and the catch turns that into an error
                // Result. The first hit in provider order decides which group expressions the
                // parser uses.
                var pattern = _patternProvider.Provide().First(p => Regex.IsMatch(input, p.InputPattern));

                // The injected builder keeps Input and Pattern as settable state. Build copies
                // them into a new parser, so later builder calls do not affect this parser.
                var parser = _parserBuilder.ForInput(input).ForPattern(pattern).Build(); 
                var cardNumber = parser.ParseCardNumber();
                (string cardHolderFirstName, string cardHolderLastName) parsedCardHolder = parser.ParseCardHolder();
                (int? parsedValidToYear, int? parsedValidToMonth) parsedValidTo = parser.ParseValidTo();

                return new Result<CreditCardScanNotification>(
                    new CreditCardScanNotification(
                        cardNumber, 
                        parsedCardHolder.cardHolderFirstName, 
                        parsedCardHolder.cardHolderLastName, 
                        parsedValidTo.parsedValidToYear, 
                        parsedValidTo.parsedValidToMonth));
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(MagtekPaymentCardScanPolicy)}.{nameof(this.Use)}..");
                return new Result<CreditCardScanNotification>(new ErrorMessage(e.Message));
            }
        }

        public new Result<bool> CanBeUsed(string input)
        {
            try
            {
                // Null or whitespace input short-circuits to false before any regex runs, because
                // Regex.IsMatch throws on a null input string.
                return new Result<bool>(!string.IsNullOrWhiteSpace(input) &&
                                       _patternProvider.Provide().Any(p => Regex.IsMatch(input, p.InputPattern)));
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(MagtekPaymentCardScanPolicy)}.{nameof(this.CanBeUsed)}..");
                return new Result<bool>(new ErrorMessage(e.Message)); 
            }
        }

        Result<CardScanNotification> ICardScanPolicy.Use(string input)
        {
            var result = Use(input);
            // The typed result's errors and outcome are copied into a result typed on the base
            // notification. The factory and handler can then treat every policy alike through
            // ICardScanPolicy.
            return new Result<CardScanNotification>(result.Errors.ToArray(), result.Outcome);
        }
    }
}
