/*
 * Wraps one text field of a reply and converts it on demand. The TryGet methods return false when
 * the text does not parse, while the Get methods let the framework's Parse exceptions through.
 * Overloads taking NumberStyles allow forms such as hex, e.g. "1F" with HexNumber gives 31.
 */
using System;
using System.Globalization;

using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    public sealed class Token
    {
        public Token(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool TryGetInt(out int value)
        {
            return int.TryParse(Value, out value);
        }

        public bool TryGetBool(out bool value)
        {
            return bool.TryParse(Value, out value);
        }

        public bool TryGetLong(out long value)
        {
            return long.TryParse(Value, out value);
        }

        public bool TryGetInt(out int value, NumberStyles styles)
        {
            return int.TryParse(Value, styles, null, out value);
        }

        /// <summary>
        /// The styles argument is not used. bool.TryParse accepts only "True" or "False" in any
        /// case, so "1" fails.
        /// </summary>
        public bool TryGetBool(out bool value, NumberStyles styles)
        {
            return bool.TryParse(Value, out value);
        }

        public bool TryGetLong(out long value, NumberStyles styles)
        {
            return long.TryParse(Value, styles, null, out value);
        }

        public int GetInt()
        {
            return int.Parse(Value);
        }

        public bool GetBool()
        {
            return bool.Parse(Value);
        }

        public long GetLong()
        {
            return long.Parse(Value);
        }

        public T GetEnum<T>() where T : struct, IConvertible
        {
            var type = typeof(T);

            ContractValidation.Validate(() => type.IsEnum, $"Type {type.Name} is not enum");

            // Enum.Parse takes a member name or a numeric string, and a number is accepted even if
            // no member has that value.
            return (T) Enum.Parse(type, Value);
        }

        public int GetInt(NumberStyles styles)
        {
            return int.Parse(Value, styles);
        }

        public long GetLong(NumberStyles styles)
        {
            return long.Parse(Value, styles);
        }
    }
}
