/*
 * Switches backlight outputs by writing "os" text commands to a serial port. Initialize builds the
 * port from settings as COM plus the port number, at the configured baud rate with 8 data bits, no
 * parity and one stop bit, then registers it with the port monitor and opens it. TurnOn and
 * TurnOff go through SetOutput, which turns port-access failures into a DeviceException with the
 * Backlight DeviceNotAvailable code; they log that exception and rethrow it. The port exists only
 * after a successful Initialize, and Dispose closes it and drops it.
 */
namespace DeviceIntegrator.Devices.Backlight;

using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using Errors;
using Infrastructure.Configuration.Attributes;
using Infrastructure.Devices;
using Infrastructure.SerialPort;
using NLog;

using static Quaratro.Common.Logs.LoggingManager;

[Device(Quaratro.Common.Devices.DeviceKind.Backlight, "F1SelToolBacklight", "Backlight", typeof(IBacklightSettings), typeof(IF1SelToolBacklightSettings))]
public class F1SelToolBacklight : IBacklight, IDevice
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IBacklightSettings _backlightSettings;
    private readonly IF1SelToolBacklightSettings _f1SelToolBacklightSettings;
    private readonly ISerialPortMonitor _serialPortMonitor;
    private readonly ISerialPortFactory _serialPortFactory;
    /// <summary>
    /// Null until Initialize creates it, and set back to null by Dispose.
    /// </summary>
    private ISerialPort _serialPort;

    public F1SelToolBacklight(
        IBacklightSettings backlightSettings,
        IF1SelToolBacklightSettings f1SelToolBacklightSettings,
        ISerialPortMonitor serialPortMonitor,
        ISerialPortFactory serialPortFactory)
    {
        _backlightSettings = backlightSettings;
        _f1SelToolBacklightSettings = f1SelToolBacklightSettings;
        _serialPortMonitor = serialPortMonitor;
        _serialPortFactory = serialPortFactory;
    }

    public void TurnOn(BacklightOutput output)
    {
        using var scope = SetActionScope("TurnOn");
        try
        {
            Logger.Info("Turning on backlight output {0}", output);
            SetOutput(output, true);
        }
        catch (DeviceException e)
        {
            Logger.Error(e, "Failed to turn on backlight output {0}", output);
            throw;
        }
    }

    public void TurnOff(BacklightOutput output)
    {
        using var scope = SetActionScope("TurnOff");
        try
        {
            Logger.Info("Turning off backlight output {0}.", output);
            SetOutput(output, false);
        }
        catch (DeviceException e)
        {
            Logger.Error(e, "Failed to turn off backlight output {0}", output);
            throw;
        }
    }

    public bool Initialize()
    {
        Logger.Info("Initilizing backlight device");

        try
        {
            var portNumber = _f1SelToolBacklightSettings.PortNumber;
            var baud = _f1SelToolBacklightSettings.BaudRate;
            var parity = Parity.None;
            var dataBits = 8;
            var stopBits = StopBits.One;

            Logger.Info($"Openning COM port {portNumber} (baud rate: {baud}, parity: {parity}, dataBits: {dataBits}, stopBits: {stopBits}).");

            // For example, PortNumber 3 yields the name "COM3".
            _serialPort = _serialPortFactory.CreatePort($"COM{portNumber}", baud, parity, dataBits, stopBits);
            _serialPortMonitor.StartMonitoring(_serialPort);
            _serialPort.Open();

            Logger.Info("COM port opened {0}.", portNumber);

            return true;
        }
        catch (Exception e)
        {
            // _serialPort is still null if CreatePort threw, in which case the port name logs as
            // null.
            Logger.Error(e, "Failed to initialize the device on port {0}", _serialPort?.PortName);
            return false;
        }
    }

    public void Dispose()
    {
        Logger.Info("Disposing backlight device");
        _serialPort?.TryClose();
        // After this, SetOutput throws NullReferenceException, which is not one of the converted
        // types and so is rethrown unchanged.
        _serialPort = null!;
    }

    private void SetOutput(BacklightOutput output, bool turnOn)
    {
        try
        {
            // Uses the enum's numeric value: output value 2 writes "os 2 2" to turn on and "os 2
            // 0" to turn off.
            var args = turnOn ? $"os {(int)output} {(int)output}" : $"os {(int)output} 0";
            _serialPort.WriteLine(args);
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "An error occurred.");
            // Only these three port-access exception types become DeviceException; all others are
            // rethrown as they are.
            if (exception is UnauthorizedAccessException or COMException or IOException)
            {
                Logger.Error(exception, "Backlight is not available.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.Backlight, ErrorCodeEnum.DeviceNotAvailable), exception);
            }

            throw;
        }
    }
}
