/*
 * Tells whether a port name, such as "COM3", is in the system's current port list, compared
 * exactly and case-sensitively.
 */
using System.IO.Ports;
using System.Linq;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    [Dependency]
    public class SerialPortChecker : ISerialPortChecker
    {
        public bool IsPresent(string name)
        {
            return System.IO.Ports.SerialPort.GetPortNames().FirstOrDefault(x => x == name) != null;
        }
    }
}
