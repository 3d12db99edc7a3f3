/*
 * Builds text dumps of an object's public fields and properties by reflection, with a header line
 * followed by one "Name = value" line for each member.
 */
using System.Reflection;
using System.Text;

namespace DeviceIntegrator.Infrastructure.Extension
{
    public static class ObjectExtensions
    {
        public static string PropertiesToString(this object @object)
        {
            var stringBuilder = new StringBuilder();
            // GetProperties and GetFields without flags list public members only, static ones
            // included; a null object throws at GetType.
            var propertyInfoArr = @object.GetType().GetProperties();

            stringBuilder.AppendLine($"{@object.GetType().Name} properties values:");

            foreach (var propertyInfo in propertyInfoArr)
            {
                // A null value prints as nothing after the equals sign, for example "Label = ".
                stringBuilder.AppendLine($"{propertyInfo.Name} = {propertyInfo.GetValue(@object)}");
            }

            return stringBuilder.ToString();
        }

        public static string FieldsToString(this object @object)
        {
            var stringBuilder = new StringBuilder();
            var fieldInfoArr = @object.GetType().GetFields();

            stringBuilder.AppendLine($"{@object.GetType().Name} fields values:");

            foreach (var fieldInfo in fieldInfoArr)
            {
                stringBuilder.AppendLine($"{fieldInfo.Name} = {fieldInfo.GetValue(@object)}");
            }

            return stringBuilder.ToString();
        }

        public static string ObjectToString(this object @object)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine($"{@object.GetType().Name} object values dump:");
            // Fields come before properties; each section already ends with a newline, so
            // AppendLine leaves a blank line between them.
            stringBuilder.AppendLine(FieldsToString(@object));
            stringBuilder.AppendLine(PropertiesToString(@object));
            return stringBuilder.ToString();
        }
    }
}
