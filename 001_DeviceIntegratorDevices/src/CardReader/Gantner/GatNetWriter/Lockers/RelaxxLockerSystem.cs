/*
 * Looks up a card's locker number on a remote locker administration server over TCP rather than on
 * the card. GetLockerNumber checks the configured address and port, opens a connection and sends a
 * small XML DATACARRIERSTATUS request naming the card. It then reads until the closing GANTNER tag
 * and parses every LOCKER element in the reply. Any failure along the way is logged and replaced
 * by one generic connection exception, and the elapsed time is logged on every exit. Clearing is
 * not supported and only logs.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml;
using DeviceIntegrator.Devices.CardReader.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Lockers
{
    [Dependency]
    public class RelaxxLockerSystem: ILockerSystem
    {
        /// <summary>
        /// The server address and port are read from here on every call rather than cached.
        /// </summary>
        private readonly IRelaxxLockerSystemSettings _settings;
        /// <summary>
        /// One helper instance is shared by all calls on this object.
        /// </summary>
        private readonly TcpHelper _tcpHelper;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public bool IsOnline => true;

        public RelaxxLockerSystem(IRelaxxLockerSystemSettings settings)
        {
            _settings = settings;
            _tcpHelper = new TcpHelper();
        }

        /// <summary>
        /// Reads the locker number from the server
        /// </summary>
        /// <param name="uniqueDeviceId"></param>
        /// <param name="cardNumber"></param>
        /// <returns>locker number</returns>
        public string GetLockerNumber(string uniqueDeviceId, string cardNumber)
        {
            var stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            Logger.Info("Trying to get a locker number for card {0}.", cardNumber);
                
            try
            {
                // These checks run inside the try block. If they throw for an empty address or a
                // port of 0 or less, the caller sees the generic connection exception below, not a
                // validation error.
                ContractValidation.Strings.IsNotEmpty(_settings.RelaxxIpAddress, "Relaxx ip should not be empty");
                ContractValidation.Equality.IsGreaterThan(_settings.RelaxxPort, 0, "Port should not be 0");

                Logger.Trace($"Connecting {_settings.RelaxxIpAddress}:{_settings.RelaxxPort}...");
                string gatAdministratorResponseMessage;
                XmlNodeList nodeLockers;

                using (var clnGanAdmin = new TcpClient())
                {
                    _tcpHelper.ConnectTcpAsync(clnGanAdmin, _settings.RelaxxIpAddress, _settings.RelaxxPort);
                    Logger.Trace("Connected");
                    // The reader wraps the same network stream as the writer, so the reply is read
                    // from the connection the request went out on. The card number is XML-escaped
                    // before it goes into the DATACARRIER element, so characters such as < or &
                    // cannot break the request document.
                    using (var writer = new StreamWriter(clnGanAdmin.GetStream()))
                    using (var reader = new StreamReader(writer.BaseStream))
                    {
                        //send request to gat administrator server

                        string strAdministratorXmlRequest = "<GANTNER>\r\n" +
                                                            "<DATACARRIERSTATUS>\r\n" +
                                                            "<RECORD>\r\n" +
                                                            "<DATACARRIER>" + SecurityElement.Escape(cardNumber) + "</DATACARRIER>\r\n" +
                                                            "</RECORD>\r\n" +
                                                            "</DATACARRIERSTATUS>\r\n" +
                                                            "</GANTNER>";

                        Logger.Trace("Sending request => " + Environment.NewLine + strAdministratorXmlRequest);

                        //send message to server
                        writer.Write(strAdministratorXmlRequest);
                        writer.WriteLine();
                        // StreamWriter buffers its output. Without Flush the request may not be
                        // sent, and the read below would wait for a reply that never comes.
                        writer.Flush();

                        //get server response
                        const string xmlResult = "</GANTNER>";
                        // Reading stops at the closing GANTNER tag, which ends one reply. A null
                        // result is turned into an exception and so becomes the generic connection
                        // error.
                        gatAdministratorResponseMessage = _tcpHelper.ReadUntil(reader, xmlResult);

                        if (gatAdministratorResponseMessage == null)
                        {
                            throw new Exception("OnlineMifareLockerNumber::Bad response from GAT Administrator: ");
                        }

                        Logger.Trace("Received response => " + Environment.NewLine + gatAdministratorResponseMessage);

                        // This is a plain substring test. A reply without "<LOCKER>" returns an
                        // empty string before any XML parsing, and the using blocks still dispose
                        // the streams and the client.
                        if (!gatAdministratorResponseMessage.Contains("<LOCKER>"))
                        {
                            Logger.Info("No locker");
                            return string.Empty;
                        }

                        clnGanAdmin.Close();
                    }
                }

                //parse gat administrator response
                XmlDocument doc = new XmlDocument();
                // Malformed reply XML throws here and is reported as the generic connection error.
                doc.LoadXml(gatAdministratorResponseMessage);
                nodeLockers = doc.GetElementsByTagName("LOCKER");

                // A single LOCKER element is returned as is, except that a blank value becomes an
                // empty string.
                if (nodeLockers.Count == 1) {

                    string lockerNumber = nodeLockers[0].InnerText;

                    Logger.Info("Read locker number => " + lockerNumber);

                    if (string.IsNullOrWhiteSpace(lockerNumber))
                    {
                        lockerNumber = string.Empty;
                    }

                    return lockerNumber;

                }

                // Several LOCKER elements are joined with " & ", skipping blank ones. For values
                // "12", " " and "15" the builder holds "12 & 15 & ", and dropping the last three
                // characters gives "12 & 15". If every value is blank, the builder stays empty and
                // an empty string is returned.
                if (nodeLockers.Count > 0)
                {
                    var sbLockers = new StringBuilder();

                    foreach (XmlNode node in nodeLockers)
                    {

                        string lockerNumber = node.InnerText;

                        Logger.Info("Read locker number => " + lockerNumber);

                        if (string.IsNullOrWhiteSpace(lockerNumber)) continue;

                        sbLockers.Append(lockerNumber);
                        sbLockers.Append(" & ");
                    }

                    if (sbLockers.Length > 3)
                    {
                        sbLockers.Remove(sbLockers.Length - 3, 3);
                    }

                    return sbLockers.ToString();
                }

                Logger.Info("No lockers found");

                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Can't get locker number with GAT Lock Administrator.");
                // The original exception goes only to the log. Callers get this fixed message
                // without it as an inner exception.
                throw new Exception("There is connection problem with GAT Lock Administrator. Check your network connection and try again!");
            }
            finally
            {
                // This runs on every return and every throw, so the timing is logged even when the
                // lookup fails.
                stopwatch.Stop();
                Logger.Trace("Read locker number for card {0} took {1} ms.", cardNumber, stopwatch.Elapsed.TotalMilliseconds);
            }
        }

        public void ClearLockerNumber(string uniqueDeviceId)
        {
            // Nothing is changed on the server; the call only writes a debug log entry.
            Logger.Debug("The clear locker number is not supported for device {0}", uniqueDeviceId);
        }
    }
    
}
