/*
 * Drives a card reader on the terminal over a network stream, using the same exchange as the
 * display commands. Each exchange pauses 400 ms, writes a fixed frame, reads the reply via
 * GetResponse, checks its checksum and then parses it. OpenReader and CloseReader return whether
 * the reader reached the Opened or Closed state. ReadCardUid sends the connect frame and returns
 * the parsed UID string. It signals the reader only when that string is not blank. ReadCardUid
 * neither opens nor closes the reader, which is left to the public OpenReader and CloseReader.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

public sealed class ReadMifareCardCommand : BaseCommand
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Fixed request frames are written as they are. The reply to ConnectReaderCommand is the one
    /// parsed for the card UID.
    /// </summary>
    private readonly byte[] OpenReaderCommand = new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x31, 0x03 };
    private readonly byte[] ConnectReaderCommand = new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x33, 0x31, 0x30, 0x03 };
    private readonly byte[] SignalReaderCommand = new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x37, 0x03 };
    private readonly byte[] CloseReaderCommand = new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x32, 0x03 };

    /// <summary>
    /// Returns null when the connect reply fails its checksum, and otherwise the parser's value as
    /// it is. That value may itself be null or blank, and in those cases no signal request is sent.
    /// </summary>
    public string ReadCardUid(NetworkStream networkStream)
    {
        var cardUid = ReadCard(networkStream);

        // IsNullOrWhiteSpace covers both a checksum failure (null) and a blank value. For example,
        // " " skips the signal and is returned unchanged.
        if (!string.IsNullOrWhiteSpace(cardUid))
        {
            SignalReader(networkStream);
        }

        return cardUid;
    }

    public bool OpenReader(NetworkStream networkStream)
    {
        Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: Trying to open the reader.");
        // Each request waits this fixed 400 ms first. An open, read, signal and close sequence
        // therefore costs at least 1.6 s before reply times.
        Thread.Sleep(400);
        byte[]? response = null;
        var stopwatch = new Stopwatch();
        // The finally block logs the elapsed time and the raw reply even when Write or GetResponse
        // throws. The exception still reaches the caller after that.
        try
        {
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: Sending the request: {Encoding.ASCII.GetString(OpenReaderCommand)}.");
            stopwatch.Start();
            networkStream.Write(OpenReaderCommand, 0, OpenReaderCommand.Length);
            response = GetResponse(networkStream);
        }
        finally
        {
            stopwatch.Stop();
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: Have been waiting for the response {stopwatch.Elapsed}.");
            // An empty array is logged when no reply was read.
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: Received response: {Encoding.ASCII.GetString(response ?? Array.Empty<byte>())}.");
        }

        // A reply with a bad checksum is never parsed and returns false.
        if (!IsCheckSumValid(response))
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: Failed to open the reader due to invalid response's checksum.");

            return false;
        }

        var parsedResponse = new OpenReaderResponseParser().Parse(response);

        if (!parsedResponse.IsValid)
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: Failed to open the reader: {parsedResponse}.");
        }
        else if (parsedResponse.Outcome.Value == ModuleState.State.Opened)
        {
            Logger.Info($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: The reader has been opened.");
        }
        else
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(OpenReader)}:: Failed to open the reader.");
        }

        // Returns true only when the parsed state is Opened; any other outcome gives false.
        return parsedResponse.Outcome.Value == ModuleState.State.Opened;
    }
        
    public bool CloseReader(NetworkStream networkStream)
    {
        Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: Trying to close the reader.");
        Thread.Sleep(400);

        byte[]? response = null;
        var stopwatch = new Stopwatch();
        try
        {
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: Sending the request: {Encoding.ASCII.GetString(CloseReaderCommand)}.");
            stopwatch.Start();
            networkStream.Write(CloseReaderCommand, 0, CloseReaderCommand.Length);
            response = GetResponse(networkStream);
        }
        finally
        {
            stopwatch.Stop();
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: Have been waiting for the response {stopwatch.Elapsed}.");
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: Received response: {Encoding.ASCII.GetString(response ?? Array.Empty<byte>())}.");
        }

        if (!IsCheckSumValid(response))
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: Failed to close the reader due to invalid response's checksum.");

            return false;
        }

        var parsedResponse = new CloseReaderResponseParser().Parse(response);

        if (!parsedResponse.IsValid)
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: Failed to close the reader: {parsedResponse}.");
        }
        else if (parsedResponse.Outcome.Value == ModuleState.State.Closed)
        {
            Logger.Info($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: The reader has been closed.");
        }
        else
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(CloseReader)}:: Failed to close the reader.");
        }

        // Returns true only when the parsed state is Closed.
        return parsedResponse.Outcome.Value == ModuleState.State.Closed;
    }

    private string ReadCard(NetworkStream networkStream)
    {
        Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(ReadCard)}:: Trying to read card's UID.");
        Thread.Sleep(400);

        byte[]? response = null;
        var stopwatch = new Stopwatch();
        try
        {
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(ReadCard)}:: Sending the request: {Encoding.ASCII.GetString(ConnectReaderCommand)}.");
            stopwatch.Start();
            networkStream.Write(ConnectReaderCommand, 0, ConnectReaderCommand.Length);
            response = GetResponse(networkStream);
        }
        finally
        {
            stopwatch.Stop();
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(ReadCard)}:: Have been waiting for the response {stopwatch.Elapsed}.");
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(ReadCard)}:: Received response: {Encoding.ASCII.GetString(response ?? Array.Empty<byte>())}.");
        }

        if (!IsCheckSumValid(response))
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(ReadCard)}:: Failed to read card's UID due to invalid response's checksum.");

            // Null rather than an empty string comes back here, and ReadCardUid treats both the
            // same way.
            return null;
        }

        var parsedResponse = new ReadCardResponseParser().Parse(response);

        if (!parsedResponse.IsValid)
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(ReadCard)}:: Failed to read card's UID: {parsedResponse}.");
        }
        else
        {
            // A null UID is logged as EMPTY.
            Logger.Info($"{nameof(ReadMifareCardCommand)}.{nameof(ReadCard)}:: Read card's UID: {parsedResponse.Outcome.Value ?? "EMPTY"}.");
        }

        // The value is returned whether or not the parse was valid. ReadCardUid decides only by
        // whether the string is blank.
        return parsedResponse.Outcome.Value;
    }
        
    /// <summary>
    /// Runs only after a non-blank UID was read. Its outcome is logged and not returned, so a
    /// failed signal does not change what ReadCardUid returns.
    /// </summary>
    private void SignalReader(NetworkStream networkStream)
    {
        Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: Trying to signal the reader.");
        Thread.Sleep(400);

        byte[]? response = null;
        var stopwatch = new Stopwatch();
        try
        {
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: Sending the request: {Encoding.ASCII.GetString(SignalReaderCommand)}.");
            stopwatch.Start();
            networkStream.Write(SignalReaderCommand, 0, SignalReaderCommand.Length);
            response = GetResponse(networkStream);
        }
        finally
        {
            stopwatch.Stop();
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: Have been waiting for the response {stopwatch.Elapsed}.");
            Logger.Debug($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: Received response: {Encoding.ASCII.GetString(response ?? Array.Empty<byte>())}.");
        }

        if (!IsCheckSumValid(response))
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: Failed to signal the reader due to invalid response's checksum.");

            return;
        }

        var parsedResponse = new SignalReaderResponseParser().Parse(response);

        if (!parsedResponse.IsValid)
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: Failed to signal the reader: {parsedResponse}.");
        }
        else if (parsedResponse.Outcome == SignalResult.Success)
        {
            Logger.Info($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: The reader has been signaled.");
        }
        else
        {
            Logger.Error($"{nameof(ReadMifareCardCommand)}.{nameof(SignalReader)}:: Failed to signal the reader.");
        }
    }
}
