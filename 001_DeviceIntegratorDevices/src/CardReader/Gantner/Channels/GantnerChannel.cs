namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels
{
    using System;
    using System.Threading.Tasks;
    using DeviceIntegrator.Devices.CardReader.Common;
    using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
    using Quaratro.Common.Logs;
    using NLog;

    /// <summary>
    /// Base for reader channels. Device operations are left to subclasses; locker number and end
    /// date work is passed on to the injected helpers.
    /// </summary>
    public abstract class GantnerChannel : IGantnerChannel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IEndDateSynchronizer _endDateSynchronizer;
        private readonly ILockerNumber _lockerNumber;
        
        //This is a workaround to allow the clild class to override the default impl.
        protected ISignalHelper _signalHelper;

        protected GantnerChannel(
                IEndDateSynchronizer endDateSynchronizer,
                ILockerNumber lockerNumber)
        {
            _endDateSynchronizer = endDateSynchronizer;
            _lockerNumber = lockerNumber;
        }

        /// <summary>
        /// Gets the auto scan interval in milliseconds
        /// </summary>
        public abstract System.Int32 AutoScanInterval { get; }

        /// <summary>
        /// Gets whether the channel is active or not
        /// </summary>
        public abstract Boolean IsActive { get; }

        /// <summary>
        /// Clears the last error code
        /// </summary>
        public abstract void ClearLastErrorCode();

        /// <summary>
        /// Closes the device handle
        /// </summary>
        public abstract void CloseDevice();

        /// <summary>
        /// Disables the auto scan feature
        /// </summary>
        public abstract void DisableAutoScan();

        /// <summary>
        /// Disposes the internal unmanaged resources
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Enables the auto scan feature
        /// </summary>
        public abstract void EnableAutoScan();

        /// <summary>
        /// Gets the unique card number of the card currently in field
        /// </summary>
        /// <returns>The formatted card UID</returns>
        public abstract String GetCardUniqueNumber();

        /// <summary>
        /// Gets the last error code
        /// </summary>
        /// <returns>The last error code</returns>
        public abstract String GetLastErrorCode();

        /// <summary>
        /// Gets the last error description
        /// </summary>
        /// <returns>The last error description</returns>
        public abstract String GetLastErrorDescription();

        /// <summary>
        /// Gets the locker information from the card
        /// </summary>
        /// <returns>Locker information value</returns>
        /// <remarks>
        /// This function can be called only in Generation 2 systems (all of them are Mifare cards).
        /// This parameter will not be available if either a Legic or a Mifare (EV1 or EV2) cash-only card is used.
        /// In this case the result will be null.
        /// </remarks>
        public abstract LockerInfo GetLockerInfo();

        /// <summary>
        /// Initializes the reader channel
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// Opens the device handle
        /// </summary>
        /// <returns><value>true</value></returns>
        /// <returns><value>false</value> if the device is not connected</returns>
        /// <remarks>
        /// NOTES:
        /// 1) Before starting the open operation, it cancels the scan if it is running.
        /// 2) It will log any errors and make them available to the GetLastError* methods
        /// </remarks>
        public abstract System.Boolean OpenDevice();

        /// <summary>
        /// Raised only through OnCardDetected, which subclasses call; the handler list is copied by
        /// the null-conditional invoke, so unsubscribing during raise is harmless.
        /// </summary>
        public event Action<ChannelCardDetectedEventArgs> CardDetected;

        /// <summary>
        /// This event is raised when a reader channel is opened
        /// </summary>
        public event Action Opened;

        public void ClearLockerNumber() => _lockerNumber.ClearLockerNumber();

        public string GetLockerNumber(string cardNumber) => _lockerNumber.GetLockerNumber(cardNumber);

        /// <summary>
        /// Reset device after card conflict (errors 95 or 130)
        /// <para></para>
        /// <returns><value>true</value></returns>
        /// <returns><value>false</value> if the device is not connected</returns>
        /// </summary>
        public abstract Boolean ResetDevice();

        /// <summary>
        /// Sets the aut scan interval in milliseconds
        /// </summary>
        public abstract void SetAutoScanInterval(System.Int32 interval);

        /// <summary>
        /// Writes the locker information to the card
        /// </summary>
        public abstract bool WriteLockerInfo(LockerInfo li);

        /// <summary>
        /// Fire and forget: returns before the device is signalled. Exceptions on the worker task
        /// are logged and never reach the caller. A subclass must set _signalHelper first; if it is
        /// null the resulting exception is only logged.
        /// </summary>
        public virtual void SignalAsync(params SignalParameter[] parameters)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    _signalHelper.SignalDeviceEx(parameters);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Exception occurred on sending signal to the device");
                }
            });
        }

        /// <summary>
        /// End date work is done entirely by the injected synchronizer; this class keeps no end
        /// date state.
        /// </summary>
        public void SynchronizeEndDate(string cardNumber, DateTime startDate, DateTime endDate) => _endDateSynchronizer.SynchronizeEndDate(cardNumber, startDate, endDate);
        
        public void WriteEndDate(DateTime endDate) => _endDateSynchronizer.WriteEndDate(endDate);

        /// <summary>
        /// eventArgs may be null: the log uses null-conditional access and the event is still
        /// raised with null.
        /// </summary>
        protected void OnCardDetected(ChannelCardDetectedEventArgs eventArgs)
        {
            // Logs only the two card numbers, not the whole event args.
            Logger.Debug("Card detected {0}", new { CardMemberNumber = eventArgs?.CardMemberNumber, CardUniqueNumber = eventArgs?.CardUniqueNumber }.Dump());
            CardDetected?.Invoke(eventArgs);
        }

        protected void OnOpened()
        {
            Logger.Debug("Channel opened");
            // Raised synchronously on the subclass's calling thread, so a slow handler delays the
            // open.
            Opened?.Invoke();
        }
    }
}
