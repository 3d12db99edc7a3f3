/*
 * Groups, for one command, the recognised command type, the printer's answer type, a mode, the
 * command's index and the printer serial number.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers
{
    public sealed class CommandResult
    {
        /// <summary>
        /// The setters are private, so these values can only be set through the constructor.
        /// </summary>
        public FiscalWireCommands.Type CommandType { get; private set; }
        public FiscalWireAnswer.Type AnswerType { get; private set; }
        public int Mode { get; private set; }
        public int CommandIndex { get; private set; }
        public PrinterSerialNumber SerialNumber { get; private set; }

        public CommandResult(FiscalWireCommands.Type commandType, FiscalWireAnswer.Type answerType, int mode, int commandIndex, PrinterSerialNumber serialNumber)
        {
            CommandType = commandType;
            AnswerType = answerType;
            Mode = mode;
            CommandIndex = commandIndex;
            SerialNumber = serialNumber;
        }
    }
}
