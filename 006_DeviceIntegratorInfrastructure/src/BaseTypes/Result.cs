/*
 * Collects error messages for an operation; a result is valid exactly while its list is empty,
 * errors can still be appended after creation, and the generic subclass keeps an outcome value
 * alongside the errors.
 */
using Quaratro.Common.Logs;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Infrastructure.BaseTypes
{
    public class Result
    {
        /// <summary>
        /// One instance shared by every caller; it stays valid only while nothing calls AddError on
        /// it.
        /// </summary>
        public static readonly Result Success = new Result();

        private readonly List<ErrorMessage> _errorMessages;

        public Result(params ErrorMessage[] errorMessages)
        {
            // ToList copies the passed array, so later changes to the caller's array don't reach
            // this result; calling with no arguments gives an empty, valid result.
            _errorMessages = errorMessages.ToList();
        }

        /// <summary>
        /// Errors exposes the live list, so adding through it also changes IsValid.
        /// </summary>
        public IList<ErrorMessage> Errors => _errorMessages;

        public bool IsValid => !_errorMessages.Any();

        public void AddError(ErrorMessage message)
        {
            _errorMessages.Add(message);
        }

        public void AddError(string message)
        {
            _errorMessages.Add(new ErrorMessage(message));
        }

        public void AddError(string format, params object[] args)
        {
            _errorMessages.Add(new ErrorMessage(format, args));
        }

        public void AddErrors(IEnumerable<ErrorMessage> messages)
        {
            // A null sequence is ignored and adds nothing.
            if (messages == null)
                return;

            foreach (ErrorMessage message in messages)
            {
                _errorMessages.Add(message);
            }
        }

        public override string ToString()
        {
            // For example, messages "a" and "b" give "a | b"; no messages give an empty string.
            return string.Join(" | ", _errorMessages.Select(x => x.Message));
        }

        public virtual string Dump()
        {
            return _errorMessages.Select(x => x.Message).ToArray().Dump();
        }
    }

    public class Result<TOutcome> : Result
    {
        /// <summary>
        /// HasValue compares with the type's default, so an outcome of 0, false or null counts as
        /// no value even when set on purpose.
        /// </summary>
        public bool HasValue => !EqualityComparer<TOutcome>.Default.Equals(Outcome, default(TOutcome));
        public TOutcome Outcome { get; set; }

        public Result(TOutcome outcome = default(TOutcome)) : base()
        {
            Outcome = outcome;
        }

        public Result(ErrorMessage[] errorMessages, TOutcome outcome) : base(errorMessages)
        {
            Outcome = outcome;
        }

        public Result(TOutcome outcome, params ErrorMessage[] errorMessages) : base(errorMessages)
        {
            Outcome = outcome;
        }

        public Result(params ErrorMessage[] errorMessages) : base(errorMessages)
        {
            Outcome = default(TOutcome);
        }

        /// <summary>
        /// Bundles errors, HasValue and Outcome into one anonymous object before dumping it.
        /// </summary>
        public override string Dump()
        {
            return new
            {
                Errors = Errors.Select(e => e.Message).ToArray(),
                HasValue = this.HasValue,
                Outcome = this.Outcome
            }.Dump();
        }
    }
}
