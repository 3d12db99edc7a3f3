/*
 * Splits one received buffer into single messages. Bytes after the first zero byte are ignored,
 * and the rest is decoded and cut at each '#'. Blank pieces are dropped and the '#' is put back on
 * the others. Example: "#AB#CD" gives "#AB" and "#CD".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure
{
    [Dependency]
    public class PCEftPosMessagesExtractor : IPCEftPosMessagesExtractor
    {
        private const byte EMPTY_BYTE = 0x00;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public string[] Extract(IEnumerable<byte> bytes)
        {
            var requestString = Encoding.Default.GetString(bytes.TakeWhile(x => x != EMPTY_BYTE).ToArray());
            Logger.Info("Response was send form PCEftPos: {0}", requestString);
            
            return requestString.Split('#').Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => "#" + x).ToArray();
        }
    }
}
