/*
 * Filters out repeated scans of the same card within a timeout, using an injected UTC clock. Only
 * the last accepted card number and its scan time are kept, so alternating between two cards never
 * counts as duplication: A, then B, then A gives three accepted scans.
 */
using DeviceIntegrator.Infrastructure.Wrappers;
using System;

namespace DeviceIntegrator.Devices.CardReader
{
    /// <summary>
    /// Detects duplicated card scans and helps to ignore them
    /// </summary>
    public sealed class DuplicatedCardScanDetector
    {
        private readonly ITime _time;
        private readonly TimeSpan _cardRescanTimeout;

        private string _lastCardNumber;
        private DateTime _lastScanTime;

        private DateTime Now => _time.NowUtc();

        public DuplicatedCardScanDetector(ITime time, TimeSpan cardRescanTimeout)
        {
            _time = time;
            _cardRescanTimeout = cardRescanTimeout;

            Clear();
        }

        /// <summary>
        /// Given current time information checks if the scan is duplicated
        /// </summary>
        public bool IsDuplicatedCardScan(string cardNumber)
        {
            // Example: with a 5 s timeout and "AB" accepted at 10:00:00, "ab" at 10:00:03 is a
            // duplicate, but "ab" at 10:00:05 is not. Duplicates do not refresh the stored time,
            // so the window always runs from the last accepted scan.
            if (string.Equals(cardNumber, _lastCardNumber, StringComparison.OrdinalIgnoreCase)
                && Now - _lastScanTime < _cardRescanTimeout)
            {
                return true;
            }

            Store(cardNumber);
            return false;
        }

        private void Store(string lastCardNumber)
        {
            _lastCardNumber = lastCardNumber;
            _lastScanTime = Now;
        }

        public void Clear()
        {
            _lastCardNumber = null;
            _lastScanTime = default(DateTime);
        }
    }
}
