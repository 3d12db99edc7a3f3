/*
 * Sends a fixed batch-summary request frame and parses the reply into a BatchResult. Once
 * ReadMessage returns the frame, its checksum is compared with the last byte. If they match, the
 * first field is skipped and the second is cast to ResponseCode. Only on Success are the remaining
 * fields read, in order, each starting at the previous field's NextPointer.
 */
using System;
using System.Net.Sockets;
using System.Text;

using NLog;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;

public class BatchSummaryReadCommand : BaseCommand
{
   private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

   private static readonly byte[] BatchSummaryRead = new byte[] {0x02, 0x32, 0x35, 0x1C, 0x31, 0x03, 0x29};
    public BatchResult GetBatch(NetworkStream networkStream)
    {
        networkStream.Write(BatchSummaryRead, 0, BatchSummaryRead.Length);
        var response = GetResponse(networkStream);
        
        var output = Encoding.ASCII.GetString(response, 0, response.Length);
        Logger.Info("Received: {0}", output);

        var checkSum = CalculateCheckSum(response);
        var result = new BatchResult();
        // A mismatched checksum skips all parsing, and the new BatchResult is returned as
        // constructed.
        if (checkSum == response[^1])
        {
            var firstStepResult = ReadToNextSeparator(response, 1);
            var secondStepResult = ReadToNextSeparator(response, firstStepResult.NextPointer);
            var terminalId = (ResponseCode) secondStepResult.ReturnedValue;

            // Any parse failure below is swallowed, so the result keeps the fields set before the
            // failing one. Amount, Count and BatchStatus have no blank-field default, so an empty
            // field lands in this catch.
            try
            {
                if (terminalId == ResponseCode.Success)
                {
                    var amount = ReadStringToNextSeparator(response, secondStepResult.NextPointer);
                    // Amount arrives in hundredths, so "12345" becomes 123.45.
                    result.Amount = decimal.Parse(amount.StringValue) / 100;
                    var count = ReadStringToNextSeparator(response, amount.NextPointer);
                    result.Count = long.Parse(count.StringValue);
                    var batchStatus = ReadStringToNextSeparator(response, count.NextPointer);
                    result.BatchStatus = long.Parse(batchStatus.StringValue);
                    var acquierIdenfifier = ReadStringToNextSeparator(response, batchStatus.NextPointer);
                    // Blank fields take defaults instead of failing: 0 for AcquierIdenfifier and
                    // BatchNumber, and -1 for PrintingIndicator, SeqNumber and CashIdentifier.
                    result.AcquierIdenfifier = string.IsNullOrWhiteSpace(acquierIdenfifier.StringValue) ? 0 : long.Parse(acquierIdenfifier.StringValue);
                    var batchNumber = ReadStringToNextSeparator(response, acquierIdenfifier.NextPointer);
                    result.BatchNumber = string.IsNullOrWhiteSpace(batchNumber.StringValue) ? 0 : long.Parse(batchNumber.StringValue);

                    var date = ReadStringToNextSeparator(response, batchNumber.NextPointer);
                    result.Date = date.StringValue;
                    var time = ReadStringToNextSeparator(response, date.NextPointer);
                    result.Time = time.StringValue;

                    var printingIndicator = ReadStringToNextSeparator(response, time.NextPointer);
                    result.PrintingIndicator = string.IsNullOrWhiteSpace(printingIndicator.StringValue) ? -1 : int.Parse(printingIndicator.StringValue);
                    var tid = ReadStringToNextSeparator(response, printingIndicator.NextPointer);
                    result.Tid = tid.StringValue;
                    var seqNumber = ReadStringToNextSeparator(response, tid.NextPointer);
                    result.SeqNumber = string.IsNullOrWhiteSpace(seqNumber.StringValue) ? -1 : long.Parse(seqNumber.StringValue);
                    var cashIdentifier = ReadStringToNextSeparator(response, seqNumber.NextPointer);
                    result.CashIdentifier = string.IsNullOrWhiteSpace(cashIdentifier.StringValue) ? -1 : long.Parse(cashIdentifier.StringValue);
                }
            }
            catch (Exception)
            {
            }
        }

        return result;
    }
}
