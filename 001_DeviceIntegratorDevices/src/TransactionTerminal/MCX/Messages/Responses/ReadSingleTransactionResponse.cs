/*
 * Turns the token array of a single-transaction reply into a TransactionReadDataOutcome. The base
 * class supplies the function and response code. On success this class reads the type, result and
 * number tokens and hands the details token to a parser from the injected factory. On any other
 * code only function and code are returned, and no other token is read.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Transaction;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses
{
    public sealed class ReadSingleTransactionResponse : ResponseBase<TransactionReadDataOutcome>
    {
        private readonly Token[] _parsedTokens;
        private readonly ITransactionDetailsParserFactory _factory;

        public ReadSingleTransactionResponse(Token[] parsedTokens, ITransactionDetailsParserFactory factory) : base(parsedTokens)
        {
            _parsedTokens = parsedTokens;
            _factory = factory;
        }

        public override TransactionReadDataOutcome CreateOutcome()
        {
            if (_responseCode == Enums.ResponseCode.Success)
            {
                // A new parser is made for each outcome; the details text must split into at least
                // 28 comma-separated fields, or Parse throws.
                var detailsParser = _factory.Create();
                var details = detailsParser.Parse(_parsedTokens[(int) ResponseLayout.TransactionDetails].Value);
                return new TransactionReadDataOutcome(_function, _responseCode,
                    _parsedTokens[(int)ResponseLayout.TransactionTypeId].GetEnum<Enums.TransactionTypeId>(),
                    _parsedTokens[(int)ResponseLayout.TransactionResultCode].GetEnum<Enums.TransactionResultCode>(),
                    _parsedTokens[(int)ResponseLayout.TransactionNumber].GetLong(), details);
            }
            return new TransactionReadDataOutcome(_function, _responseCode);
        }

        /// <summary>
        /// Token indexes within the reply. Indexes 0 and 1 are not read here, and the members after
        /// the first follow on, so the details token sits at index 5.
        /// </summary>
        private enum ResponseLayout
        {
            TransactionTypeId = 2,
            TransactionResultCode,
            TransactionNumber,
            TransactionDetails
        }

    }
}
