/*
 * Builds and parses the binary frames exchanged with the terminal: a four-byte header holding the
 * payload length, two bytes of protocol version, two bytes of message type, then an optional
 * payload. The first Create overload encodes values for sending, and GetBytes flattens a frame
 * into one array. The second Create splits received bytes back into validated field objects.
 * Frames are immutable and can only be obtained through these factories.
 */
using System;
using System.Linq;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol
{
    public sealed class TcpFrame
    {
        public Header Header { get; }
        public ProtocolVersion ProtocolVersion { get; }
        public MessageType Type { get; }
        public Payload? Payload { get; }

        private TcpFrame(
            Header header,
            ProtocolVersion protocolVersion,
            MessageType type,
            Payload? payload = null)
        {
            Header = header;
            ProtocolVersion = protocolVersion;
            Type = type;
            Payload = payload;
        }

        public byte[] GetBytes()
        {
            var payloadLenght = Payload?.Lenght ?? 0;
            // The fixed part is 8 bytes (4 + 2 + 2). For example, a 5-byte payload gives a 13-byte
            // array with the header at 0-3, the version at 4-5, the type at 6-7 and the payload at
            // 8-12.
            var bytes = new byte[8 + payloadLenght];
            Array.Copy(Header.Value, bytes, Header.MAX_HEADER_LENGHT);
            Array.Copy(ProtocolVersion.Value, 0, bytes, Header.MAX_HEADER_LENGHT, ProtocolVersion.MAX_PROTOCOL_VERSION_LENGHT);
            Array.Copy(Type.Value, 0, bytes, Header.MAX_HEADER_LENGHT + ProtocolVersion.MAX_PROTOCOL_VERSION_LENGHT, MessageType.MAX_MESSAGE_TYPE_LENGHT);
            if (Payload is not null)
            {
                Array.Copy(Payload.Value, 0, bytes, 8, Payload.Lenght);
            }

            return bytes;
        }

        public static TcpFrame Create(int protocollVersion, Enums.MessageType messageType, byte[]? payload = null)
        {
            // The header is the payload length as an int from BitConverter, so its byte order
            // follows BitConverter.IsLittleEndian. Create(byte[]) reads it back the same way.
            var header = new Header(BitConverter.GetBytes(payload?.Length ?? 0).Pack(Header.MAX_HEADER_LENGHT));
            var version = new ProtocolVersion(BitConverter.GetBytes(protocollVersion)
                .Pack(ProtocolVersion.MAX_PROTOCOL_VERSION_LENGHT));
            var requestType = new MessageType(messageType.HexToByteArray(MessageType.MAX_MESSAGE_TYPE_LENGHT));
            if (payload is not null)
            {
                var payloadWithLength = new Payload(payload, payload.Length);
                return new TcpFrame(header, version, requestType, payloadWithLength);
            }

            return new TcpFrame(header, version, requestType);
        }

        public static TcpFrame Create(byte[] bytes)
        {
            // Input shorter than 8 bytes yields short field arrays, which fail the length checks
            // of the value objects.
            var header = new Header(bytes.Take(Header.MAX_HEADER_LENGHT).ToArray());
            var version = new ProtocolVersion(bytes.Skip(Header.MAX_HEADER_LENGHT)
                .Take(ProtocolVersion.MAX_PROTOCOL_VERSION_LENGHT).ToArray());
            var type = new MessageType(bytes.Skip(Header.MAX_HEADER_LENGHT + ProtocolVersion.MAX_PROTOCOL_VERSION_LENGHT)
                .Take(MessageType.MAX_MESSAGE_TYPE_LENGHT).ToArray());
            var payloadLenght = BitConverter.ToInt32(header.Value, 0);
            // A header length of zero or less yields a frame without a payload, even when bytes
            // follow the type field.
            if (payloadLenght > 0)
            {
                // Every byte after offset 8 becomes payload, whatever the header's length value.
                // The Payload check then compares that array with its own length.
                var payloadBytes = bytes.Skip(Header.MAX_HEADER_LENGHT + ProtocolVersion.MAX_PROTOCOL_VERSION_LENGHT + MessageType.MAX_MESSAGE_TYPE_LENGHT).ToArray();
                var payload = new Payload(payloadBytes, payloadBytes.Length);
                return new TcpFrame(header, version, type, payload);
            }

            return new TcpFrame(header, version, type);
        }
    }
}
