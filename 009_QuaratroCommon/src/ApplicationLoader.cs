using System.Diagnostics;

namespace Quaratro.Common
{
    public static class ApplicationLoader
    {
        /// <summary>
        /// Starts a helper program without an elevation prompt: the process is started directly
        /// under the account the service runs as, so it needs no administrator consent.
        /// </summary>
        public static Process StartProcessAndBypassUac(ProcessStartInfo processStartInfo)
        {
            processStartInfo.UseShellExecute = false;
            return Process.Start(processStartInfo);
        }
    }
}
