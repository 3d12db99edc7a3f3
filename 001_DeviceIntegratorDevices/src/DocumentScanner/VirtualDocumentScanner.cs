/*
 * Implements a document scanner that uses no hardware. Initialization always succeeds,
 * ScanDocument and Dispose do nothing, and the class reports no configuration entries. DoAction
 * reads a text file named by its first argument and pushes the file's contents to every connected
 * SignalR client.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using NLog;
using System.IO;

namespace DeviceIntegrator.Devices.DocumentScanner
{
    [VirtualDevice]
    [Device(DeviceKind.DocumentScanner, "VirtualDocumentScanner", "VirtualDocumentScanner", typeof(IDocumentScannerSettings))]
    public class VirtualDocumentScanner : IDocumentScanner, IVirtualDevice
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IHubContext _hubContext;

        public VirtualDocumentScanner(IHubContext hubContext)
        {
            _hubContext = hubContext;
        }

        public void ScanDocument(object caller)
        {
        }

        public bool Initialize()
        {
            return true;
        }

        public void Dispose()
        {
        }

        public DeviceConfig[] GetCurrentConfig()
        {
            return new DeviceConfig[0];
        }

        public object DoAction(params object[] args)
        {
            string fileContent = null;
            // args must hold at least one non-null element. An empty array throws
            // IndexOutOfRangeException, and a null first element throws NullReferenceException.
            string path = args[0].ToString();
            if (File.Exists(path))
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    fileContent = reader.ReadToEnd();
                }
            }

            // Success is always true here. When the file does not exist, Data is null. The send
            // task is not awaited, so DoAction returns null before delivery completes.
            _hubContext.Clients.All.SendAsync("sendScanDocumentResult", new { Success = true, Data = fileContent });
            
            return null;
        }
    }
}
