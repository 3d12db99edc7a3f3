/*
 * Reads the printer's clock over the serial port and converts the reply into a DateTime, falling
 * back to the time from ITime when the reply is unexpected or cannot be converted. GetPrintTime
 * drains old input, sends the clock query, reads up to the ESC backslash sequence and parses the
 * semicolon-separated fields. ConvertToInt32 only logs a failed field before rethrowing, leaving
 * the catch in GetPrintTime to choose the fallback.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.SerialPort;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using System;
using System.Globalization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    [Dependency]
    public class PosnetThermalTimeProvider : IPrintingTimeProvider
    {
        private readonly ITime _time;

        public PosnetThermalTimeProvider(ITime time)
        {
            _time = time;
        }

        public DateTime GetPrintTime(ISerialPort serial)
        {
            try
            {
                Logger.Debug("Getting printer clock ...");
                ThermalCommandHelper.ReadExisting(serial);
                // Use #c instead of \x23\x10 to fix a bug in old printer implementations
                var command = ThermalCommandHelper.CreateCommand("#c", false);
                serial.Write(command, 0, command.Length);
                var response = serial.ReadTo("\x1b\\");

                // Any reply without the expected prefix, including an error reply, falls back to
                // ITime instead of throwing.
                if (!response.StartsWith("\x1bP1#C"))
                {
                    Logger.Debug("Failed to get printer clock. Received: '{0}'. DI time will be used.", response);
                    return _time.Now().ToUnspecified();
                }

                // The prefix is five characters with ESC counted as one, so Substring(5) leaves
                // fields such as "24;3;15;10;5;0", read as year, month, day, hour, minute and
                // second, giving 2024-03-15 10:05:00 once "20" is prefixed to the year. Fewer than
                // six fields or an out-of-range value throw, which leads to the fallback time.
                var result = response.Substring(5);
                var resultParts = result.Split(';');
                var resultDate = new DateTime(ConvertToInt32("20" + resultParts[0]), ConvertToInt32(resultParts[1]), ConvertToInt32(resultParts[2]), ConvertToInt32(resultParts[3]), ConvertToInt32(resultParts[4]), ConvertToInt32(resultParts[5]));
                var finalResultDate = resultDate.ToUnspecified();
                Logger.Debug("Converted printer time '{0}' to {1}", result, finalResultDate.ToString("yyyy-MM-dd HH:mm:ss"));
                return finalResultDate;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occured when getting the printer clock, DI time will be used.");
                return _time.Now().ToUnspecified();
            }
        }

        /// <summary>
        /// Parses with the invariant culture and rethrows after logging, leaving recovery to the
        /// caller.
        /// </summary>
        private static int ConvertToInt32(string value)
        {
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to convert value '{0}' to int", value);
                throw;
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
