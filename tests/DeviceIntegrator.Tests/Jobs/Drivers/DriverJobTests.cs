/*
 * Drives device jobs of the running program end to end: each test opens SignalR connections
 * through HubClient, calls a job and checks both the answer and what the processes around the
 * program saw, such as print files in the print folder, gate and locker state on the GateService
 * endpoint, card and finger data fed through the PocketKey and serial inputs, a document file, and
 * receipt numbers. All tests share one DriversProgram fixture through DriversCollection, so state
 * one test leaves, such as a held locker, the card on the reader or a document file, is seen by
 * the next; the tests that change the reader's card or the document file put them back in finally
 * blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.AccessServer;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.Lockers.AccessServer;
using DeviceIntegrator.Tests.Host;
using DeviceIntegrator.Tests.Jobs.Receipt;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    /// <summary>
    /// Ticket printing, gates, lockers, the PocketKey and Benefit readers, the document scanner and the
    /// FiscalWire receipt printer through the running program and the stand-ins DriversProgram starts.
    /// </summary>
    [Collection(DriversCollection.Name)]
    public sealed class DriverJobTests
    {
        private readonly DriversProgram _program;

        public DriverJobTests(DriversProgram program) => _program = program;

        /// <summary>
        /// One ticket shape serves both hubs, so only the event name differs; Printed finds a print
        /// by that name, so each test must print under a name no other test uses.
        /// </summary>
        private static object Ticket(string eventName) => new
        {
            EventName = eventName, Number = 7, ClubZone = "Zone A", User = "Anna Nowak", UserNumber = "M1001",
            Employee = "Jan", StartDate = new DateTime(2025, 5, 1, 18, 30, 0),
        };

        /// <summary>The ticket data of the print of that event in the print folder.</summary>
        private static JsonElement Printed(string eventName) =>
            Directory.GetFiles(DriversProgram.PrintFolder).Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement)
                .Single(d => d.GetProperty("Data").GetProperty("TicketData").GetProperty("EventName").GetString() == eventName);

        [Fact]
        public async Task PrintTicket_ThroughBothHubs_PrintsTheTicketDataWithTicketRdlc()
        {
            // The same job is reached through two hubs: on the notification hub the answer comes
            // back as a client event, on the ticket printer hub as the end of the invocation.
            await using var nh = await HubClient.Open(_program);
            await using var tph = await HubClient.Open(_program, "/ticketPrinterHub");
            var answer = await nh.Call("DoPrintTicket", "sendPrintTicketResult", Ticket("Yoga NH"));
            // Returns once the job is done; a failure comes back as a HubException, as the next
            // test shows.
            await tph.Connection.InvokeAsync("PrintTicket", Ticket("Yoga TPH"));

            Assert.True(answer.GetProperty("Status").GetBoolean());
            // Single fails when the print folder holds no print, or more than one, for an event
            // name.
            foreach (var eventName in new[] { "Yoga NH", "Yoga TPH" })
            {
                var print = Printed(eventName);
                // The Report field names the report template the print used.
                Assert.Equal("Ticket.rdlc", print.GetProperty("Report").GetString());
                var data = print.GetProperty("Data").GetProperty("TicketData");
                Assert.Equal(7, data.GetProperty("Number").GetInt32());
                Assert.Equal("Anna Nowak", data.GetProperty("User").GetString());
                Assert.Equal("M1001", data.GetProperty("UserNumber").GetString());
                Assert.Equal(new DateTime(2025, 5, 1, 18, 30, 0), data.GetProperty("StartDate").GetDateTime());
            }
        }

        /// <summary>
        /// A whitespace-only and an empty event name are both rejected: the notification hub
        /// answers Status false, the ticket printer hub throws.
        /// </summary>
        [Fact]
        public async Task TicketWithoutEventName_IsAnErrorOnBothHubs_AndNotPrinted()
        {
            await using var nh = await HubClient.Open(_program);
            await using var tph = await HubClient.Open(_program, "/ticketPrinterHub");
            var answer = await nh.Call("DoPrintTicket", "sendPrintTicketResult", Ticket(" "));
            var error = await Assert.ThrowsAsync<HubException>(() => tph.Connection.InvokeAsync("PrintTicket", Ticket("")));

            Assert.False(answer.GetProperty("Status").GetBoolean());
            // The same fault is reported differently on the two hubs: the Unknown code here, code
            // "1" under the same prefix in the exception.
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.Unknown), answer.GetProperty("FailureReason").GetString());
            // The code is the tail of the exception message, so only the end is compared.
            Assert.EndsWith(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, "1"), error.Message);
        }

        /// <summary>
        /// Action 0 opens the gate and 3 closes it, as the gate state read after each call shows.
        /// </summary>
        [Fact]
        public async Task ManageGate_OpensAndClosesTheGateOnTheAccessServer()
        {
            await using var nh = await HubClient.Open(_program);
            var open = await nh.Call("DoManageGate", "sendManageGateResult", new { Gate = "Turnstile 1", Action = 0 });
            // The gate state is read from the GateService endpoint between the two calls, so each
            // check sees the gate right after its own job.
            var opened = (await HubClient.Get(DriversProgram.GateUrl + "/stub/state")).GetProperty("gates").EnumerateArray().Single(g => g.GetProperty("name").GetString() == "Turnstile 1");
            var close = await nh.Call("DoManageGate", "sendManageGateResult", new { Gate = "Turnstile 1", Action = 3 });
            var closed = (await HubClient.Get(DriversProgram.GateUrl + "/stub/state")).GetProperty("gates").EnumerateArray().Single(g => g.GetProperty("name").GetString() == "Turnstile 1");

            Assert.True(open.GetProperty("Status").GetBoolean());
            Assert.Equal("Turnstile 1", open.GetProperty("Gate").GetString());
            Assert.True(opened.GetProperty("open").GetBoolean());
            // The answer carries the action by name, so 3 comes back as "Close".
            Assert.Equal("Close", close.GetProperty("Action").GetString());
            Assert.False(closed.GetProperty("open").GetBoolean());
        }

        /// <summary>
        /// The steps run in order: assign, list, detach, list again, then a lookup by number, and
        /// each list must reflect the step before it.
        /// </summary>
        [Fact]
        public async Task Lockers_AssignListAndDetachOnTheAccessServer()
        {
            await using var nh = await HubClient.Open(_program);
            var locker = new { CardNumber = "C-501", LockerId = 501L, UserId = 42L, LockerNumber = "501", UserFirstName = "Anna", UserLastName = "Nowak" };
            var assign = await nh.Call("DoAssignCard", "sendAssignCardResult", locker);
            var used = await nh.Call("DoGetUsedLockers", "sendGetUsedLockersResult");
            var detach = await nh.Call("DoDetachCard", "sendDetachCardResult", locker);
            var usedAfter = await nh.Call("DoGetUsedLockers", "sendGetUsedLockersResult");
            var info = await nh.Call("DoGetLockerInfo", "sendGetLockerInfoResult", "501");

            Assert.True(assign.GetProperty("Status").GetBoolean());
            // Single also fails if the locker shows up twice in the list.
            var held = used.GetProperty("Lockers").EnumerateArray().Single(l => l.GetProperty("LockerId").GetInt64() == 501);
            Assert.Equal("C-501", held.GetProperty("CardNumber").GetString());
            Assert.Equal(42, held.GetProperty("UserId").GetInt64());
            Assert.True(detach.GetProperty("Status").GetBoolean());
            Assert.DoesNotContain(usedAfter.GetProperty("Lockers").EnumerateArray(), l => l.GetProperty("LockerId").GetInt64() == 501);
            // This locker manager has no lookup by number: the job answers an error.
            Assert.False(info.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown), info.GetProperty("FailureReason").GetString());
        }

        /// <summary>
        /// Settings for building the locker manager directly, outside the program, with the address
        /// as the only value the test sets.
        /// </summary>
        private sealed record AccessServerSettings(string Address) : IAccessServerSettings
        {
            public string SelectedAccessServer => "";
            public string FingerprintEnrollmentDeviceId => "";
        }

        [Fact]
        public void AccessServerLockerManager_WithItsAddress_Initializes()
        {
            // Points the manager at the same GateService process the program uses and expects
            // Initialize to report success.
            Assert.True(new AccessServerLockerManager(new AccessServerSettings(DriversProgram.GateUrl + "/GateService.svc")).Initialize());
        }

        [Fact]
        public async Task PocketKey_StoresTheFingerOnTheCard_AndClearsIt()
        {
            await using var nh = await HubClient.Open(_program);
            // The finger command sets the template the reader hands over; save and clear then act
            // on the card already on the reader, 04A1B2C3, which the other PocketKey tests put
            // back in their finally blocks.
            _program.PocketKey("finger 0A0B0C0D0E");
            var saved = await nh.Call("DoSaveFingerprintOnCard", "sendSaveFingerprintOnCardResult");
            var cleared = await nh.Call("DoClearFingerprintOnCard", "sendClearFingerprintOnCardResult");

            // The card number is the UID 04A1B2C3 read as a little-endian Int32; the payload holds the UID and the template.
            var cardNumber = BitConverter.ToInt32(Convert.FromHexString("04A1B2C3")).ToString();
            Assert.True(saved.GetProperty("IsSuccess").GetBoolean());
            // Worked number: the bytes 04 A1 B2 C3 read little-endian give 0xC3B2A104, whose top
            // bit is set, so the Int32 is -1011703548.
            Assert.Equal(cardNumber, saved.GetProperty("CardNumber").GetString());
            // Compared as bytes after Base64 decoding: a 04 byte, the four UID bytes, then the
            // five template bytes given with the finger command.
            Assert.Equal(Convert.FromHexString("0404A1B2C30A0B0C0D0E"), saved.GetProperty("Fingerprint").GetBytesFromBase64());
            Assert.True(cleared.GetProperty("IsSuccess").GetBoolean());
            Assert.Equal(cardNumber, cleared.GetProperty("CardNumber").GetString());
        }

        [Fact]
        public async Task PocketKey_WithASevenByteCard_AnswersItsWholeNumber_OnSaveAndClear()
        {
            await using var nh = await HubClient.Open(_program);
            try
            {
                // The card is put on again each second until its scan shows the station reads the reader (it may be reconnecting).
                for (var i = 0; i < 20; i++)
                {
                    // A new listener is set before each put-on, so a scan arriving at once is not
                    // missed.
                    var scan = nh.Listen("sendCardScanResult");
                    _program.PocketKey("card 04A1B2C3D4E5F6");
                    // Only a scan of the seven-byte UID ends the loop; a timeout or a scan of
                    // another card tries again, and after 20 tries the test goes on and fails on
                    // its assertions.
                    if (await Task.WhenAny(scan, Task.Delay(1000)) == scan && (await scan).GetProperty("CardNumber").GetString() == "04A1B2C3D4E5F6")
                        break;
                }
                _program.PocketKey("finger 0A0B");
                var saved = await nh.Call("DoSaveFingerprintOnCard", "sendSaveFingerprintOnCardResult");
                var cleared = await nh.Call("DoClearFingerprintOnCard", "sendClearFingerprintOnCardResult");

                // The whole UID read little-endian and signed, as the four-byte UID above is read as an Int32.
                var cardNumber = new BigInteger(Convert.FromHexString("04A1B2C3D4E5F6")).ToString();
                // The top byte F6 has its high bit set, so BigInteger reads the seven bytes as a
                // negative number, just as the four-byte UID gives a negative Int32.
                Assert.Equal((cardNumber, cardNumber), (saved.GetProperty("CardNumber").GetString(), cleared.GetProperty("CardNumber").GetString()));
            }
            finally
            {
                // Puts back the four-byte card the other PocketKey tests expect on the reader.
                _program.PocketKey("card 04A1B2C3");
            }
        }

        [Fact]
        public async Task PocketKeyWithNoCard_AnswersFailureWithoutCardNumber()
        {
            await using var nh = await HubClient.Open(_program);
            // With the card taken off, the save must fail while a finger is still available.
            _program.PocketKey("remove");
            _program.PocketKey("finger 0A0B0C0D0E");
            try
            {
                var saved = await nh.Call("DoSaveFingerprintOnCard", "sendSaveFingerprintOnCardResult");
                Assert.False(saved.GetProperty("IsSuccess").GetBoolean());
                // CardNumber must be present and JSON null; GetProperty throws if the property is
                // missing altogether.
                Assert.Equal(JsonValueKind.Null, saved.GetProperty("CardNumber").ValueKind);
            }
            finally
            {
                _program.PocketKey("card 04A1B2C3");
            }
        }

        [Fact]
        public async Task PocketKeyReader_ThatClosedTheConnection_StillPushesTheNextScan()
        {
            await using var nh = await HubClient.Open(_program);
            // The listener is set before the reader drops the connection, so the first scan after
            // the station is back is caught.
            var scan = nh.Listen("sendCardScanResult");
            _program.PocketKey("drop");
            // The card is put on again each second until the station is back on the reader.
            for (var i = 0; i < 20 && !scan.IsCompleted; i++)
            {
                // A card put on while the station is still reconnecting may go unseen, so it is
                // put on again each round, for up to about twenty seconds.
                _program.PocketKey("card 04A1B2C3");
                await Task.WhenAny(scan, Task.Delay(1000));
            }

            Assert.True(scan.IsCompleted, "No card scan after the reader closed the connection");
            Assert.Equal("04A1B2C3", (await scan).GetProperty("CardNumber").GetString());
        }

        [Fact]
        public async Task LockerHeldByAnotherCard_IsAnsweredAsTheLockerManagersError()
        {
            await using var nh = await HubClient.Open(_program);
            // Both requests name locker 601 with different cards and users; the second must fail
            // while the first still holds the locker.
            var first = await nh.Call("DoAssignCard", "sendAssignCardResult", new { CardNumber = "C-601", LockerId = 601L, UserId = 1L, LockerNumber = "601" });
            var second = await nh.Call("DoAssignCard", "sendAssignCardResult", new { CardNumber = "C-602", LockerId = 601L, UserId = 2L, LockerNumber = "601" });
            var used = await nh.Call("DoGetUsedLockers", "sendGetUsedLockersResult");

            Assert.True(first.GetProperty("Status").GetBoolean());
            Assert.False(second.GetProperty("Status").GetBoolean());
            // The access server's fault is wrapped as a device error, so it is not "device not available".
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown), second.GetProperty("FailureReason").GetString());
            // The list still shows the first card on locker 601, so the failed assignment changed
            // nothing.
            Assert.Equal("C-601", used.GetProperty("Lockers").EnumerateArray().Single(l => l.GetProperty("LockerId").GetInt64() == 601).GetProperty("CardNumber").GetString());
        }

        [Fact]
        public async Task BenefitCardOnTheSerialPort_IsPushedToTheClient()
        {
            await using var nh = await HubClient.Open(_program);
            var scan = nh.Listen("sendBenefitCardScanResult");
            // The answer's CardNumber is the first semicolon-separated field of this line.
            _program.Serial("benefit 12345678901;Jan Kowalski;2025-01-01;Gym;T1;S1");
            // WaitAsync makes a missing push fail after 20 seconds instead of hanging the test.
            Assert.Equal("12345678901", (await scan.WaitAsync(TimeSpan.FromSeconds(20))).GetProperty("CardNumber").GetString());
        }

        [Fact]
        public async Task DocumentScan_AnswersTheDocumentOnTheReader()
        {
            // The reader answers with the content of this file, so the answer must carry its first
            // name, last name and document number.
            File.WriteAllText(DriversProgram.Document, "{\n  \"HasFirstPageData\": true,\n  \"FirstName\": \"Anna\",\n  \"LastName\": \"Nowak\",\n  \"DocumentNumber\": \"ABC123456\"\n}");
            try
            {
                await using var nh = await HubClient.Open(_program);
                var answer = await nh.Call("DoDocumentScan", "sendScanDocumentResult");

                // The whole answer is the failure message, so a failed scan shows why.
                Assert.True(answer.GetProperty("Success").GetBoolean(), answer.ToString());
                var data = answer.GetProperty("Data");
                Assert.Equal(("Anna", "Nowak", "ABC123456"), (data.GetProperty("FirstName").GetString(), data.GetProperty("LastName").GetString(), data.GetProperty("DocumentNumber").GetString()));
            }
            finally
            {
                // Removed so a later scan test starts with no document in place.
                File.Delete(DriversProgram.Document);
            }
        }

        [Fact]
        public async Task DocumentScan_WhoseReaderGetsNoDocumentIn15Seconds_FailsAndStopsTheReadersProgram()
        {
            // Matches by process name prefix, so any DocumentScanner process counts, including one
            // not started by this run.
            static Process[] Scanners() => Process.GetProcesses().Where(p => p.ProcessName.StartsWith("DocumentScanner")).ToArray();
            // A pipe that nobody writes: the reader's program waits on it as on a document never laid on it.
            Process.Start("mkfifo", DriversProgram.Document).WaitForExit();
            try
            {
                await using var nh = await HubClient.Open(_program);
                // The listener is set before the send so the answer cannot arrive unseen;
                // SendAsync returns without waiting for the job.
                var answer = nh.Listen("sendScanDocumentResult");
                await nh.Connection.SendAsync("DoDocumentScan");

                // Waits up to 60 seconds, well beyond the 15 seconds the reader is given, for the
                // failing answer.
                Assert.False((await answer.WaitAsync(TimeSpan.FromSeconds(60))).GetProperty("Success").GetBoolean());
                // Once the answer is in, no DocumentScanner process may remain after five seconds.
                Assert.True(SpinWait.SpinUntil(() => !Scanners().Any(), 5000));
            }
            finally
            {
                // Kills any reader process still waiting and removes the pipe, so later document
                // tests do not block on it.
                foreach (var scanner in Scanners())
                    scanner.Kill();
                File.Delete(DriversProgram.Document);
            }
        }

        [Fact]
        public async Task PrintReceipt_IsPrintedAndNumberedByTheFiscalWireProgram()
        {
            await using var nh = await HubClient.Open(_program);
            // A new GUID in each transaction id keeps the two sales distinct from each other and
            // from other runs.
            var first = await nh.Call("DoPrintReceipt", "sendPrintReceiptResult", ReceiptJobsTests.Sale("FiscalWire-" + Guid.NewGuid().ToString("N")));
            var second = await nh.Call("DoPrintReceipt", "sendPrintReceiptResult", ReceiptJobsTests.Sale("FiscalWire-" + Guid.NewGuid().ToString("N")));

            Assert.True(first.GetProperty("Status").GetBoolean(), first.ToString());
            Assert.Equal("DT0001", first.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());
            // Receipt numbers come back as strings holding decimal integers; the second must be
            // exactly one above the first.
            Assert.Equal(int.Parse(first.GetProperty("DeviceResult").GetProperty("ReceiptNumber").GetString()) + 1,
                int.Parse(second.GetProperty("DeviceResult").GetProperty("ReceiptNumber").GetString()));
        }

        [Fact]
        public async Task CloseFiscalDay_PrintsTheDailyZReportOnTheFiscalWireProgram()
        {
            await using var nh = await HubClient.Open(_program);
            // A day close with an empty Lines array.
            var day = await nh.Call("DoCloseFiscalDay", "sendCloseFiscalDayResult", new { TransactionId = "FiscalWire-day", TillName = "Till 1", Cashier = "Anna", Lines = Array.Empty<object>() });

            // The program's output is added to the message, so a failed close shows the program's
            // log with it.
            Assert.True(day.GetProperty("Status").GetBoolean(), day + "\n" + _program.Output);
        }
    }
}
