/*
 * Requests transaction result data from the terminal and maps the reply into a
 * TransactionResultDto. The fixed frame is written and ReadMessage collects the reply. Parsing
 * goes ahead only when the checksum matches the last byte and the second field equals
 * ResponseCode.Success. Fields are read strictly in sequence from the previous NextPointer, so
 * adding or removing one read shifts every later field. Trailing fields and the card token sit in
 * a try that swallows failures, while parse failures before it leave the method as exceptions.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using NLog;
using System;
using System.Text;
using System.Net.Sockets;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command
{
    public class EndTransactionCommand : BaseCommand
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

       private static readonly byte[] GetTransactionData = new byte[] {0x02, 0x32, 0x32, 0x1C, 0x31, 0x03, 0x2E};

        public TransactionResultDto GetTerminalInformation(NetworkStream networkStream)
        {
            Logger.Info(Encoding.ASCII.GetString(GetTransactionData, 0, GetTransactionData.Length));
            var transactionResult = new TransactionResultDto();
            networkStream.Write(GetTransactionData, 0, GetTransactionData.Length);
            var response = GetResponse(networkStream);

            var output = Encoding.ASCII.GetString(response, 0, response.Length);
            Logger.Info("Received: " + output);
            // Counts the commas in the decoded reply, since commas separate most of the later
            // fields.
            Logger.Info($"Liczba pól: {output.Count(x => x == ',')}");

            var checkSum = CalculateCheckSum(response);

            if (checkSum == response[^1])
            {
                // The first field is passed over; the second, held in terminalId, carries the
                // response code compared with Success.
                var firstStepResult = ReadToNextSeparator(response, 1);
                var secondStepResult = ReadToNextSeparator(response, firstStepResult.NextPointer);
                var terminalId = secondStepResult.ReturnedValue;

                if (terminalId == (int) ResponseCode.Success)
                {
                    // terminalVersion is read only to reach the next field and is not stored.
                    var terminalVersion = ReadStringToNextSeparator(response, secondStepResult.NextPointer);
                    var transactionResultCode = ReadStringToNextSeparator(response, terminalVersion.NextPointer);
                    // This int.Parse is outside any try, so an empty or non-numeric result code
                    // throws out of the method.
                    transactionResult.TransactionResultCode = (TransactionResultCode) int.Parse(transactionResultCode.StringValue);
                    // Enum values compare by their underlying numbers, so any code above
                    // TimeoutExceeded, including numbers with no named member, is stored as
                    // Rejected.
                    if (transactionResult.TransactionResultCode > TransactionResultCode.TimeoutExceeded)
                    {
                        transactionResult.TransactionResultCode = TransactionResultCode.Rejected;
                    }
                    
                    var transactionNumber = ReadStringToNextSeparator(response, transactionResultCode.NextPointer);
                    transactionResult.TransactionNumber = string.IsNullOrWhiteSpace(transactionNumber.StringValue) ? -1 : long.Parse(transactionNumber.StringValue);
                    // From here on ',' also ends a field, besides 0x1C and ETX; transactionNumber,
                    // just before, ends only at those two.
                    var authorizationCode = ReadStringToNextSeparator(response, transactionNumber.NextPointer, ',');
                    transactionResult.AuthorizationCode = authorizationCode.StringValue;
                    var message = ReadStringToNextSeparator(response, authorizationCode.NextPointer, ',');
                    transactionResult.Message = message.StringValue;
                    var merchantId = ReadStringToNextSeparator(response, message.NextPointer, ',');
                    transactionResult.MerchantId = merchantId.StringValue;
                    var cardNumber = ReadStringToNextSeparator(response, merchantId.NextPointer, ',');
                    transactionResult.CardNumber = cardNumber.StringValue;
                    var date = ReadStringToNextSeparator(response, cardNumber.NextPointer, ',');
                    transactionResult.Date = date.StringValue;
                    var time = ReadStringToNextSeparator(response, date.NextPointer, ',');
                    transactionResult.Time = time.StringValue;
                    var cardsetname = ReadStringToNextSeparator(response, time.NextPointer, ',');
                    transactionResult.CardsetName = cardsetname.StringValue;
                    var readerUsed = ReadStringToNextSeparator(response, cardsetname.NextPointer, ',');
                    transactionResult.ReaderUsed = readerUsed.StringValue;
                    var terminalIdent = ReadStringToNextSeparator(response, readerUsed.NextPointer, ',');
                    // TerminalId has no blank default, so an empty field throws here, outside the
                    // try below.
                    transactionResult.TerminalId = long.Parse(terminalIdent.StringValue);
                    var authorizationRequestMessageNumber = ReadStringToNextSeparator(response, terminalIdent.NextPointer, ',');
                    transactionResult.AuthorizationRequestMessageNumber = authorizationRequestMessageNumber.StringValue;
                    var authorizationCodeSource = ReadStringToNextSeparator(response, authorizationRequestMessageNumber.NextPointer, ',');
                    var acs = -1L;
                    // long.TryParse writes 0 into acs when the text is not a number, so a blank or
                    // bad field gives 0.
                    long.TryParse(authorizationCodeSource.StringValue, out acs);
                    transactionResult.AuthorizationCodeSource = acs;
                    var transactionAmount = ReadStringToNextSeparator(response, authorizationCodeSource.NextPointer, ',');
                    transactionResult.TransactionAmount =
                        string.IsNullOrWhiteSpace(transactionAmount.StringValue) ? decimal.Zero : decimal.Parse(transactionAmount.StringValue) / 100;
                    var cardHolderMethod = ReadStringToNextSeparator(response, transactionAmount.NextPointer, ',');
                    transactionResult.CardholderAuthorizationMethod = cardHolderMethod.StringValue;
                    var arqc = ReadStringToNextSeparator(response, cardHolderMethod.NextPointer, ',');
                    transactionResult.ATC = arqc.StringValue;
                    var tc = ReadStringToNextSeparator(response, arqc.NextPointer, ',');
                    transactionResult.TC = tc.StringValue;
                    var aid = ReadStringToNextSeparator(response, tc.NextPointer, ',');
                    transactionResult.AID = aid.StringValue;
                    // applicationTransactionRef and cardReference are read only to move past their
                    // fields.
                    var applicationTransactionRef = ReadStringToNextSeparator(response, aid.NextPointer, ',');
                    var cardReference = ReadStringToNextSeparator(response, applicationTransactionRef.NextPointer, ',');
                    var transactionReferenceNumber = ReadStringToNextSeparator(response, cardReference.NextPointer, ',');
                    transactionResult.TransactionReferenceNumber = transactionReferenceNumber.StringValue;
                    var encryptedPan = ReadStringToNextSeparator(response, transactionReferenceNumber.NextPointer, ',');
                    transactionResult.EncryptedPAN = encryptedPan.StringValue;
                    var encryptedSTAN = ReadStringToNextSeparator(response, encryptedPan.NextPointer, ',');
                    // encryptedSTAN through listOfApplications are likewise read only to advance
                    // the position.
                    var encryptedIDDTimeStamp = ReadStringToNextSeparator(response, encryptedSTAN.NextPointer, ',');
                    var panSequenceNumber = ReadStringToNextSeparator(response, encryptedIDDTimeStamp.NextPointer, ',');
                    var listOfApplications = ReadStringToNextSeparator(response, panSequenceNumber.NextPointer, ',');
                    var transactionCurrency = ReadStringToNextSeparator(response, listOfApplications.NextPointer, ',');
                    transactionResult.TransactionCurrency = transactionCurrency.StringValue;
                    var terminalCurrency = ReadStringToNextSeparator(response, transactionCurrency.NextPointer, ',');
                    transactionResult.TerminalCurrency = terminalCurrency.StringValue;
                    var amountInTerminalCurrency = ReadStringToNextSeparator(response, terminalCurrency.NextPointer, ',');
                    // Unlike TransactionAmount, this amount is stored as parsed, without dividing
                    // by 100; a blank field gives 0.
                    transactionResult.TransactionAmountInTerminalCurrency =
                        string.IsNullOrWhiteSpace(amountInTerminalCurrency.StringValue) ? 0 : long.Parse(amountInTerminalCurrency.StringValue);
                    // Any failure here, such as a missing field, a token shorter than six
                    // characters or bad hex, is swallowed. CardToken is then left unset, and
                    // earlier fields keep their values.
                    try
                    {
                        var amountInOriginalCurrency = ReadStringToNextSeparator(response, amountInTerminalCurrency.NextPointer, ',');
                        var transactionCurrencyExponent = ReadStringToNextSeparator(response, amountInOriginalCurrency.NextPointer, ',');
                        var terminalCurrencyExponent = ReadStringToNextSeparator(response, transactionCurrencyExponent.NextPointer, ',');
                        var originalAmountInTerminalCurrency = ReadStringToNextSeparator(response, terminalCurrencyExponent.NextPointer, ',');
                        var dccApplied = ReadStringToNextSeparator(response, originalAmountInTerminalCurrency.NextPointer, ',');
                        var dccCurrencyExponent = ReadStringToNextSeparator(response, dccApplied.NextPointer, ',');
                        Logger.Info("dccCurrencyExponent: {0}", dccCurrencyExponent.StringValue);
                        var cardTokenInfo = ReadStringToNextSeparator(response, dccCurrencyExponent.NextPointer, ',');
                        Logger.Info("Parsowanie tokena: {0}", cardTokenInfo.StringValue.Substring(6));
                        // The first six characters of the token field are dropped, and the rest is
                        // hex-decoded and read as ASCII, so "000000414243" yields "ABC".
                        transactionResult.CardToken = Encoding.ASCII.GetString(FromHex(cardTokenInfo.StringValue.Substring(6)));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return transactionResult;
        }

        /// <summary>
        /// Strips '-' and turns each pair of hex digits into one byte, so "41-42" becomes {0x41,
        /// 0x42}. An odd trailing digit is dropped by the integer division, and a non-hex pair
        /// makes Convert.ToByte throw.
        /// </summary>
        private byte[] FromHex(string hex)
        {
            hex = hex.Replace("-", "");
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }
    }
}
