/*
 * Carries the outcome of an operation: success and cancel flags, a text and a code, plus lists
 * that callers append errors and warnings to.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Entities
{
    public class ResultInformationEntity
    {
        /// <summary>
        /// The default is unsuccessful, with empty text and code 0.
        /// </summary>
        public ResultInformationEntity()
            : this(false, "", 0)
        {
        }

        public ResultInformationEntity(bool successful, string resultText)
            : this(successful, resultText, 0)
        {
        }

        /// <summary>
        /// The lists are created once per instance and exposed through getter-only properties, so
        /// callers can add items but can't replace the lists.
        /// </summary>
        private readonly List<string> _warnings = new List<string>();
        private readonly List<string> _errors = new List<string>();

        public ResultInformationEntity(bool successful, string resultText, int resultCode)
        {
            Successful = successful;
            ResultText = resultText;
            ResultCode = resultCode;
        }

        public bool Successful { get; set; }
        public bool Cancelled { get; set; }
        public string ResultText { get; set; }
        public int ResultCode { get; set; }
        public List<string> Errors { get { return _errors; } }
        public List<string> Warnings { get { return _warnings; } }
    }
}
