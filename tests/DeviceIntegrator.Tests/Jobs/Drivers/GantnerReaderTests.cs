using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    [Collection(GantnerReaderCollection.Name)]
    public sealed class GantnerReaderTests
    {
        private readonly GantnerReaderProgram _program;

        /// <summary>
        /// The fixture is shared, so service state such as Locker, AnswerWrites and Received
        /// carries over between tests.
        /// </summary>
        public GantnerReaderTests(GantnerReaderProgram program) => _program = program;

        [Fact]
        public async Task CardOnTheGantnerReader_IsPushedWithItsLocker_AndTheCardJobsGoThroughDirectConnect()
        {
            var service = _program.Service;
            await using var nh = await HubClient.Open(_program);
            var scan = nh.Listen("sendCardScanResult");
            // Listen is set up before the card is placed so the push cannot be missed.
            service.PlaceCard("04A1B2C3");
            var card = await scan.WaitAsync(TimeSpan.FromSeconds(20));
            var locker = await nh.Call("DoGetLockerNumber", "sendGetLockerNumberResult", new { CardNumber = "04A1B2C3" });
            var write = await nh.Call("DoWriteUserCardDate", "sendWriteUserCardDateResult",
                new { CardNumber = "04A1B2C3", StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) });
            // Read before the clear call below replaces Locker.
            var expiry = service.Locker["ExpiryDate"].GetValue<DateTime>();
            var clear = await nh.Call("DoClearLockerNumber", "sendClearLockerNumberResult");
            // A successful scan is signalled by a beep and the green light, with no answer.
            service.Received.Clear();
            // Sent without waiting for a reply, because none comes; the loop below watches the
            // received captions instead.
            await nh.Connection.SendCoreAsync("DoAferCardScan", new object[] { new { IsSuccess = true } });
            var deadline = DateTime.UtcNow.AddSeconds(10);
            // Polls every 200 ms for up to 10 s. A failure lists what did arrive.
            while (!(service.Received.Contains("CR_SetBeepOnRequest1") && service.Received.Contains("CR_SetGreenLEDOnRequest1")))
            {
                Assert.True(DateTime.UtcNow < deadline, "No signal after the scan:\n" + string.Join("\n", service.Received));
                await Task.Delay(200);
            }

            // The card is pushed with the locker number (17) read from the card.
            Assert.Equal("04A1B2C3", card.GetProperty("cardUniquenNumber").GetString());
            // 17 is LockerOneNumber in the service's initial Locker.
            Assert.Equal("17", card.GetProperty("cardNumber").GetString());
            Assert.True(locker.GetProperty("Status").GetBoolean());
            Assert.Equal("17", locker.GetProperty("TagValue").GetString());
            Assert.True(write.GetProperty("Status").GetBoolean());
            // The written expiry is the EndDate sent, not the StartDate.
            Assert.Equal(new DateTime(2025, 12, 31), expiry);
            Assert.True(clear.GetProperty("Status").GetBoolean());
            Assert.False(service.Locker["LockerOneInUse"].GetValue<bool>());
        }

        [Fact]
        public async Task WriteWithNoResponse_AfterASuccessfulWrite_AnswersFailure()
        {
            var service = _program.Service;
            await using var nh = await HubClient.Open(_program);
            var dates = new { CardNumber = "04A1B2C3", StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) };
            var written = await nh.Call("DoWriteUserCardDate", "sendWriteUserCardDateResult", dates);
            // Restored in finally, because the other tests on this shared service expect writes to
            // be answered.
            service.AnswerWrites = false;
            try
            {
                var unanswered = await nh.Call("DoWriteUserCardDate", "sendWriteUserCardDateResult", dates);

                Assert.True(written.GetProperty("Status").GetBoolean());
                Assert.False(unanswered.GetProperty("Status").GetBoolean());
            }
            finally
            {
                service.AnswerWrites = true;
            }
        }
    }
}
