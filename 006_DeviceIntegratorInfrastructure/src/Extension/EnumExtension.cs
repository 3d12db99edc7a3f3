/*
 * Reads metadata and numeric forms of enum values: the description or any attribute on the value's
 * member, its integer, its decimal digits, or its leading bytes for enums marked with
 * HexValuesAttribute. The attribute lookups find the member by the value's name, so they need a
 * value that is a single named member; otherwise First throws.
 */
using DeviceIntegrator.Infrastructure.Validation;
using System.ComponentModel;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Extension
{
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = true, Inherited = false)]
    public sealed class HexValuesAttribute : Attribute
    {
    }


    public static class EnumExtension
    {
        public static string GetDescription(this Enum @enum)
        {
            var attributes = @enum.GetType()
                .GetMember(@enum.ToString())
                .First()
                .GetCustomAttribute<DescriptionAttribute>();

            return attributes != null ? attributes.Description : @enum.ToString();
        }

        public static T GetMemberAttribute<T>(this Enum @enum) where T : Attribute
        {
            var attributes = @enum.GetType()
                .GetMember(@enum.ToString())
                .First()
                .GetCustomAttribute<T>();

            return attributes;
        }

        public static bool MemberHasAttribute<T>(this Enum @enum) where T : Attribute
        {
            return GetMemberAttribute<T>(@enum) != null;
        }

        public static int ToInt(this Enum @enum)
        {
            return Convert.ToInt32(@enum);
        }

        public static char[] NumericValueToChar(this Enum @enum)
        {
            // The "D" format gives decimal digits, so a value of 12 yields {'1', '2'}.
            return @enum.ToString("D").ToCharArray();
        }

        public static byte[] HexToByteArray(this Enum @enum, int lenght)
        {
            ContractValidation.Validate(@enum.GetType().HasCustomAttribute<HexValuesAttribute>, "Enum do not contain hex values");

            // BitConverter gives four bytes in machine order, low byte first on little-endian
            // machines, so 0x0102 with lenght 2 yields {0x02, 0x01}. A lenght above 4 makes
            // Array.Copy throw.
            var bytes = BitConverter.GetBytes(Convert.ToInt32(@enum));
            var hexArray = new byte[lenght];
            Array.Copy(bytes, hexArray, lenght);
            return hexArray;
        }
    }
}
