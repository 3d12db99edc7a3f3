/*
 * Sends commands to the printer in two steps. First it writes them to a command file through
 * ICommandsFileBuilder, then it asks IAnswerFilePathBuilder where the answer should appear. Both
 * paths go to IFiscalWireConnector.Connect, and its Result is returned unchanged. The single and
 * batch methods differ only in how many commands end up in the file.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
    [Dependency]
    public sealed class FiscalWireCommunicator : IFiscalWireCommunicator
    {
        private readonly IFiscalWireConnector _fiscalWireConnector;
        private readonly ICommandsFileBuilder _commandsFileBuilder;
        private readonly IAnswerFilePathBuilder _answerFilePathBuilder;

        public FiscalWireCommunicator(
            IFiscalWireConnector fiscalWireConnector,
            ICommandsFileBuilder commandsFileBuilder,
            IAnswerFilePathBuilder answerFilePathBuilder)
        {
            _fiscalWireConnector = fiscalWireConnector;
            _commandsFileBuilder = commandsFileBuilder;
            _answerFilePathBuilder = answerFilePathBuilder;
        }

        public Result<FiscalWirePrintStatus> SendCommand(ICommand command)
        {
            // A single command is wrapped in a one-element array, so it produces a one-line
            // command file. The file is written before the answer location is built and before the
            // connector is called.
            string commandFilePath = _commandsFileBuilder.CreateFile(new[] { command });

            AnswerFileLocation answerFileLocation = _answerFilePathBuilder.BuildLocation();

            return _fiscalWireConnector.Connect(commandFilePath, answerFileLocation);
        }

        public Result<FiscalWirePrintStatus> SendCommandsBatch(IEnumerable<ICommand> commands)
        {
            string commandFilePath = _commandsFileBuilder.CreateFile(commands);

            AnswerFileLocation answerFileLocation = _answerFilePathBuilder.BuildLocation();

            // Because the command file path comes from fixed settings, overlapping calls would
            // write to the same file.
            return _fiscalWireConnector.Connect(commandFilePath, answerFileLocation);
        }
    }
}
