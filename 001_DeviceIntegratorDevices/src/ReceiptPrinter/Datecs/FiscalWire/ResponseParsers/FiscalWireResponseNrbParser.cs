/*
 * Finds the printer's .nrb answer file and parses it into a receipt number and print time. Parse
 * polls the folder of the given file every 500 ms for up to 60 seconds and reads the first .nrb
 * file found. It splits the content on '|', takes the receipt number and the print date, and wraps
 * them in a Result. In every case the finally block archives all files in that folder, whether
 * parsing succeeded or threw.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using System.IO.Abstractions;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers
{
    [Dependency]
    public class FiscalWireResponseNrbParser : IFiscalWireResponseNrbParser
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private enum FileSections
        {
            ResultCode = 0,
            ReceiptNumber = 1,
            CommandFileName = 2,
            PrintDate = 3
        }

        private const string DEVELOPMENT_VERSION_ERROR = "Nu aveti acces la aceasta functie. Achizitionati un pachet superior";
        private const char SECTIONS_SEPARATOR = '|';
        private const char DATE_SEPARATOR = '_';
        private const char KEY_VALUE_SEPARATOR = '=';
        private const int NRB_FILE_SECONDS_TIMEOUT = 60;

        private enum PrintDateStructure
        {
            Year = 0,
            Month = 1,
            Day = 2,
            Hour = 3,
            Minute = 4,
            Second = 5,
        };

        private readonly IFileSystem _fileSystem;

        private readonly IAnswerFileArchiver _archiver;

        public FiscalWireResponseNrbParser(IFileSystem fileSystem, IAnswerFileArchiver archiver)
        {
            _fileSystem = fileSystem;
            _archiver = archiver;
        }

        public Result<ReceiptPrintedResult> Parse(string file)
        {
            // Only the folder of the given file is used; that file itself is never read.
            var path = _fileSystem.Path.GetDirectoryName(file);
            using (var tokenSource = new CancellationTokenSource())
            {
                // The token is also passed to StartNew. If it were already cancelled, the task
                // would be cancelled and reading Result would throw AggregateException.
                tokenSource.CancelAfter(TimeSpan.FromSeconds(NRB_FILE_SECONDS_TIMEOUT));

                var token = tokenSource.Token;

                var receievedFile = Task.Factory.StartNew(() =>
                {
                    // The loop stops as soon as an .nrb file appears in the folder or the timeout
                    // passes, so the search below can still return null.
                    while (!token.IsCancellationRequested && !_fileSystem.Directory.EnumerateFiles(path, "*.nrb").Any())
                    {
                        // The loop sleeps 500 ms between directory scans until an .nrb file
                        // appears or the token is cancelled.
                        Thread.Sleep(500);
                    }

                    return _fileSystem.Directory.EnumerateFiles(path, "*.nrb").FirstOrDefault();
                }, token);

                // Wait uses the same 60-second limit as the token, so both stop at about the same
                // time.
                receievedFile.Wait(TimeSpan.FromSeconds(NRB_FILE_SECONDS_TIMEOUT));

                // Result blocks until the task finishes, even if Wait returned on its timeout
                // first.
                var nrbFilecontentResult = receievedFile.Result;

                try
                {
                    // When no .nrb file appeared, the path is null and this check fails. The
                    // finally block still archives the folder.
                    ContractValidation.Strings.IsNotEmpty(nrbFilecontentResult, "Nrb file not exist");

                    var nrbFileContent = _fileSystem.File.ReadAllText(nrbFilecontentResult);

                    Logger.Info($"{nameof(FiscalWireResponseNrbParser)}.{nameof(Parse)}:: File content: {nrbFileContent}");

                    // At least four sections are needed, because indices 1 and 3 are read. Fewer
                    // throw IndexOutOfRangeException.
                    var sections = nrbFileContent.Split(SECTIONS_SEPARATOR);

                    var receiptNumberRaw = sections[(int)FileSections.ReceiptNumber];

                    var printDateRaw = sections[(int)FileSections.PrintDate];

                    // The value after the last '=' is taken and trimmed, so "key= 0042 " gives
                    // "0042". A section without '=' is used whole.
                    var receiptNumber = receiptNumberRaw.Split(KEY_VALUE_SEPARATOR).Last().Trim();

                    Logger.Warn($"{nameof(FiscalWireResponseNrbParser)}.{nameof(Parse)}:: Print Date :{printDateRaw}");

                    // The date must be six integers separated by underscores, in order year,
                    // month, day, hour, minute, second. A non-numeric part throws FormatException,
                    // and an impossible value makes the DateTime constructor throw
                    // ArgumentOutOfRangeException.
                    var printDateRawValues = printDateRaw.Split(DATE_SEPARATOR)
                                                 .Select(int.Parse)
                                                 .ToArray();

                    return new Result<ReceiptPrintedResult>(
                        new ReceiptPrintedResult(
                            receiptNumber,
                            new DateTime(
                                printDateRawValues[(int)PrintDateStructure.Year],
                                printDateRawValues[(int)PrintDateStructure.Month],
                                printDateRawValues[(int)PrintDateStructure.Day],
                                printDateRawValues[(int)PrintDateStructure.Hour],
                                printDateRawValues[(int)PrintDateStructure.Minute],
                                printDateRawValues[(int)PrintDateStructure.Second])));
                }
                finally
                {
                    // Archiving empties the folder. The polling loop accepts any .nrb file
                    // present, so an old answer left in place would be returned at once by the
                    // next call.
                    _archiver.ArchiveAllFiles(path);
                }
            }
        }
    }
}
