/*
 * Starts a terminal transaction for a decimal amount and returns the terminal's response code. The
 * request is built from a fixed header, the amount in minor units as ASCII digits, fixed trailing
 * bytes, a terminator and an XOR checksum. It is then sent, and the reply is checked before its
 * code is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;

public class TransactionBeginningCommand : BaseCommand
{
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	public ResponseCode CreateTransaction(NetworkStream networkStream, decimal amount)
	{
		var request = new List<byte>{ 0x02, 0x32, 0x31, 0x1C, 0x31, 0x1C, 0x31, 0x1C};

		// The amount is scaled to minor units and truncated: 12.345 becomes 1234 and 12.50 becomes
		// 1250. Amounts too large for int make the cast throw OverflowException.
		var amountString = ((int)(amount*100)).ToString();
		for (var i = 0; i < amountString.Length; i++)
			request.Add((byte)amountString[i]);
		
		// Two separators follow the amount, then fixed bytes up to the terminator.
		request.Add(0x1C);
		request.Add(0x1C);
		
		request.Add(0x44);
		request.Add(0x46);
		
		request.Add(0x30);
		request.Add(0x31);
		request.Add(0x30);
		request.Add(0x31);
		request.Add(0x30);
		request.Add(0x31);
		
		request.Add(0x03);
		// The checksum XORs every byte after the leading 0x02, terminator included, and is
		// appended as the last byte.
		var checkSum = request[1];
		for (var i = 2; i < request.Count; i++)
			checkSum = (byte)(checkSum ^ request[i]);
		
		request.Add(checkSum);
		var str = Encoding.ASCII.GetString(request.ToArray(),0,request.Count);
		
		Logger.Info("Received: {0}", str);
		networkStream.Write(request.ToArray(), 0, request.Count);
		var response = GetResponse(networkStream);
        var responseText = Encoding.ASCII.GetString(response,0,response.Length);
        Logger.Info("Received: {0}", responseText);
        
        var checkSumResponse = CalculateCheckSum(response);
		// The second field is the terminal's response code; a reply with a bad checksum counts as a
		// generic error.
		var result = ResponseCode.GenericError;
		if (checkSumResponse == response[^1])
		{
			var value = ReadToNextSeparator(response, 1);
			value = ReadToNextSeparator(response, value.NextPointer);
			result = (ResponseCode)value.ReturnedValue;
		}

		return result;
	}
}
