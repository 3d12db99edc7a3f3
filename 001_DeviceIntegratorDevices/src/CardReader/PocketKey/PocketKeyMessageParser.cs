/*
 * Turns one received frame into a PocketKeyMessage: Crc8 is checked over the six header bytes and
 * over the payload, then the command byte picks the message subclass. A bad CRC throws
 * ArgumentException, so the caller must catch it to drop the frame.
 */
using NLog;
using System;

namespace DeviceIntegrator.Devices.CardReader.PocketKey;

public class PocketKeyMessageParser
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    public PocketKeyMessage ParseMessage(byte[] msg)
    {
        LogMessage(msg);
        byte cmd = msg[1];
        // The length is little-endian in bytes 2 and 3, e.g. 0x05 and 0x01 give 5 + 256 = 261
        // payload bytes from index 8.
        int len = msg[2] + 256 * msg[3]; // Length 16-bit LSB
        byte code = msg[5];
        byte crc1 = msg[6];
        byte crc2 = msg[7];
        byte[] dataArray = new byte[len];

        // The copy runs before either CRC check, so a frame shorter than 8 + len bytes throws here
        // instead.
        Array.Copy(msg, 8, dataArray, 0, len);

        byte[] headerArray=new byte[6];
        Array.Copy(msg,headerArray,6);

        if (Crc8.ComputeChecksum(headerArray) != crc1)
        {
            Logger.Warn("PocketKey: Header CRC is invalid - ignore message");
            throw new ArgumentException();
        }
        if (Crc8.ComputeChecksum(dataArray) != crc2)
        {
            Logger.Warn("PocketKey: Payload CRC is invalid - ignore message");
            throw new ArgumentException();
        }

        PocketKeyMessage message = null;
        if (cmd == 1)
        {
            message = new RemoveTagMessage();
        }
        else if (cmd == 3)
        {
            message = new ReadTagExtendedMessage();
        }
        else if (cmd == 0x91 || cmd == 0x18)
        {
            message = new EnrollFingerprintMessage();
        }
        else if (cmd == 0x92 || cmd == 0x19)
        {
            message = new ClearFingerprintMessage();
        }
        else
        {
            message = new PocketKeyMessage();
        }

        message.Cmd = cmd;
        message.Code = code;
        message.Payload = dataArray;

        return message;
    }

    private void LogMessage(byte[] msg)
    {
        var sb=new System.Text.StringBuilder();
        foreach (var b in msg)
        {
            // Bytes are written as decimal numbers with no separator, so {1, 23} and {12, 3} both
            // log as "123".
            sb.Append(b);
        }
        Logger.Info("PocketKey: odebrana ramka: "+sb.ToString());
    }
}
