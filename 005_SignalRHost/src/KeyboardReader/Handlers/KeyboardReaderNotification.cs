/*
 * Immutable carrier for one raw input string sent by the keyboard reader client.
 */
namespace SignalRHost.KeyboardReader.Handlers
{
    public sealed class KeyboardReaderNotification
    {
        public KeyboardReaderNotification(string input)
        {
            Input = input;
        }

        public string Input { get; }
    }
}
