/*
 * Requests terminal information with a fixed request that already carries its checksum, and fills
 * a TerminalInformation from the reply. After the checksum check and a zero second field, five
 * comma-separated fields become the three address lines, MID and TID, in that order. A failed
 * checksum or a nonzero code gives an empty TerminalInformation.
 */
using System.Net.Sockets;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;

public class TerminalInformationCommand : BaseCommand
{
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	private static readonly byte[] GetInfo =
	{
		0x02, 0x32, 0x36, 0x1C, 0x31, 0x1C, 0x31, 0x03, 0x07
	};
    public TerminalInformation GetTerminalInformation(NetworkStream networkStream)
    {
	    Logger.Info(Encoding.ASCII.GetString(GetInfo, 0, GetInfo.Length));
	    networkStream.Write(GetInfo, 0, GetInfo.Length);
	    var response = GetResponse(networkStream);
	    var str = Encoding.ASCII.GetString(response,0,response.Length);
        Logger.Info("Received: {0}", str);
	    if (CalculateCheckSum(response) == response[^1])
	    {
		    var value = ReadToNextSeparator(response, 1);
		    value = ReadToNextSeparator(response, value.NextPointer);
		    // Zero in the second field is the only accepted value; anything else falls through to
		    // the empty result.
		    if (value.ReturnedValue == 0)
		    {
			    // Each read starts where the previous one ended, so the order of these reads fixes
			    // which value lands in which property.
			    var value34 = ReadStringToNextSeparator(response, value.NextPointer, ',');
			    var value36 = ReadStringToNextSeparator(response, value34.NextPointer, ',');
			    var value38 = ReadStringToNextSeparator(response, value36.NextPointer, ',');
			    var value40 = ReadStringToNextSeparator(response, value38.NextPointer, ',');
			    var value42 = ReadStringToNextSeparator(response, value40.NextPointer, ',');
			    

			    var result = new TerminalInformation
			    {
				    AddressLine1 = value34.StringValue,
				    AddressLine2 = value36.StringValue,
				    AddressLine3 = value38.StringValue,
				    MID = value40.StringValue,
				    TID = value42.StringValue,
			    };
			    return result;
		    }
	    }
	    return new TerminalInformation();
    }
}
