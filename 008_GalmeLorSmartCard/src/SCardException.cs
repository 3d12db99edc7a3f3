/*
 * Turns native smart card status codes into exceptions. ThrowForStatus sorts a status by its upper
 * bits. Smart card facility codes become an SCardException that keeps only the low 16 bits. Other
 * failure HRESULTs go to the runtime. Smaller values go through ToResponseCode, which maps certain
 * Windows error numbers to response codes before the exception is built. Message shows the stored
 * code as eight hex digits.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GalmeLor.SmartCard
{
    /// <summary>
    /// Carries the response code reported by a failed smart card call; the text of Message is built
    /// from that code alone.
    /// </summary>
    public sealed class SCardException : ApplicationException
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        SCardResponseCode nativeSystemResponseCode;

        public SCardResponseCode NativeSystemResponseCode
        {
            get { return nativeSystemResponseCode; }
            // The setter is internal, so only this assembly can replace the code after
            // construction.
            internal set { nativeSystemResponseCode = value; }
        }

        public SCardException(SCardResponseCode nativeSystemResponseCode)
        {
            NativeSystemResponseCode = nativeSystemResponseCode;
        }

        /// <summary>
        /// Throws the exception that matches a status code: an <see cref="SCardException"/> for
        /// smart card codes (0x8010xxxx) and known Windows error codes, otherwise the exception
        /// that the system maps to the HRESULT.
        /// </summary>
        /// <param name="status"></param>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        internal static void ThrowForStatus(uint status)
        {
            // Masking keeps the upper 16 bits. For example, 0x80100017 passes this check and
            // yields response code 0x17.
            if ((status & 0xFFFF0000u) == 0x80100000u)
            {
                SCardResponseCode nativeSystemResponseCode = (SCardResponseCode)(status & 0xFFFFu);
                throw new SCardException(nativeSystemResponseCode);
            }
            // Any other value with the top bit set is a negative HRESULT, which
            // ThrowExceptionForHR throws for; the ExternalException after it keeps the raw status
            // as its error code.
            if (status >= 0x80000000u)
            {
                Marshal.ThrowExceptionForHR((int)status);
                throw new ExternalException(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("®{ÞõÀ", (1609074936 >> 2) - 389504037), ~(~(-1451678654 - -550204849) + -502641579 - 518402905) + (425910213 ^ 535107486) + (~-(451644164 - 572565662 + -448583416 - -3472208) + 349666296))), (int)status);
            }
            // Values below 0x80000000 are plain Windows error numbers such as 6 or 1112, so they
            // are mapped first; ToResponseCode throws on its own for numbers it does not know.
            throw new SCardException(ToResponseCode(status));
        }

        /// <summary>
        /// Maps a Windows error code to the matching smart card response code.
        /// Codes without a mapping are thrown as HRESULT (facility Win32).
        /// </summary>
        /// <param name="status"></param>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        internal static SCardResponseCode ToResponseCode(uint status)
        {
            SCardResponseCode returnCode;
            // Different inputs can share a code: both 22 and 50 give 0x65. Meanwhile 995, 1717 and
            // 1727 keep their own number as the response code.
            if (status == 6)
                returnCode = (SCardResponseCode)0x03;
            else if (status == 22)
                returnCode = (SCardResponseCode)0x65;
            else if (status == 31)
                returnCode = (SCardResponseCode)0x1F;
            else if (status == 50)
                returnCode = (SCardResponseCode)0x65;
            else if (status == 995)
                returnCode = (SCardResponseCode)995;
            else if (status == 1717)
                returnCode = (SCardResponseCode)1717;
            else if (status == 1727)
                returnCode = (SCardResponseCode)1727;
            else if (status == 1785)
                returnCode = (SCardResponseCode)0x66;
            else if (status == 1112)
                returnCode = (SCardResponseCode)0x0C;
            else if (status == 0x706B5)
                returnCode = (SCardResponseCode)0x1E;
            else
            {
                // OR-ing in 0x80070000 turns an unmapped number such as 5 into 0x80070005, so the
                // runtime can pick the matching exception type.
                Marshal.ThrowExceptionForHR((int)status | unchecked((int)0x80070000));
                throw new ExternalException(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("¶Hó\u008DS", -746295174 - 26241332), -(-1178712575) + 393012891 - 526374050 - (((-(-1696218266) ^ -567218630) >> 3 ^ 698051614) - -584810775 ^ 162362746))), (int)status);
            }
            
            return returnCode;
        }

        /// <inheritdoc/>
        public override string Message
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
            get
            {
                // Codes taken from ThrowForStatus hold only the low 16 bits, so status 0x80100017
                // is shown as [0x00000017].
                return string.Format("SCARD error [0x{0:X8}]", (int)NativeSystemResponseCode);
            }
        }
    }
}
