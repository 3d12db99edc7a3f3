/*
 * Queries the terminal's status with a fixed request whose checksum byte is already part of the
 * array. The reply must pass the checksum and carry 0 in its second field. When it does, the next
 * field, read as hexadecimal, becomes the TransactionStatus. Any other reply gives UnknownError.
 */
using System.Net.Sockets;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;

public class StatusCommand : BaseCommand
{
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	private static readonly byte[] GetStatus = { 0x02, 0x32, 0x30, 0x1C, 0x31, 0x03, 0x2C };

	public TransactionStatus GetTerminalStatus(NetworkStream networkStream)
	{
		networkStream.Write(GetStatus, 0, GetStatus.Length);
		var response = GetResponse(networkStream);
		var str = Encoding.ASCII.GetString(response,0,response.Length);
		Logger.Info("Received: {0}", str);
		if (CalculateCheckSum(response) == response[^1])
		{
			var value = ReadToNextSeparator(response, 1);
			value = ReadToNextSeparator(response, value.NextPointer);
			if (value.ReturnedValue == 0)
			{
				return ParseStatus(response, value.NextPointer);
			}
		}
		return TransactionStatus.UnknownError;
	}

	/// <summary>
	/// The status field comes first. When a non-blank comma field follows and NextPointer is not
	/// -1, five more fields are stepped over and the sixth is only logged, so it never changes the
	/// returned status. A non-hex status makes int.Parse throw out of GetTerminalStatus.
	/// </summary>
	private TransactionStatus ParseStatus(byte[] response, int pointer)
	{
		var value = ReadStringToNextSeparator(response, pointer, null);
		var value31 = ReadToNextSeparator(response, value.NextPointer, ',');
		if(!string.IsNullOrWhiteSpace(value31.StringValue) && value31.NextPointer != -1)
		{
			var value32 = ReadToNextSeparator(response, value31.NextPointer, ',');
			var value33 = ReadToNextSeparator(response, value32.NextPointer, ',');
			var value34 = ReadToNextSeparator(response, value33.NextPointer, ',');
			var value35 = ReadToNextSeparator(response, value34.NextPointer, ',');
			var value36 = ReadStringToNextSeparator(response, value35.NextPointer, ',');
			Logger.Info(value36.StringValue);
		}

		return (TransactionStatus)int.Parse(value.StringValue, System.Globalization.NumberStyles.HexNumber);
	}
}
