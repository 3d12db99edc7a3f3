/*
 * Wraps one string, fixed by the constructor and exposed read-only through Content.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs
{
    public class TextArgs
    {
        public string Content { get; }
        public TextArgs(string content)
        {
            Content = content;
        }
    }
}
