/*
 * Collects the output of a daily settlement: the printed text, gathered line by line, and the
 * local-mode result of the run.
 */
#nullable enable

using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi
{
    public sealed class DailySettlementResult
    {
        public string PrintText => _builder.ToString();
        private LocalModeArgs? _localMode;
        private readonly StringBuilder _builder;

        public DailySettlementResult()
        {
            _builder = new StringBuilder();
        }
        
        public void AppendPrintText(string text)
        {
            // AppendLine adds a line break after each call, so the texts "A" and "B" give a
            // PrintText of "A", newline, "B", newline.
            _builder.AppendLine(text);
        }
        
        public void AppendLocalMode(LocalModeArgs localMode)
        {
            // Replaces any earlier value, so only the last local-mode result is kept.
            _localMode = localMode;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            // Reads the stored local-mode args, so AppendLocalMode must be called before ToString.
            result.AppendLine($"Settlement result: {_localMode.Result}");
            result.AppendLine(PrintText);
            result.AppendLine(_localMode.LocalModeResultData);

            return result.ToString();
        }
    }
}
