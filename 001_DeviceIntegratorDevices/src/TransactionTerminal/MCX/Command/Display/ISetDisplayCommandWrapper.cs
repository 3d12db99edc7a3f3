/*
 * Shows a text; callers must dispose the wrapper, since it extends IDisposable.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display
{
    public interface ISetDisplayCommandWrapper : IDisposable
    {
        void Display(string text);
    }
}
