#nullable enable

using System;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Base64 encoded avatar of the club member.
    /// </summary>
    public sealed class ClubMemberAvatar
    {
        public string? Data { get; set; }

        /// <summary>
        /// Returns an empty array when Data is null. Text that is not valid Base64 throws
        /// FormatException.
        /// </summary>
        public byte[] Decode()
        {
            if (Data != null)
            {
                return Convert.FromBase64String(Data);
            }

            return new byte[0];
        }
    }
}
