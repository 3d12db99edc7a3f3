/*
 * Asks a separate TCP server, found through the FID setting, for a card's status and extracts the
 * locker number or numbers from the XML reply. GetLockerNumber parses the FID, builds a
 * DATACARRIERSTATUS request, exchanges it over one connection and reads the LOCKER elements. A
 * reply without a locker gives an empty string. It applies when the settings mark an online
 * system, and ClearLockerNumber does nothing here.
 */
using DeviceIntegrator.Devices.CardReader.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Online;

/// <summary>
/// This implementation acts as a client for a separate TCP SERVER responsible for communicating with the CARD database sever.
/// </summary>
[Dependency]
public class OnlineLockerNumber : GantnerLockerNumber
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IGantnerCardReaderSettings _gantnerCardReaderSettings;
    private readonly TcpHelper _tcpHelper;

    public OnlineLockerNumber(IGantnerCardReaderSettings gantnerCardReaderSettings)
    {
        _gantnerCardReaderSettings = gantnerCardReaderSettings;
        _tcpHelper = new TcpHelper();
    }

    public override bool CanBeUsed()
    {
        return _gantnerCardReaderSettings.IsGantnerMifareOnlineSystem;
    }

    public override string GetLockerNumber(string cardNumber)
    {
        var sw = new Stopwatch();
        sw.Start();

        Logger.Info("Trying to get a locker number for card {0}.", cardNumber);

        try
        {
            // A missing or invalid FID gives an empty string, the same result as a card without a
            // locker.
            if (!TryGetCardReaderIpAndPort(out var ip, out var port))
            {
                Logger.Warn("Missing or invalid Gantner CARD reader FID settings, unable to get the card ({0}) locker number.", cardNumber);
                return string.Empty;
            }

            var request = BuildGetLockerNumberRequest(cardNumber);

            // A failed exchange throws here, and the catch below replaces that exception with a
            // generic connection message.
            if (!TrySendRequestToCardReader(ip, port, request, out var response))
            {
                throw new Exception("Unable to communicate with the card reader 3.");
            }

            // A cheap text check before XML parsing. A reply without a LOCKER start tag means no
            // locker.
            if (response.Contains("<LOCKER>") == false)
            {
                Logger.Info("No locker");
                return string.Empty;
            }

            if (TryGetLockerNumber(response, out var locker) == false)
            {
                Logger.Info("Locker number not found on card {0}", cardNumber);
                return string.Empty;
            }

            Logger.Debug("Found {0} locker number(s) on card {1}", locker, cardNumber);

            return locker;
        }
        catch (Exception e)
        {
            // Every failure, malformed XML from TryGetLockerNumber included, is logged and
            // rethrown as one exception with a connection message. The original exception survives
            // only in the log.
            Logger.Error(e, "Can't get locker number with GAT Lock Administrator");
            throw new Exception("There is connection problem with GAT Lock Administrator. Check your network connection and try again!");
        }
        finally
        {
            sw.Stop();
            Logger.Trace("Read locker number for card {0} took {1} ms.", cardNumber, sw.Elapsed.TotalMilliseconds);
        }
    }

    /// <summary>
    /// LoadXml throws on a malformed reply, and the caller's catch handles that. One LOCKER element
    /// gives its text when non-blank. Several give their non-blank texts joined with " &amp; ", so
    /// "12", blank and "15" become "12 &amp; 15". No element, or only blank values, gives false.
    /// </summary>
    private static bool TryGetLockerNumber(string response, out string lockerNumber)
    {
        var doc = new XmlDocument();
        doc.LoadXml(response);

        var lockerNodes = doc.GetElementsByTagName("LOCKER");

        if (lockerNodes.Count == 1)
        {
            var locker = lockerNodes[0].InnerText;

            if (!string.IsNullOrWhiteSpace(locker))
            {
                Logger.Info("Read locker number => {0}", locker);
                lockerNumber = locker;
                return true;
            }

            Logger.Debug("Found empty locker number");
            lockerNumber = null;
            return false;
        }

        if (lockerNodes.Count > 0)
        {
            Logger.Debug("Found multiple locker numbers on card.");
            var locker = new List<string>();

            foreach (var lockerNode in lockerNodes)
            {
                var lockerNum = ((XmlNode)lockerNode).InnerText;
                Logger.Info("Read locker number => {0}", lockerNum);

                if (!string.IsNullOrWhiteSpace(lockerNum))
                {
                    locker.Add(lockerNum);
                }
            }

            if (!locker.Any())
            {
                Logger.Debug("Found multiple empty locker numbers");
                lockerNumber = null;
                return false;
            }

            lockerNumber = string.Join(" & ", locker);
            return true;
        }

        lockerNumber = null;
        return false;
    }

    /// <summary>
    /// The same exchange as in the online end-date synchronizer, except that an exception from
    /// closing the connection is swallowed, so a reply already received still counts as success.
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

            Logger.Trace("Sending request => " + Environment.NewLine + request);
            streamWriter.Write(request);
            streamWriter.WriteLine();
            streamWriter.Flush();

            response = _tcpHelper.ReadUntil(streamReader, "</GANTNER>");

            if (response is null)
            {
                return false;
            }

            Logger.Trace("Received response => " + Environment.NewLine + response);

            try
            {
                tcpClient.Close();
            }
            catch
            {
                // ignore any exceptions on connection closure
            }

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
    /// The card number goes in as given. The request carries only the data carrier.
    /// </summary>
    private static string BuildGetLockerNumberRequest(string cardNumber)
    {
        var request = $@"<GANTNER>
<DATACARRIERSTATUS>
<RECORD>
<DATACARRIER>{cardNumber}</DATACARRIER>
</RECORD>
</DATACARRIERSTATUS>
</GANTNER>";
        return request;
    }

    /// <summary>
    /// Parses FID as "host:port". "host:4000" gives host and 4000, and parts after the second are
    /// ignored. A missing colon, port 0 or a non-numeric port returns false.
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

    /// <summary>
    /// Only logs. The locker data on the card is left unchanged.
    /// </summary>
    public override void ClearLockerNumber()
    {
        Logger.Debug("Clearing locker number is not implemented");
    }
}
