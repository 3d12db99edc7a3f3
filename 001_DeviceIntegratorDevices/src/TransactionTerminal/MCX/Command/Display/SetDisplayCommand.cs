/*
 * Drives the terminal display over a network stream as up to three exchanges: open, write text,
 * and optionally close. Each exchange follows the same steps. It pauses 400 ms, writes a frame,
 * reads the reply through the inherited GetResponse and checks it with IsCheckSumValid. It then
 * hands the reply to the matching response parser and logs the elapsed time and the raw reply. A
 * failed open returns before any text is sent. A failed text write or close is logged and not
 * returned to the caller. Close is public, so a caller that left the display open can end it
 * later.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display
{
    /// <summary>
    /// Sends a command to display a text on the display.
    /// </summary>
    public sealed class SetDisplayCommand : BaseCommand
    {
        /// <summary>
        /// Request frames are written as they are. The display-text frame is built at send time by
        /// placing the ASCII text between DisplayTextCommandStart and DisplayTextCommandEnd.
        /// </summary>
        private readonly byte[] OpenDisplayCommand = new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x31, 0x03 };
        private readonly byte[] DisplayTextCommandStart = new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x33 };
        private readonly byte[] DisplayTextCommandEnd = new byte[] { 0x03 };
        private readonly byte[] CloseDisplayCommand = new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x32, 0x03 };

        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns without writing text when Open reports false. With closeImmediately set to false
        /// the display stays open, and the caller must call Close later; SetDisplayCommandWrapper
        /// does this in Dispose.
        /// </summary>
        public void Display(NetworkStream networkStream,
                            string text,
                            bool closeImmediately = true)
        {
            if (!Open(networkStream))
                return;

            DisplayText(networkStream, text);

            if (closeImmediately)
                Close(networkStream);
        }

        /// <summary>
        /// Opens up the display for MCX P-Phone.
        /// </summary>
        /// <returns><see langword="true"/> if display has been opened, <see langword="false"/> otherwise.</returns>
        private bool Open(NetworkStream networkStream)
        {
            _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: Trying to open the display.");
            // This fixed pause comes before every request. A Display call that also closes
            // therefore takes at least 1.2 s plus the three reply times.
            Thread.Sleep(400);
            byte[]? response = null;
            var stopwatch = new Stopwatch();
            // The finally block logs the elapsed time and whatever reply was read even when Write
            // or GetResponse throws. The exception still propagates to the caller afterwards.
            try
            {
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: Sending the request: {Encoding.ASCII.GetString(OpenDisplayCommand)}.");
                stopwatch.Start();
                networkStream.Write(OpenDisplayCommand, 0, OpenDisplayCommand.Length);
                response = GetResponse(networkStream);
            }
            finally
            {
                stopwatch.Stop();
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: Have been waiting for the response {stopwatch.Elapsed}.");
                // An empty array is logged when no reply was read.
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: Received response: {Encoding.ASCII.GetString(response ?? Array.Empty<byte>())}.");
            }

            // A reply that fails the checksum check is rejected before parsing and gives false.
            if (!IsCheckSumValid(response))
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: Failed to open the display due to invalid response's checksum.");

                return false;
            }

            var parsedResponse = new OpenDisplayResponseParser().Parse(response);

            if (!parsedResponse.IsValid)
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: Failed to open the display: {parsedResponse}");
            }
            else if (parsedResponse.Outcome.Value == ModuleState.State.Opened)
            {
                _logger.Info($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: The display has been opened.");
            }
            else
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(Open)}:: Failed to open the display.");
            }

            // Only the Opened outcome returns true, so Failed and Error both give false whether or
            // not the result is valid.
            return parsedResponse.Outcome.Value == ModuleState.State.Opened;
        }

        /// <summary>
        /// Displays text on an open display.
        /// </summary>
        private void DisplayText(NetworkStream networkStream,
                                 string text)
        {
            _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Trying to display a text.");
            var command = new List<byte>();
            command.AddRange(DisplayTextCommandStart);
            // Encoding.ASCII replaces characters it cannot encode with '?', so "café" is sent as
            // "caf?".
            command.AddRange(Encoding.ASCII.GetBytes(text));
            command.AddRange(DisplayTextCommandEnd);

            Thread.Sleep(400);

            byte[]? response = null;
            var stopwatch = new Stopwatch();
            try
            {
                var commandArray = command.ToArray();

                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Sending the request: {Encoding.ASCII.GetString(commandArray)}.");
                stopwatch.Start();
                networkStream.Write(commandArray, 0, commandArray.Length);
                response = GetResponse(networkStream);
            }
            finally
            {
                stopwatch.Stop();
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Have been waiting for the response {stopwatch.Elapsed}.");
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Received response: {Encoding.ASCII.GetString(response ?? Array.Empty<byte>())}.");
            }

            if (!IsCheckSumValid(response))
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Failed to display a text due to invalid response's checksum.");

                // A failure here is only logged. Display still goes on to Close when
                // closeImmediately is true.
                return;
            }

            var parsedResponse = new DisplayTextResponseParser().Parse(response);

            if (!parsedResponse.IsValid)
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Failed to display a text: {parsedResponse}");
            }
            else if (parsedResponse.Outcome == DisplayResult.Success)
            {
                _logger.Info($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Text has been displayed.");
            }
            else
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(DisplayText)}:: Failed to display a text.");
            }
        }

        /// <summary>
        /// Closes an open display. Note that it's also pointless to call if display has not been opened (no error will be thrown).
        /// </summary>
        public void Close(NetworkStream networkStream)
        {
            _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: Trying to close the display.");
            Thread.Sleep(400);

            byte[]? response = null;
            var stopwatch = new Stopwatch();
            try
            {
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: Sending the request: {Encoding.ASCII.GetString(CloseDisplayCommand)}.");
                stopwatch.Start();
                networkStream.Write(CloseDisplayCommand, 0, CloseDisplayCommand.Length);
                response = GetResponse(networkStream);
            }
            finally
            {
                stopwatch.Stop();
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: Have been waiting for the response {stopwatch.Elapsed}.");
                _logger.Debug($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: Received response: {Encoding.ASCII.GetString(response ?? Array.Empty<byte>())}.");
            }

            if (!IsCheckSumValid(response))
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: Failed to close the display due to invalid response's checksum.");

                return;
            }

            // Close returns nothing, so its outcome can be seen only in the log.
            var parsedResponse = new CloseDisplayResponseParser().Parse(response);

            if (!parsedResponse.IsValid)
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: Failed to close the display: {parsedResponse}");
            }
            else if (parsedResponse.Outcome.Value == ModuleState.State.Closed)
            {
                _logger.Info($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: The display has been closed.");
            }
            else
            {
                _logger.Error($"{nameof(SetDisplayCommand)}.{nameof(Close)}:: Failed to close the display.");
            }
        }
    }
}
