using System;
using System.Reflection;
using System.Text;
using DeviceIntegrator.Devices.CardReader.Unicard;
using DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;
using DeviceIntegrator.Infrastructure.SerialPort;
using Xunit;

namespace DeviceIntegrator.Tests.Readers
{
    public class UnicardParserTests
    {
        /// <summary>A port that hands out its bytes two at a time (to exercise partial reads) or as one line.</summary>
        public class Port : DispatchProxy
        {
            public byte[] Data;
            private int _position;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == nameof(ISerialPort.ReadLine))
                    return Encoding.ASCII.GetString(Data);
                var count = Math.Min(2, Math.Min((int)args[2], Data.Length - _position));
                for (var i = 0; i < count; i++, _position++)
                {
                    if (args[0] is byte[] bytes) bytes[(int)args[1] + i] = Data[_position];
                    else ((char[])args[0])[(int)args[1] + i] = (char)Data[_position];
                }
                return count;
            }
        }

        private sealed class Settings : IUnicardReaderSettings
        {
            public bool IsUnicardAvailable => true;
            public int UnicardBaudRate => 9600;
            public int UnicardPortNumber => 1;
            public CodingMode UnicardMode { get; init; }
            public int UnicardLength { get; init; }
            public int UnicardLengthDecoded { get; init; }
        }

        [Theory]
        [InlineData(CodingMode.Binary, 4, 10, new byte[] { 0x01, 0x02, 0x00, 0x00 }, "0513")]
        [InlineData(CodingMode.BinaryReversed, 4, 10, new byte[] { 0x01, 0x02, 0x00, 0x00 }, "0016908288")]
        [InlineData(CodingMode.Text, 6, 8, new byte[] { (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6' }, "00123456")]
        [InlineData(CodingMode.HexWithEOL, 0, 6, new byte[] { (byte)'1', (byte)'A', (byte)'2', (byte)'B', (byte)'\r' }, "006699")]
        [InlineData(CodingMode.HexWithEOL, 0, 5, new byte[] { (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'E', (byte)'F', (byte)'1' }, "50001")]
        public void CardNumber_IsDecodedByTheStrategyOfTheCodingMode(CodingMode mode, int length, int lengthDecoded, byte[] data, string expected)
        {
            var settings = new Settings { UnicardMode = mode, UnicardLength = length, UnicardLengthDecoded = lengthDecoded };
            IUnicardDataParserStrategy[] strategies =
            {
                new TextModeUnicardDataParser(settings), new BinaryModeUnicardDataParser(settings),
                new BinaryReversedModeUnicardDataParser(settings), new HexWithEOLModeUnicardDataParser(settings),
            };
            var port = DispatchProxy.Create<ISerialPort, Port>();
            ((Port)(object)port).Data = data;

            var strategy = Array.Find(strategies, s => s.IsStrategyUsed(mode));

            Assert.Equal(expected, strategy.ParseData(port));
        }
    }
}
