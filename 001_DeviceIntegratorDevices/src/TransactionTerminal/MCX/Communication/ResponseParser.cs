/*
 * Splits a reply frame into text fields. Index 0 (STX) and the last byte (the checksum) are
 * skipped. Bytes are gathered as chars until an FS or ETX closes a token, so STX 'A' FS '1' '2'
 * ETX cs yields "A" and "12".
 */
using System.Collections.Generic;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

using System.Linq;

using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    [Dependency]
    public class ResponseParser : IResponseParser
    {
        public IEnumerable<Token> Parse(byte[] bytes)
        {
            var endIndex = bytes.Length - 1;

            var tokens = new List<Token>();
            var token = new List<char>();

            // Bytes after the last FS or ETX form no token, and a frame shorter than two bytes
            // returns an empty list.
            for (var i = 1; i < endIndex; i++)
            {
                if (bytes[i] != ControlMarks.FS.ToInt() && bytes[i] != ControlMarks.ETX.ToInt())
                {
                    token.Add((char) bytes[i]);
                }
                else
                {
                    tokens.Add(new Token(new string(token.ToArray())));
                    token.Clear();
                }
            }

            return tokens;
        }
    }
}
