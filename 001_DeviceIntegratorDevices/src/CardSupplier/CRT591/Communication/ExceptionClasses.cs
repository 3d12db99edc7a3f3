/*
 * Exception types for CRT-591 failures: a transport error with the native result code, a failed
 * command with the device's code and message, and an unsupported card type.
 */
using System;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication
{
    public class Crt591OperationFailedException : Exception
    {
        public string DeviceError { get; }

        public Crt591OperationFailedException(string operation, string e1, string e2)
            : base($"Failed to execute command {operation}. {e1}, {e2}")
        {
            // Keeps only "code, message", for example "A0, Stacker is empty"; the executor
            // forwards this text to the status notifier.
            DeviceError = $"{e1}, {e2}";
        }
    }

    public class Crt591CommunicationException : Exception
    {
        public Crt591CommunicationException(int result) : base($"Communication error, received status: {result}")
        {
        }
    }

    public class Crt591CardNotSupportedException : Exception
    {
        public Crt591CardNotSupportedException() : base($"Card type not supported. Use MIFARE card")
        {
        }
    }
}
