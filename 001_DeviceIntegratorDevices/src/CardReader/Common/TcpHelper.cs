/*
 * Blocking TCP helpers for card reader code. ConnectTcpAsync starts an asynchronous connect and
 * waits at most two seconds for its callback. ReadUntil collects text from a stream until a
 * delimiter appears.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Common
{
    public class TcpHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Also used as the client's send and receive timeouts, 2000 ms each.
        /// </summary>
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(2);

        private class AsyncState
        {
            public TcpClient TcpClient { get; set; }
            public AutoResetEvent ConnectDone { get; set; }
        }

        public void ConnectTcpAsync(TcpClient client, string ip, int port)
        {
            using (var connectDone = new AutoResetEvent(false))
            {
                var asyncState = new AsyncState
                {
                    ConnectDone = connectDone,
                    TcpClient = client
                };

                client.SendTimeout = Convert.ToInt32(ConnectTimeout.TotalMilliseconds);
                client.ReceiveTimeout = Convert.ToInt32(ConnectTimeout.TotalMilliseconds);
                client.BeginConnect(ip, port, AsyncCallback, asyncState);

                // The callback sets the event only after EndConnect succeeds, so a refused or
                // failed connect also ends here with an exception, after the full two seconds.
                if (!connectDone.WaitOne(ConnectTimeout))
                {
                    throw new Exception(string.Format("Can't connect within {0} ms.", ConnectTimeout.TotalMilliseconds));
                }
            }
        }
        public string ReadUntil(StreamReader reader, string del)
        {
            string received = string.Empty;
            char[] buffer = new char[1000];
            int index;
            try
            {
                while (true)
                {
                    int re = reader.Read(buffer, 0, 1000);
                    if (re > 0)
                    {
                        received = received + new String(buffer, 0, re);
                        index = received.IndexOf(del, StringComparison.Ordinal);
                        if (index >= 0)
                        {
                            // Returns everything up to and including the first delimiter, trimmed,
                            // and drops any text read past it; with del "\r\n" and chunks "OK 1"
                            // and "2\r\nX" the result is "OK 12".
                            return received.Substring(0, index + del.Length).Trim();
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Failed to read form stream");
            }
            // After end of stream or a read error, the collected text is checked once more; null
            // means the delimiter never arrived.
            index = received.IndexOf(del, StringComparison.Ordinal);
            return index >= 0 ? received.Substring(0, index + del.Length).Trim() : null;
        }
        private static void AsyncCallback(IAsyncResult asyncResult)
        {
            var asyncState = (AsyncState)asyncResult.AsyncState;
            try
            {
                asyncState.TcpClient.EndConnect(asyncResult);

                // The event is disposed when ConnectTcpAsync returns, possibly after a timeout, so
                // a late callback checks that the handle is still open before setting it.
                if (asyncState.ConnectDone != null && !asyncState.ConnectDone.SafeWaitHandle.IsClosed)
                    asyncState.ConnectDone.Set();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error Connecting With GAT Lock Administrator");
            }
        }
    }
}
