/*
 * Works out the content length written for a tag from attributes on its enum member. A
 * LengthAttribute fixes the length outright and is checked first, so it wins over a range. A
 * RangeAttribute lets through either a bound the caller picks or the actual content length, the
 * latter only after a range check. The tag factory calls these to size each tag before writing it.
 */
using System;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;

using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories
{
    internal static class ContentLengthEvaluator
    {
        /// <summary>
        /// Picks a length without looking at the content: Min and Max return the bounds and Dynamic
        /// returns customLength unchecked, so Range(0, 20) gives 20 for Max and 7 for Dynamic with
        /// customLength 7; any other option yields int.MinValue.
        /// </summary>
        public static int EvaluateTagRange(RangeOption option, int customLength, RangeAttribute rangeAttribute)
        {
            switch (option)
            {
                case RangeOption.Min:
                    return rangeAttribute.Min;
                case RangeOption.Max:
                    return rangeAttribute.Max;
                case RangeOption.Dynamic:
                    return customLength;
                default:
                    return int.MinValue;
            }
        }

        public static int EvaluateTagLength(Enum tag, int contentLength)
        {
            if (tag.MemberHasAttribute<LengthAttribute>())
            {
                return tag.GetMemberAttribute<LengthAttribute>().Value;
            }

            if (tag.MemberHasAttribute<RangeAttribute>())
            {
                var rangeAttribute = tag.GetMemberAttribute<RangeAttribute>();
                // Example: Range(1, 16) accepts a content length of 16 but rejects 17.
                ContractValidation.Equality.IsBetween(contentLength,
                                                      rangeAttribute.Min,
                                                      rangeAttribute.Max,
                                                      $"Content length is not in the expected range (Min: {rangeAttribute.Min} Max: {rangeAttribute.Max} Value: {contentLength})");
                return contentLength;
            }

            ContractValidation.Fail("Error occurred because enum do not have LengthAttribute or RangeAttribute to calculate length");
            return int.MinValue;
        }
    }
}
