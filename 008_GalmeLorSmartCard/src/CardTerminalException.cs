/*
 * Signals card terminal failures with a CardTerminalExceptionCode that is fixed at construction,
 * because its setter is private.
 */
using System;
using System.Diagnostics;

namespace GalmeLor.SmartCard {
    public sealed class CardTerminalException : ApplicationException {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardTerminalExceptionCode exceptionCode;

        public CardTerminalExceptionCode ExceptionCode {
            get => exceptionCode;
            private set => exceptionCode = value;
        }

        public CardTerminalException(CardTerminalExceptionCode exceptionCode) {
            ExceptionCode = exceptionCode;
        }

        public CardTerminalException(CardTerminalExceptionCode exceptionCode, string sMessage) : base(sMessage) {
            ExceptionCode = exceptionCode;
        }

        /// <summary>
        /// Passes an empty message to the base class, so the cause must be read from InnerException
        /// rather than from Message.
        /// </summary>
        public CardTerminalException(CardTerminalExceptionCode exceptionCode, Exception aInnerException) : base(string.Empty, aInnerException) {
            ExceptionCode = exceptionCode;
        }
    }
}
