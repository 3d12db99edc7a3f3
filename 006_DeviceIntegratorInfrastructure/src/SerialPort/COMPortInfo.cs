/*
 * Holds a serial port's display name and description; the port info provider fills both with the
 * same device caption.
 */
using System.Management;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    public class COMPortInfo
    {
        public string Name { get; private set; }
        public string Description { get; private set; }

        public COMPortInfo(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
