/*
 * Small StringBuilder append helpers that return the same builder for chaining.
 */
using System.Collections.Generic;
using System.Text;

namespace DeviceIntegrator.Infrastructure.Extension
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendCharTimes(this StringBuilder builder, char c, int times)
        {
            // Zero returns early; a negative count makes the string constructor throw.
            if (times == 0)
            {
                return builder;
            }
            return builder.Append(new string(c, times));
        }

        public static StringBuilder AppendRangeWithSeparator(this StringBuilder builder, IEnumerable<string> strings, char separator)
        {
            foreach (var str in strings)
            {
                // Every item gets a separator after it, including the last: ["a","b"] with ','
                // gives "a,b,".
                builder.Append($"{str}{separator}");
            }

            return builder;
        }
    }
}
