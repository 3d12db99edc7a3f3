/*
 * Holds one error text, either taken as given or built with string.Format from a format string and
 * arguments.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes
{
    public class ErrorMessage
    {
        public string Message { get; }

        public ErrorMessage(string message)
        {
            Message = message;
        }

        public ErrorMessage(string format, params object[] args)
        {
            Message = string.Format(format, args);
        }
    }
}
