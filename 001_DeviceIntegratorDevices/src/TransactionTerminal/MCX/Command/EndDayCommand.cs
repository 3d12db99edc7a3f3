/*
 * Builds a request frame, appends its XOR checksum, writes it, then reads the reply and checks the
 * reply's checksum before reading its response code.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using System;
using System.Collections.Generic;
using System.Text;
using NLog;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using System.Net.Sockets;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;

public class EndDayCommand : BaseCommand
{
   private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public BatchResult EndDay(NetworkStream networkStream)
    {
        var message = new List<byte>() {0x02, 0x32, 0x31, 0x1C, 0x31, 0x1C, 0x33, 0x31, 0x03};

        // The checksum starts from index 1 and folds in every later byte through ETX. Once it is
        // appended last, this matches what CalculateCheckSum computes over the finished frame.
        var checkSum = message[1];
        for (var idx = 2; idx < message.Count; idx++)
        {
            checkSum ^= message[idx];
        }

        message.Add(checkSum);

        var output = Encoding.ASCII.GetString(message.ToArray(), 0, message.Count);
        Logger.Info("Received: {0}", output);

        networkStream.Write(message.ToArray(), 0, message.Count);
        var response = GetResponse(networkStream);

        var responseText = Encoding.ASCII.GetString(response, 0, response.Length);
        Logger.Info("Received: {0}", responseText);

        var responseCheckSum = CalculateCheckSum(response);
        var result = new BatchResult();
        if (responseCheckSum == response[^1])
        {
            // Index 0 and the first field are passed over; the second field holds the response
            // code.
            var firstStepResult = ReadToNextSeparator(response, 1);
            var secondStepResult = ReadToNextSeparator(response, firstStepResult.NextPointer);
            var responseCode = (ResponseCode) secondStepResult.ReturnedValue;
        }

        return result;
    }
}
