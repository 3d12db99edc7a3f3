using System;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    public interface ISerialPortMonitor : IDisposable
    {
        /// <summary>
        /// Takes the port to watch. Dispose the monitor when it is finished.
        /// </summary>
        void StartMonitoring(ISerialPort serialPort);
    }
}
