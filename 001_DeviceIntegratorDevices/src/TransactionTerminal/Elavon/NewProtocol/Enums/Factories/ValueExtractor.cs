/*
 * Reads typed values back out of a Tag's content bytes. Numbers and booleans are decoded with
 * BitConverter after the bytes pass through Normalize with the width named by the matching
 * constant; strings are read as ASCII. The plain getters throw on a null tag. The OrDefault
 * variants return the type's default for null and otherwise delegate to them, so a missing tag can
 * be read without a null check.
 */
using System;
using System.Linq;
using System.Text;

using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories
{
    [Dependency]
    public sealed class ValueExtractor : IValueExtractor
    {
        private const int MIN_INT_BYTE_ARRAY_LENGTH   = 4;
        private const int MIN_SHORT_BYTE_ARRAY_LENGTH = 2;
        private const int MIN_BOOL_BYTE_ARRAY_LENGTH  = 2;

        public int GetInt(Tag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            return BitConverter.ToInt32(tag.Value.Normalize(MIN_INT_BYTE_ARRAY_LENGTH), 0);
        }

        public string GetString(Tag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            // ASCII decoding turns any byte above 0x7F into '?'.
            return Encoding.ASCII.GetString(tag.Value);
        }

        public bool GetBool(Tag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            // ToBoolean reads only the byte at index 0: any nonzero value is true.
            return BitConverter.ToBoolean(tag.Value.Normalize(MIN_BOOL_BYTE_ARRAY_LENGTH), 0);
        }

        public short GetShort(Tag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            return BitConverter.ToInt16(tag.Value.Normalize(MIN_SHORT_BYTE_ARRAY_LENGTH), 0);
        }

        /// <summary>
        /// Returns false for a null tag before the enum check. Each byte becomes one char and the
        /// string is parsed by Enum.TryParse, which accepts member names and numeric text, so "3"
        /// yields the value 3 even if no member defines it.
        /// </summary>
        public bool TryGetEnumFromCharArray<T>(Tag tag, out T value) where T : struct, IConvertible
        {
            if (tag == null)
            {
                value = default(T);
                return false;
            }

            var type = typeof(T);
            ContractValidation.Validate(() => type.IsEnum, $"Type {type.Name} is not an enum");
            return Enum.TryParse(new string(tag.Value.Select(x => (char) x).ToArray()), out value);
        }

        public string GetStringOrDefault(Tag tag)
        {
            if (tag == null)
            {
                return null;
            }

            return GetString(tag);
        }

        public int GetIntOrDefault(Tag tag)
        {
            if (tag == null)
            {
                return default(int);
            }

            return GetInt(tag);
        }

        public bool GetBoolOrDefault(Tag tag)
        {
            if (tag == null)
            {
                return default(bool);
            }

            return GetBool(tag);
        }

        public short GetShortOrDefault(Tag tag)
        {
            if (tag == null)
            {
                return default(short);
            }

            return GetShort(tag);
        }
    }
}
