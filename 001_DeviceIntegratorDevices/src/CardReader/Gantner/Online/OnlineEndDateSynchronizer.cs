/*
 * Sends a card's validity period to a separate TCP server named by the FID setting and accepts the
 * reply only when it contains RECORD. SynchronizeEndDate falls back to the card on the reader when
 * no card number is given. It then parses the FID into host and port, builds an XML request,
 * exchanges it over one connection and checks the reply. It is used when the settings mark an
 * online system, and WriteEndDate does nothing here.
 */
using DeviceIntegrator.Devices.CardReader.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Online;

/// <summary>
/// This implementation acts as a client for a separate TCP SERVER responsible for communicating with the CARD database sever.
/// </summary>
[Dependency]
public class OnlineEndDateSynchronizer : GantnerEndDateSynchronizer
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IGantnerCardReaderSettings _gantnerCardReaderSettings;
    private readonly TcpHelper _tcpHelper;

    public OnlineEndDateSynchronizer(IGantnerCardReaderSettings gantnerCardReaderSettings)
    {
        _gantnerCardReaderSettings = gantnerCardReaderSettings;
        _tcpHelper = new TcpHelper();
    }

    public override bool CanBeUsed()
    {
        return _gantnerCardReaderSettings.IsGantnerMifareOnlineSystem;
    }

    public override void SynchronizeEndDate(string cardNumber, System.DateTime startDate, System.DateTime endDate)
    {
        var sw = new Stopwatch();
        sw.Start();

        try
        {
            // A blank card number is replaced by the unique number read from the reader, so
            // SetCardReader must have been called.
            if (string.IsNullOrWhiteSpace(cardNumber))
            {
                cardNumber = _cardReader.GetCardNumber();
            }

            Logger.Info(
                "Synchronizing end date for cardNumber: {0}, startDate: {1}, endDate: {2}",
                cardNumber,
                startDate.ToString("yyyy-MM-dd HH:mm:ss"),
                endDate.ToString("yyyy-MM-dd HH:mm:ss"));

            // A missing or unparsable FID only logs a warning and returns without throwing, so the
            // caller sees no error.
            if (!TryGetCardReaderIpAndPort(out var ip, out var port))
            {
                Logger.Warn("Missing or invalid CARD reader FID settings, unable to get the locker number from card {0}.", cardNumber);
                return;
            }

            var request = BuildSynchronizeEndDateRequest(cardNumber, startDate, endDate);

            if (!TrySendRequestToCardReader(ip, port, request, out var response))
            {
                throw new Exception("Unable to communicate with the card reader 2.");
            }

            // Any reply without RECORD, an error reply included, throws with the reply text in the
            // message.
            if (response.Contains("RECORD") == false)
            {
                throw new Exception("Error in GAT Administrator: " + response);
            }

            Logger.Info("Dates have been synchronized for card {0}.", cardNumber);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error Synchronizing With GAT Lock Administrator");
            // Every failure is logged and rethrown, and the finally still traces the elapsed time.
            throw;
        }
        finally
        {
            sw.Stop();
            Logger.Trace("End date synchronization for card {0} took {1} ms.", cardNumber, sw.Elapsed.TotalMilliseconds);
        }
    }

    /// <summary>
    /// Uses one connection per request. The request is written with a trailing newline and flushed,
    /// then text is read until the closing GANTNER tag. The reader and the writer share the one
    /// network stream. A null read result or any exception gives false with a null response.
    /// </summary>
    private bool TrySendRequestToCardReader(string ip, int port, string request, out string response)
    {
        try
        {
            using var tcpClient = new TcpClient();
            Logger.Trace("Connecting to CARD reader at {0}:{1}...", ip, port);
            _tcpHelper.ConnectTcpAsync(tcpClient, ip, port);
            Logger.Debug("Connected to CARD reader at {0}:{1}...", ip, port);

            using var streamWriter = new StreamWriter(tcpClient.GetStream());
            using var streamReader = new StreamReader(streamWriter.BaseStream);

            Logger.Trace("Sending request 2 => " + Environment.NewLine + request);
            streamWriter.Write(request);
            streamWriter.WriteLine();
            streamWriter.Flush();

            response = _tcpHelper.ReadUntil(streamReader, "</GANTNER>");

            if (response is null)
            {
                return false;
            }

            Logger.Trace("Received response 2 => " + Environment.NewLine + response);

            tcpClient.Close();
            Logger.Trace("Closed properly");

            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to communicate with the card reader");
            response = null;
            return false;
        }
    }

    /// <summary>
    /// Dates are written as yyyyMMddHHmmss, fourteen digits. The card number goes in as given, and
    /// the other fields stay empty.
    /// </summary>
    private static string BuildSynchronizeEndDateRequest(string cardNumber, System.DateTime startDate, System.DateTime endDate)
    {
        var request = $@"<GANTNER>
<ADDFREE>
<RECORD>
<DATACARRIER>{cardNumber}</DATACARRIER>
<CARDNUMBER></CARDNUMBER>
<DATE_TIME_FROM>{startDate:yyyyMMddHHmmss}</DATE_TIME_FROM>
<DATE_TIME_TO>{endDate:yyyyMMddHHmmss}</DATE_TIME_TO>
<FIRSTNAME></FIRSTNAME>
<LASTNAME></LASTNAME>
<INFO></INFO>
</RECORD>
</ADDFREE>
</GANTNER>";
        return request;
    }

    /// <summary>
    /// Parses FID as host and port separated by a colon. "host:4000" gives host and 4000, and parts
    /// after the second are ignored. A missing colon or port 0 gives false, and a non-numeric port
    /// makes int.Parse throw, which is caught and reported as false.
    /// </summary>
    private bool TryGetCardReaderIpAndPort(out string ip, out int port)
    {
        var fid = _gantnerCardReaderSettings.Fid;

        if (string.IsNullOrWhiteSpace(fid))
        {
            ip = null;
            port = 0;
            Logger.Warn("CARD reader FID has not been configured, unable to parse to IP and port.");
            return false;
        }

        try
        {
            var ipAndPort = fid.Split(':');

            if (ipAndPort.Length < 2)
            {
                ip = null;
                port = 0;
                Logger.Warn("CARD reader FID has invalid value '{0}', unable to parse to IP and port.", fid);
                return false;
            }

            ip = ipAndPort[0];
            port = int.Parse(ipAndPort[1]);

            if (port == 0)
            {
                Logger.Warn("Port has not been configured in the CARD reader FID {0}. Can't get a locker number.", fid);
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            ip = null;
            port = 0;
            Logger.Error(ex, "Exception occured when parsing CARD reader FID {0} to IP and port", fid);
            return false;
        }
    }

    public override void WriteEndDate(System.DateTime expiryDate)
    {
        Logger.Debug("Write end date is not implemented.");
    }
}
