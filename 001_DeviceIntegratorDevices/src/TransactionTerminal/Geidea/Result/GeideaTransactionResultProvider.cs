/*
 * Turns a raw response into a transaction result. The call result is mapped to a status and the
 * response-code buffer is parsed. Only an authorised status with an approved code yields an
 * amount, a reference and card data. Everything else becomes a zero-amount result that is either
 * Cancelled or NotAuthorised. Both the decoded status and the final result are logged.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Result;

[Dependency]
public sealed class GeideaTransactionResultProvider : 
    IGeideaTransactionResultProvider
{

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public Result<GeideaTransactionResult> Provide(MadaapiResponse madaapiResponse)
    {
        var transactionStatus = madaapiResponse.Result.ToTransactionStatus();
        // A response code that is not a whole number leaves responseCode null rather than failing.
        // Any parsed integer is cast, even one with no named enum member.
        var intResponseCode = int.TryParse(madaapiResponse.OutputBuffers.ResponseCode.ToReadableString(), out var code);
        var responseCode = intResponseCode ? (MadaapiResponseCode)code : (MadaapiResponseCode?)null;
        
        Logger.Info($"{nameof(GeideaTransactionResultProvider)}.{nameof(Provide)}:: " +
                    $"TRANSACTION STATUS => {transactionStatus}, RESPONSE CODE => {(responseCode.HasValue ? responseCode.Value.ToString() : "NONE")}.");
        
        GeideaTransactionResult result;

        if (transactionStatus != TransactionStatusOut.Authorised || !responseCode.IsApproved())
        {
            // Failure keeps Cancelled and folds every other status into NotAuthorised. That
            // includes TimeoutReached, UnableToConnect, and an authorised result with an
            // unapproved code. No payment number or card data is kept.
            result = new GeideaTransactionResult(0m, transactionStatus == TransactionStatusOut.Cancelled ? 
                TransactionStatusOut.Cancelled : 
                TransactionStatusOut.NotAuthorised, null, new None<CreditCardInfo>());
        }
        else
        {
            var gheValue = madaapiResponse.OutputBuffers.PurchaseAmount.ToReadableString();
            var gheTrxRef = madaapiResponse.OutputBuffers.TransactionRrn.ToReadableString();
            var gheCardIssuerName = madaapiResponse.OutputBuffers.SchemeId.ToReadableString();
            var cardLast4Digits = madaapiResponse.OutputBuffers.PanNumber.ToReadableString();
            
            // Card info is None only when both the scheme and the PAN buffer are blank; either one
            // being present is enough for Some.
            IOptional<CreditCardInfo> creditCardInfo = string.IsNullOrWhiteSpace(gheCardIssuerName) && string.IsNullOrWhiteSpace(cardLast4Digits) ? 
                new None<CreditCardInfo>() : new Some<CreditCardInfo>(
                new CreditCardInfo(gheCardIssuerName, cardLast4Digits));
            
            result = new GeideaTransactionResult(ParseCollectedAmount(gheValue), 
                transactionStatus, gheTrxRef, creditCardInfo);
        }

        Logger.Info($"{nameof(GeideaTransactionResultProvider)}.{nameof(Provide)}:: {result}");
        
        return new Result<GeideaTransactionResult>(result);
    }

    private static decimal ParseCollectedAmount(string collectedAmount)
    {
        // The buffer holds minor units, so "1250" becomes 12.50. decimal.Parse uses the current
        // culture and throws FormatException on empty or non-numeric text, and that exception
        // escapes Provide.
        return decimal.Parse(collectedAmount) / 100m;
    }
}
