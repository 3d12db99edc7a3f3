/*
 * Fetches one stored transaction from the terminal by index and maps the reply into a
 * TransactionResultDto. ReadTransaction builds the request, writes it, and checks the reply's last
 * byte against CalculateCheckSum. GetFromResponse then walks the fields in a fixed order, each
 * read starting where the previous one stopped. Most fields are required and throw on bad input,
 * while the trailing block up to the card token is optional.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;

public class ReadSingleTransactionCommand : BaseCommand
{
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
	/// <summary>
	/// Fixed header only; CreateRequest appends the index digits, the terminator and the checksum.
	/// </summary>
	private static readonly byte[] Command = {0x02, 0x32, 0x34, 0x1C, 0x31, 0x1C };


	/// <summary>
	/// A checksum mismatch returns an empty TransactionResultDto rather than throwing. Parse errors
	/// in the required fields propagate to the caller.
	/// </summary>
	public TransactionResultDto ReadTransaction(NetworkStream networkStream, int index)
	{
		var request = CreateRequest(networkStream, index);
		Logger.Trace($"{nameof(ReadSingleTransactionCommand)}.{nameof(ReadTransaction)}:: Sending the request for a transaction #{index}: {Encoding.ASCII.GetString(request)}.");
		networkStream.Write(request, 0, request.Length);
		var response = GetResponse(networkStream);
		var str = Encoding.ASCII.GetString(response,0,response.Length);
		Logger.Trace($"{nameof(ReadSingleTransactionCommand)}.{nameof(ReadTransaction)}:: Response received for a transaction #{index}: {str}.");
		var checkSum = CalculateCheckSum(response);
		Logger.Trace($"{nameof(ReadSingleTransactionCommand)}.{nameof(ReadTransaction)}:: Calculated checksum for a transaction #{index}: {checkSum}.");
		if (checkSum != response[^1])
		{
			Logger.Error($"{nameof(ReadSingleTransactionCommand)}.{nameof(ReadTransaction)}:: Checksum is not valid for a transaction #{index}. Expected {response[^1]}.");
			return new();
		}
		return GetFromResponse(response, index);
	}
	/// <summary>
	/// Example: index 12 appends the bytes for '1' and '2', then 0x03, then a checksum. The
	/// checksum XORs every byte from position 1 onward, so the leading 0x02 is excluded.
	/// </summary>
	private byte[] CreateRequest(NetworkStream networkStream, int index)
	{
		var requestList = new List<byte>();
		requestList.AddRange(Command);
		foreach (var c in index.ToString())
			requestList.Add((byte)c);
		requestList.Add(0x03);
		var checkSum = requestList[1];
		for (var i = 2; i < requestList.Count; i++)
			checkSum = (byte)(checkSum ^ requestList[i]);
		requestList.Add(checkSum);
		return requestList.ToArray();
	}


	/// <summary>
	/// Each read starts at the previous field's NextPointer, so these reads must stay in this
	/// order; dropping one shifts every later field into the wrong property.
	/// </summary>
	private TransactionResultDto GetFromResponse(byte[] response, int index)
	{
		var result = new TransactionResultDto();
		// The first field is read only to move past it; the second holds the function status.
		var value = ReadToNextSeparator(response, 1);
		value = ReadToNextSeparator(response, value.NextPointer);
		var functionStatus = (ResponseCode)value.ReturnedValue;
		result.McxFunctionStatus = functionStatus;
		if (functionStatus != ResponseCode.Success)
		{
			Logger.Error($"{nameof(ReadSingleTransactionCommand)}.{nameof(GetFromResponse)}:: Status is not valid for a transaction #{index}. Expected {ResponseCode.Success}, got {functionStatus}.");
			return result;
		}
		// The field right after the status is read only to advance; the next one is the result
		// code.
		var value1 = ReadStringToNextSeparator(response, value.NextPointer);
		var value2 = ReadStringToNextSeparator(response, value1.NextPointer);
		result.TransactionResultCode = (TransactionResultCode)int.Parse(value2.StringValue);
		// Result codes above Rejected are reported as Rejected.
		if (result.TransactionResultCode > TransactionResultCode.Rejected)
		{
			result.TransactionResultCode = TransactionResultCode.Rejected;
		}
		var value3 = ReadStringToNextSeparator(response, value2.NextPointer);
		result.TransactionNumber = long.Parse(value3.StringValue);
		// From here on, fields are read with ',' passed as the separator.
		var value4 = ReadStringToNextSeparator(response, value3.NextPointer, ',');
		result.AuthorizationCode = value4.StringValue;
		var value5 = ReadStringToNextSeparator(response, value4.NextPointer, ',');
		result.Message = value5.StringValue;
		var value6 = ReadStringToNextSeparator(response, value5.NextPointer, ',');
		result.MerchantId = value6.StringValue;
		var value7 = ReadStringToNextSeparator(response, value6.NextPointer, ',');
		result.CardNumber =value7.StringValue;
		var value8 = ReadStringToNextSeparator(response, value7.NextPointer, ',');
		result.Date = value8.StringValue;
		var value9 = ReadStringToNextSeparator(response, value8.NextPointer, ',');
		result.Time = value9.StringValue;
		var value10 = ReadStringToNextSeparator(response, value9.NextPointer, ',');
		result.CardsetName = value10.StringValue;
		var value11 = ReadStringToNextSeparator(response, value10.NextPointer, ',');
		result.ReaderUsed = value11.StringValue;
		var value12 = ReadStringToNextSeparator(response, value11.NextPointer, ',');
		result.TerminalId = long.Parse(value12.StringValue);
		var value13 = ReadStringToNextSeparator(response, value12.NextPointer, ',');
		result.AuthorizationRequestMessageNumber = value13.StringValue;
		var value14 = ReadStringToNextSeparator(response, value13.NextPointer, ',');
		// An unparsable value leaves the source at 0 instead of throwing.
		long.TryParse(value14.StringValue, out var authorizationCodeSource);
		result.AuthorizationCodeSource = authorizationCodeSource;
		var value15 = ReadStringToNextSeparator(response, value14.NextPointer, ',');
		// The amount arrives in minor units, so "1250" becomes 12.50; an empty or non-numeric
		// field throws.
		result.TransactionAmount = decimal.Parse(value15.StringValue) / 100;
		var value16 = ReadStringToNextSeparator(response, value15.NextPointer, ',');
		result.CardholderAuthorizationMethod = value16.StringValue;
		var value17 = ReadStringToNextSeparator(response, value16.NextPointer, ',');
		result.ATC = value17.StringValue;
		var value18 = ReadStringToNextSeparator(response, value17.NextPointer, ',');
		result.TC = value18.StringValue;
		var value19 = ReadStringToNextSeparator(response, value18.NextPointer, ',');
		result.AID = value19.StringValue;
		// value20 and value22 are read only to step past fields that are not stored.
		var value20 = ReadStringToNextSeparator(response, value19.NextPointer, ',');
		var value22 = ReadStringToNextSeparator(response, value20.NextPointer, ',');
		var value23 = ReadStringToNextSeparator(response, value22.NextPointer, ',');
		result.TransactionReferenceNumber = value23.StringValue;
		var value24 = ReadStringToNextSeparator(response, value23.NextPointer, ',');
		result.EncryptedPAN = value24.StringValue;
		// Three fields are read only to advance before the transaction currency.
		var value25 = ReadStringToNextSeparator(response, value24.NextPointer, ',');
		var value26 = ReadStringToNextSeparator(response, value25.NextPointer, ',');
		var value27 = ReadStringToNextSeparator(response, value26.NextPointer, ',');
		var value28 = ReadStringToNextSeparator(response, value27.NextPointer, ',');
		result.TransactionCurrency = value28.StringValue;
		var value29 = ReadStringToNextSeparator(response, value28.NextPointer, ',');
		result.TerminalCurrency = value29.StringValue;
		var value30 = ReadStringToNextSeparator(response, value29.NextPointer, ',');
		// long.Parse throws on an empty or non-numeric field, and nothing in this method catches
		// it.
		result.TransactionAmountInTerminalCurrency = long.Parse(value30.StringValue);
		// The remaining fields are treated as optional: if reading them throws, the error is
		// logged and the result is returned without CardToken.
		try
		{
			// Six fields are stepped over; the seventh holds the card token.
			var value31 = ReadStringToNextSeparator(response, value30.NextPointer, ',');
			var value32 = ReadStringToNextSeparator(response, value31.NextPointer, ',');
			var value33 = ReadStringToNextSeparator(response, value32.NextPointer, ',');
			var value34 = ReadStringToNextSeparator(response, value33.NextPointer, ',');
			var value35 = ReadStringToNextSeparator(response, value34.NextPointer, ',');
			var value36 = ReadStringToNextSeparator(response, value35.NextPointer, ',');
			var value37 = ReadStringToNextSeparator(response, value36.NextPointer, ',');
			result.CardToken = value37.StringValue;
		}
		catch (Exception e)
		{
			Logger.Error(e, "ReadSingleTransactionCommand.GetFromResponse..");
		}
		
		return result;
	}

}
