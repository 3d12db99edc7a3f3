/*
 * Reads and caches the serial number of a Posnet thermal printer. It sends the "23#s" command with
 * a checksum and retries up to ten times until PosnetControlSum accepts the reply. It then picks a
 * parsing rule by the reply's prefix. Every failure surfaces as a DeviceException carrying a
 * ThermalPrinter error code.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    /// <summary>
    /// identity provider drukarki Posnet thermal
    /// https://dev.posnet.pl/gryt/model/winIsodPL.html
    /// </summary>
    [Dependency]
    public class PosnetThermalIdentityProvider : IPosnetThermalIdentityProvider, IPrinterIdentityProvider
    {
        private readonly PosnetControlSum _posnetControlSum;
        /// <summary>
        /// Caches the serial number for later calls; it is set only after a successful parse, and a
        /// null or whitespace value counts as not cached.
        /// </summary>
        private string _printerSerialNumber;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public PosnetThermalIdentityProvider(IPosnetThermalPrinterSettings posnetThermalPrinterSettings)
        {
            _posnetControlSum = new PosnetControlSum(posnetThermalPrinterSettings);
        }

        public string GetDeviceIdentity(ISerialPort serial)
        {
            try
            {
                Logger.Debug("Getting device identity ...");

                if (!string.IsNullOrWhiteSpace(_printerSerialNumber))
                {
                    Logger.Debug("Returning stored device identity ({0})", _printerSerialNumber);
                    return _printerSerialNumber;
                }

                Logger.Debug("Calculating device identity...");
                var res = string.Empty;
                bool checksum = false;
                // Each attempt discards stale input, resends the command and reads one frame. A
                // TimeoutException from ReadTo leaves the loop immediately and is not retried.
                for (int i = 0; i < 10; i++)
                {
                    ThermalCommandHelper.ReadExisting(serial);
                    var bytes = ThermalCommandHelper.CreateCommand("23#s", true);
                    serial.Write(bytes, 0, bytes.Length);

                    res = serial.ReadTo("\u001B\\");
                    checksum = _posnetControlSum.CheckControlSum(res);

                    if (checksum)
                        break;
                    Logger.Debug("Invalid checksum");
                }

                if (!checksum)
                {
                    Logger.Debug(
                        "The checksum calculated for the returned command does not match the checksum returned by the printer");
                    throw new DeviceException(
                        ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter,
                            ThermalPrinterErrorCodeEnum.DriverError));
                }

                if (res.StartsWith("\u001BP0#Z"))
                {
                    res = serial.ReadTo("\u001B\\");
                }

                // The last '/'-separated field ends in two checksum characters, which are removed,
                // so a field of "ABC123XY" yields "ABC123". A trimmed field shorter than two
                // characters makes Substring throw, and that exception is reported as an Unknown
                // error.
                if (res.StartsWith("\u001BP2#X") || res.StartsWith("0P2#X") || res.StartsWith("/P2#X"))
                {
                    string[] spl = res.Split('/');
                    Logger.Debug("szczegoly -"+res);

                    if (spl.Length < 18)
                    {
                        Logger.Debug("DeviceIdentity error 1: Unable to retrieve device number, invalid response");
                        throw new DeviceException(
                            ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter,
                                ThermalPrinterErrorCodeEnum.DriverError));
                    }

                    LogDetails(spl);

                    var parNum = spl[spl.Length - 1].Trim();

                    parNum = parNum.Substring(0, parNum.Length - 2); 
                    Logger.Debug("GetDeviceIdentity P2#X: {0}", parNum);
                    _printerSerialNumber = parNum;

                    return parNum;
                }
                else if (res.StartsWith("\u001BP1#X"))
                {
                    // Caches the trimmed last '/'-separated field but returns it untrimmed, and no
                    // checksum characters are removed in this branch.
                    var nr = res.Split('/').LastOrDefault();
                    if (!string.IsNullOrWhiteSpace(nr))
                    {
                        Logger.Debug("Thermal: GetDeviceIdentity P1#X: " + nr.Trim());
                        _printerSerialNumber = nr.Trim();
                    }

                    return nr ?? "unknown";
                }

                // Any reply prefix that is not recognised is reported with the same
                // InvalidEnqStatus code that timeouts use.
                Logger.Error("Response from printer: " + res);
                Logger.Error("GetDeviceIdentity error 2: Unable to retrieve device number");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter,
                    ThermalPrinterErrorCodeEnum.InvalidEnqStatus));
            }
            catch (TimeoutException te)
            {
                Logger.Error(te, "GetDeviceIdentity error 2: Unable to retrieve device number, operation timed out");
                var exc =new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ThermalPrinterErrorCodeEnum.InvalidEnqStatus));
                throw exc;
            }
            catch (DeviceException)
            {
                // Rethrows DeviceException unchanged, so that the catch-all below does not wrap
                // the specific codes raised above as Unknown.
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetLastParNum error exception. Unable to retrieve device number");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter,
                    ErrorCodeEnum.Unknown));
            }
        }

        /// <summary>
        /// Writes the reply fields to the debug log, joined with ';'. It swallows its own
        /// exceptions, so a logging failure cannot abort the identity lookup.
        /// </summary>
        private void LogDetails(string[] spl)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (var s in spl)
                {
                    sb.Append(s + ";");
                }

                Logger.Debug("Thermal: GetLastParNum details: " + sb);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
            }
        }
    }
}
