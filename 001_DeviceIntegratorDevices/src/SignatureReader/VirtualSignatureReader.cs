/*
 * Stands in for a signature pad without any hardware. ShowForm, CloseForm and Dispose do nothing,
 * and Initialize always succeeds. DoAction loads an image file and broadcasts it as PNG bytes to
 * every hub client under "sendSignature".
 */
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.SignatureReader.Dto;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using NLog;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.ExceptionServices;

namespace DeviceIntegrator.Devices.SignatureReader
{
    [VirtualDevice]
    [Device(DeviceKind.SignatureReader, "VirtualSignatureReader", "Virtual signature reader", typeof(ISignatureReaderSettings))]
    public class VirtualSignatureReader : ISignatureReader, IVirtualDevice
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Hub used to broadcast the loaded signature to all connected clients.
        /// </summary>
        private readonly IHubContext _hubContext;

        public VirtualSignatureReader(IHubContext hubContext)
        {
            _hubContext = hubContext;
        }
        public void ShowForm(ShowSignatureFormDto dto)
        {
        }

        public void CloseForm()
        {
        }

        public bool Initialize() => true;
        public void Dispose()
        {
        }

        /// <summary>
        /// Emulates the Wacom reader: reads the signature image from the given file and pushes it as PNG via the signal hub
        /// </summary>
        public object DoAction(params object[] args)
        {
            // args[0] is the image path. If the file does not exist, Signature is null and that
            // payload is still sent.
            var signature = new { Signature = GetSignatureFromFile(args[0].ToString()) };
            // Uses the same message name and payload shape as the Wacom reader's push, so clients
            // handle both readers alike.
            _hubContext.Clients.All.SendAsync("sendSignature", signature);
            return null;
        }

        private static byte[] GetSignatureFromFile(string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                return null;
            }
            using (var img = Image.FromFile(imagePath))
            using (var ms = new MemoryStream())
            {
                // The bytes are re-encoded as PNG whatever the source format, so a JPEG file goes
                // out as PNG.
                img.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
