// Stand-in for the Elavon Smartlink Pro ECR utility COM library (a payment terminal): no terminal is
// ever reachable, so what it is told about one changes nothing.
using System.Net.Sockets;

namespace ECRUtilATLLib
{
    internal static class Terminal
    {
        /// <summary>
        /// The answer of a request that needs the terminal: nothing is attached, so the connection is refused.
        /// </summary>
        internal static SocketException NotConnected()
            => new SocketException((int)SocketError.ConnectionRefused);
    }

    public class TerminalIPAddressClass
    {
        public string IPAddressIn { get; set; }

        public void SetIPAddress()
        {
        }
    }

    public class SSLCertificateClass
    {
        public string PathIn { get; set; }

        public void SetPath()
        {
        }
    }

    public class TerminalEventClass
    {
        public void StartServer()
        {
        }

        public void StopServer()
        {
        }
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
