using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Station
{
    /// <summary>
    /// Lockers, card printer, signature pad and document scanner, on the virtual devices PosWeb selects.
    /// </summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class DeviceJobTests
    {
        private readonly RunningProgram _program;

        public DeviceJobTests(RunningProgram program) => _program = program;

        [Fact]
        public async Task Lockers_AssignedCardIsListedAndFound_UntilDetached()
        {
            // A random locker id keeps reruns apart from assignments left in the shared program.
            var lockerId = Random.Shared.NextInt64(100000, 999999);
            // The card number is derived from the locker id, so 123456 gives "864192".
            var card = (lockerId * 7).ToString();
            var assignment = new { CardNumber = card, LockerId = lockerId, UserId = 5L, UserFirstName = "Anna", UserLastName = "Nowak", LockerNumber = "Station-" + lockerId };
            await using var client = await HubClient.Open(_program);

            Assert.True((await client.Call("DoAssignCard", "sendAssignCardResult", assignment)).GetProperty("Status").GetBoolean());

            var info = await client.Call("DoGetLockerInfo", "sendGetLockerInfoResult", "Station-" + lockerId);
            var locker = info.GetProperty("LockerDto");
            Assert.Equal(card, locker.GetProperty("CardNumber").GetString());
            Assert.Equal(lockerId, locker.GetProperty("LockerId").GetInt64());
            // The answer's UserId equals the card number's value, not the 5 that was sent.
            Assert.Equal(lockerId * 7, locker.GetProperty("UserId").GetInt64());
            Assert.Contains(await UsedLockers(client), x => x.GetProperty("LockerId").GetInt64() == lockerId && x.GetProperty("CardNumber").GetString() == card);

            Assert.True((await client.Call("DoDetachCard", "sendDetachCardResult", assignment)).GetProperty("Status").GetBoolean());

            // After detaching, the locker drops out of the used list, and its info still succeeds
            // with a null LockerDto.
            Assert.DoesNotContain(await UsedLockers(client), x => x.GetProperty("LockerId").GetInt64() == lockerId);
            info = await client.Call("DoGetLockerInfo", "sendGetLockerInfoResult", "Station-" + lockerId);
            Assert.True(info.GetProperty("Status").GetBoolean());
            Assert.Equal(JsonValueKind.Null, info.GetProperty("LockerDto").ValueKind);
        }

        private static async Task<JsonElement[]> UsedLockers(HubClient client)
        {
            var answer = await client.Call("DoGetUsedLockers", "sendGetUsedLockersResult");
            Assert.True(answer.GetProperty("Status").GetBoolean());
            return answer.GetProperty("Lockers").EnumerateArray().ToArray();
        }

        [Fact]
        public async Task DoPrintCard_PrintsOnTheVirtualZebra()
        {
            await using var client = await HubClient.Open(_program);
            var answer = await client.Call("DoPrintCard", "sendPrintCardResult",
                new { ClubName = "Station club", UserId = 1001L, UserFirstName = "Anna", UserLastName = "Nowak", CardNumber = "70001", UserBirthDate = new DateTime(1985, 1, 1) });

            Assert.True(answer.GetProperty("Status").GetBoolean(), answer.ToString());
        }

        [Fact]
        public async Task SignaturePad_ChecksShowsAndClosesTheForm_AndRelaysTheSignature()
        {
            await using var client = await HubClient.Open(_program);
            var check = await client.Call("DoCheckSignatureReader", "sendCheckSignatureReaderResult");
            Assert.True(check.GetProperty("Status").GetBoolean());
            Assert.True(check.GetProperty("Connected").GetBoolean());
            Assert.True((await client.Call("DoShowSignatureForm", "sendShowSignatureFormResult", new { CustomDisplayText = "Sign here" })).GetProperty("Status").GetBoolean());
            Assert.True((await client.Call("DoCloseSignatureForm", "sendCloseSignatureFormResult")).GetProperty("Status").GetBoolean());

            // The bytes are arbitrary; they travel as base64 in JSON and must come back unchanged.
            var signature = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            var relayed = await client.Call("SendSignature", "sendSignature", new { Signature = signature });
            Assert.Equal(signature, relayed.GetProperty("Signature").GetBytesFromBase64());
        }

        [Fact]
        public async Task DocumentScanner_IsConnected_AndTheVirtualScanAnswersNoFailure()
        {
            await using var client = await HubClient.Open(_program);
            var check = await client.Call("DoCheckDocumentScanner", "sendCheckDocumentScannerResult");
            Assert.True(check.GetProperty("Status").GetBoolean());
            Assert.True(check.GetProperty("Connected").GetBoolean());

            // The virtual scanner scans nothing; a failure would come on sendDocumentScanResult.
            var failure = client.Listen("sendDocumentScanResult");
            // SendCoreAsync does not wait for the hub method to finish, so the two-second delay is
            // what gives a failure time to arrive.
            await client.Connection.SendCoreAsync("DoDocumentScan", Array.Empty<object>());
            await Task.Delay(2000);
            Assert.False(failure.IsCompleted);
        }

        [Theory]
        [InlineData("DoPrintCard", "sendPrintCardResult", ErrorPrefixEnum.CardPrinter, ErrorCodeEnum.InvalidArgument)]
        [InlineData("DoAssignCard", "sendAssignCardResult", ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown)]
        [InlineData("DoDetachCard", "sendDetachCardResult", ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown)]
        public async Task AMissingArgument_IsAnsweredWithTheDevicesErrorCode(string method, string answerEvent, ErrorPrefixEnum prefix, ErrorCodeEnum code)
        {
            await using var client = await HubClient.Open(_program);
            // Wrapping null in an array sends a single null argument; a bare null would be taken
            // as the params array itself, and no argument would be sent.
            var answer = await client.Call(method, answerEvent, new object[] { null });

            Assert.False(answer.GetProperty("Status").GetBoolean());
            // The expected code is built from the device's prefix: the card printer answers
            // InvalidArgument, the locker manager answers Unknown.
            Assert.Equal(ErrorCodes.CreateErrorCode(prefix, code), answer.GetProperty("FailureReason").GetString());
        }
    }
}
