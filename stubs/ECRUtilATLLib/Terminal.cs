// Stand-in for the Elavon Smartlink Pro ECR utility COM library (a payment terminal): the address,
// certificate path and event server are kept here; no terminal is ever reachable.
using System.Net.Sockets;

namespace ECRUtilATLLib
{
    /// <summary>What the library was told about the terminal, shared by its classes as in the COM library.</summary>
    internal static class Terminal
    {
        public static string IPAddress { get; set; }
        public static string SslCertificatePath { get; set; }
        public static bool EventServerRunning { get; set; }

        /// <summary>
        /// The answer of a request that needs the terminal: nothing is attached, so the connection is refused.
        /// </summary>
        internal static SocketException NotConnected()
            => new SocketException((int)SocketError.ConnectionRefused);
    }

    public class TerminalIPAddressClass
    {
        public string IPAddressIn { get; set; }

        public void SetIPAddress() => Terminal.IPAddress = IPAddressIn;
    }

    public class SSLCertificateClass
    {
        public string PathIn { get; set; }

        public void SetPath() => Terminal.SslCertificatePath = PathIn;
    }

    public class TerminalEventClass
    {
        public void StartServer() => Terminal.EventServerRunning = true;

        public void StopServer() => Terminal.EventServerRunning = false;
    }

    public class StatusClass
    {
        /// <summary>0, the unknown state, until a terminal answers; none does.</summary>
        public int StateOut { get; private set; }

        public void GetTerminalState() => StateOut = 0;
    }

    public enum User
    {
        Deactivated = 0,
        Activated = 1
    }

    public enum TransactionTypes
    {
        Sale = 0
    }
}
