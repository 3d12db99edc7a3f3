namespace DeviceIntegrator.Infrastructure.SerialPort
{
    public interface ISerialPortChecker
    {
        /// <summary>
        /// Tells whether a serial port with the given name is present.
        /// </summary>
        bool IsPresent(string name);
    }
}
