/*
 * Turns the token fields of an ECR Transaction into a TransactionTokenizationResult, and returns
 * null unless TokenisationStatusOut is 1.
 */
using ECRUtilATLLib;

using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro;

public static class ElavonTransactionExtensions
{
    public static TransactionTokenizationResult? CreateFromElavonTransaction(this Transaction transaction)
    {
        if (transaction.TokenisationStatusOut != 1) return null;

        // The expiry text is read as a two-digit year and then a two-digit month, so "2712" gives
        // year "27" and month "12"; any other length throws.
        if (transaction.TokenExpDateOut.Length != 4)
            throw new ArgumentException(nameof(transaction.TokenExpDateOut), "Invalid card expiry date");

        // Keeps only the last four PAN characters; a PAN shorter than four characters makes
        // Substring throw.
        var pan = transaction.PANOut.Substring(transaction.PANOut.Length - 4, 4);

        return new TransactionTokenizationResult
        {
            CardExpiryYear = transaction.TokenExpDateOut.Substring(0, 2), 
            CardExpiryMonth = transaction.TokenExpDateOut.Substring(2, 2), 
            Token = transaction.TokenOut, 
            CardPan = pan, 
            CardBrand = transaction.TokenCardBrandOut, 
            CardScheme = transaction.CardSchemeDataOut
        };
    }
}
