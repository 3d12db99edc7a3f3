/*
 * Queries the terminal on port 5189 for its PedState. Execute sends the PedStateCommand bytes. It
 * reads the 8-byte header, then the body length the header announces, into one 17-byte buffer.
 * After logging the raw buffer it copies the body out, and PedStatusResponse takes the state from
 * the body's last byte. Connection, read and parse errors all reach the catch, which logs them and
 * returns PedState.Unknown.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Command;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Executor;

public class GetStatusExecutor : BaseElavonCommandExecutor<EmptyExecutorInput, PedState>
{
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    
    public GetStatusExecutor(string ip) : base(ip, 5189)
    {
    }

    public override PedState Execute(EmptyExecutorInput input)
    {
        try
        {
            // Connect is inside the try here, so an unreachable terminal also ends as
            // PedState.Unknown rather than an exception.
            using (var client = Connect())
            using (var stream = client.GetStream())
            {
                stream.ReadTimeout = 5000; // Ustawienie timeout na 5000 ms

                var statusCommand = new PedStateCommand();
                var statusCommandData = statusCommand.GetCommand();

                stream.Write(statusCommandData, 0, statusCommandData.Length);
                 
                //cursed way to read status with len =1 and 8
                byte[] buffer = new byte[17];
               
                // The 8-byte header is read first, then the content length it announces (at most 9 bytes).
                ReadFully(stream, buffer, 0, 8);
                // Example: header bytes 01 00 00 00 on a little-endian host give 1, so exactly one
                // more byte is read into buffer[8].
                int announcedLength = BitConverter.ToInt32(buffer, 0);
                if (announcedLength > 0)
                    ReadFully(stream, buffer, 8, announcedLength);
                
                // A failure while building the log text is swallowed, so it cannot change the
                // returned state.
                try
                {
                    // Print byte array in format 1,2,3
                    var byteString = new System.Text.StringBuilder();
                    // Logs all 17 bytes, including the zero bytes past the announced body.
                    foreach (var b in buffer)
                    {
                        byteString.Append(b); 
                        byteString.Append(", ");
                    }
                    Logger.Info("odpowiedz z ExecuteGetStatus: " + byteString);

                }
                catch (Exception)
                {
                }
                
                // The length is decoded again from the same four bytes, so it equals
                // announcedLength. With 0 the content array is empty, PedStatusResponse throws on
                // it, and the outer catch returns PedState.Unknown.
                byte[] lengthBytes = new byte[4];
                Array.Copy(buffer, lengthBytes, 4);
                int lengthBytesInt = BitConverter.ToInt32(lengthBytes, 0);

                byte[] content = new byte[lengthBytesInt];
                Array.Copy(buffer, 8, content, 0, lengthBytesInt);
                
                
                
                return new PedStatusResponse().ParseResponse(content);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Elavon");
            return PedState.Unknown;
        }
    }

    /// <summary>
    /// Loops because one Read may return fewer bytes than requested. A return of 0 means the peer
    /// closed early and raises EndOfStreamException, which Execute turns into PedState.Unknown.
    /// </summary>
    private static void ReadFully(System.IO.Stream stream, byte[] buffer, int offset, int count)
    {
        int total = 0;
        while (total < count)
        {
            int read = stream.Read(buffer, offset + total, count - total);
            if (read <= 0)
                throw new System.IO.EndOfStreamException();
            total += read;
        }
    }
}
