/*
 * Sends a card's validity period to a GAT lock administrator over TCP as a GANTNER XML ADDFREE
 * record. SynchronizeEndDate checks the address and port from settings and opens a TcpClient
 * through TcpHelper. It then writes the record followed by a newline and reads the reply up to the
 * closing GANTNER tag. A missing reply, or one without RECORD, raises an exception that is logged
 * and rethrown. WriteEndDate only logs, and IsOnline always reports true.
 */
using System;
using System.IO;
using System.Net.Sockets;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Lockers;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using System.Diagnostics;
using DeviceIntegrator.Devices.CardReader.Common;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.EndDate;

[Dependency]
public sealed class RelaxxEndDateSystem : IEndDateSystem
{
    public RelaxxEndDateSystem(IRelaxxLockerSystemSettings settings)
    {
        this._settings = settings;
        this._tcpHelper = new TcpHelper();
    }
    
    /// <inheritdoc />
    public bool IsOnline => true;
	
    /// <summary>
    /// uniqueDeviceId is not used. The card number goes into DATACARRIER, while CARDNUMBER is sent
    /// empty.
    /// </summary>
    public void SynchronizeEndDate(string uniqueDeviceId, string cardNumber, DateTime startDate, DateTime endDate)
    {
		// The elapsed time is logged in finally, so it is recorded for failed synchronizations as
		// well as successful ones.
		Stopwatch watch = new Stopwatch();
		watch.Start();
		try
        {
            // Checked before any connection attempt, so an empty address or a port of zero or less
            // fails without any network traffic.
            ContractValidation.Strings.IsNotEmpty(this._settings.RelaxxIpAddress, "Relaxx ip should not be empty");
            ContractValidation.Equality.IsGreaterThan(this._settings.RelaxxPort, 0, "Port should not be 0");
            Logger.Info($"Synchronizing end date for cardNumber {cardNumber}, startDate {startDate}, endDate {endDate}");
            Logger.Trace($"Connecting {this._settings.RelaxxIpAddress}:{this._settings.RelaxxPort}...");
            
            using (var client = new TcpClient())
            {
                this._tcpHelper.ConnectTcpAsync(client, this._settings.RelaxxIpAddress, this._settings.RelaxxPort);
                
                Logger.Trace("Connected");

                // The reader and writer wrap the same network stream, so the reply is read on the
                // connection the request was sent on.
                using (var writer = new StreamWriter(client.GetStream()))
                using (var reader = new StreamReader(writer.BaseStream))
                {
                    // Each date becomes fourteen digits: a four-digit year, then two digits each
                    // for month, day, 24-hour hour, minute and second.
                    var startDateTimeFormatted = startDate.ToString("yyyyMMddHHmmss");
                    var endDateTimeFormatted = endDate.ToString("yyyyMMddHHmmss");
                    var content = $@"<GANTNER>
<ADDFREE>
<RECORD>
<DATACARRIER>{cardNumber}</DATACARRIER>
<CARDNUMBER></CARDNUMBER>
<DATE_TIME_FROM>{startDateTimeFormatted}</DATE_TIME_FROM>
<DATE_TIME_TO>{endDateTimeFormatted}</DATE_TIME_TO>
<FIRSTNAME></FIRSTNAME>
<LASTNAME></LASTNAME>
<INFO></INFO>
</RECORD>
</ADDFREE>
</GANTNER>";
                    Logger.Trace("Sending request => " + Environment.NewLine + content);
				
                    writer.Write(content);
                    // The newline after the record, and the Flush, push the whole request onto the
                    // wire before the read below blocks.
                    writer.WriteLine();
                    writer.Flush();

                    // A null result is treated as no usable reply from the administrator.
                    var responseContent = this._tcpHelper.ReadUntil(reader, "</GANTNER>");
					
                    if (responseContent == null)
                        throw new Exception($"{nameof(RelaxxEndDateSystem)}::Bad response from GAT Administrator: ");
					
                    Logger.Trace("Received response => " + Environment.NewLine + responseContent);

                    // Any reply containing RECORD counts as success. Any other reply is reported
                    // with its full text in the exception message.
                    if (!responseContent.Contains("RECORD"))
                        throw new Exception($"{nameof(RelaxxEndDateSystem)}::Error in GAT Administrator: " + responseContent);

                    client.Close();
                    Logger.Info("Dates have been synchronized for card {0}.", cardNumber);
                }
            }
        }
		catch (Exception ex)
        {
            Logger.Error(ex, "Error Synchronizing With GAT Lock Administrator.");
            throw;
        }
        finally
        {
			watch.Stop();
			Logger.Trace("End date synchronization for card {0} took {1} ms.", cardNumber, watch.Elapsed.TotalMilliseconds);
		}
	}

    /// <summary>
    /// Does nothing beyond logging; end dates reach the administrator only through
    /// SynchronizeEndDate.
    /// </summary>
    public void WriteEndDate(string uniqueDeviceId, DateTime endDate)
    {
        Logger.Debug($"{nameof(RelaxxEndDateSystem)}.{nameof(WriteEndDate)}:: Empty implementation.");
    }
    
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IRelaxxLockerSystemSettings _settings;
    private readonly TcpHelper _tcpHelper;
}
