/*
 * Lookup table from two-character CRT-591 error codes to readable messages. Crt591DllWrapper
 * builds the key from the second and third status bytes of a failed reply and falls back to an
 * "Unknown error" text for codes not listed. The message ends up in
 * Crt591OperationFailedException, whose DeviceError the executor forwards to the status notifier.
 */
using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication
{
    // ReSharper disable once InconsistentNaming
    internal static class Crt591ErrorCodes
    {
        /// <summary>
        /// Built once during type initialization, so a duplicate key would make the collection
        /// initializer throw and the first use fail with TypeInitializationException. Exposing
        /// IReadOnlyDictionary leaves callers only lookups. Codes 63 and 67 share the same text, as
        /// do 64 and 68, so the message alone doesn't show which code occurred.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> ErrorCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "00", "Reception of Undefined Command" },
            { "01", "Command Parameter Error" },
            { "02", "Command Sequence Error" },
            { "03", "Out of Hardware Support Command" },
            { "04", "Command Data Error (\"DATA\" error in communication packet)" },
            { "05", "IC Card Contact Not Release" },
            { "10", "Card Jam" },
            { "11", "Electric shutter error" },
            { "12", "sensor error" },
            { "13", "Too Long-Card error" },
            { "14", "Too Short-Card error" },
            { "16", "Card was forcibly moved by external force" },
            { "20", "Read magnetic card error (CRC error)" },
            { "21", "Read magnetic card error" },
            { "22", "Write magnetic card error" },
            { "23", "Write magnetic card error( CRC error)" },
            { "24", "Blank tracks read error" },
            { "25", "Write verify error (Quality error)" },
            { "26", "Read error (No SS)" },
            { "27", "Read error (No ES)" },
            { "28", "Read error (LRC error)" },
            { "29", "Write Verify Error (Data discordance)" },
            { "30", "Device Power Down" },
            { "40", "Card is taken away when module try to capture the card" },
            { "41", "IC card contact error caused by magnet malfunction" },
            { "43", "Disable To Move Card To IC Card Position" },
            { "45", "The card was taken away artificially" },
            { "50", "Received Card Counter Overflow" },
            { "51", "Motor error" },
            { "54", "Move Anti-fishing hook failure" },
            { "55", "The anti-fishing hook is not released , and the current operation cannot be performed" },
            { "60", "Short Circuit of IC Card Power Supply" },
            { "61", "Activation of IC Card failure" },
            { "62", "Current Command Out Of IC Card Command Support" },
            { "63", "Transmission of IC card data error" },
            { "64", "Transmission of IC card data timeout" },
            { "65", "IC Card not activated" },
            { "66", "The current IC card does not support the command" },
            { "67", "Transmission of IC card data error" },
            { "68", "Transmission of IC card data timeout" },
            { "69", "CPU/SAM Non-Compliance To EMV Standard" },
            { "80", "Binary write card verification error, the track data are all 0" },
            { "81", "Binary write card verification error, Incorrect comparison of data on this track" },
            { "A0", "Stacker is empty" },
            { "A1", "Recycle bin is full" },
            { "B0", "The device is not reset" },
        };
    }
}
