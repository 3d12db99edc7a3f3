/*
 * Do-nothing end-date synchronizer: it always reports itself usable and ignores the card reader it
 * is given and every synchronize or write request.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader
{
    public class DummyEndDateSynchronizer : IEndDateSynchronizer
    {
        public bool CanBeUsed()
        {
            return true;
        }

        public void SetCardReader(ICardReader cardReader)
        {

        }

        public void SynchronizeEndDate(string cardNumber, DateTime startDate, DateTime endDate)
        {
      
        }

        public void WriteEndDate(DateTime expiryDate)
        {
        }
    }
}
