using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    /// <summary>The sample data selects no ticket printer.</summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class TicketPrinterNotSelectedTests
    {
        private readonly RunningProgram _program;

        public TicketPrinterNotSelectedTests(RunningProgram program) => _program = program;

        [Fact]
        public async Task PrintTicket_WithNoTicketPrinterSelected_IsDeviceNotConnected()
        {
            await using var nh = await HubClient.Open(_program);
            await using var tph = await HubClient.Open(_program, "/ticketPrinterHub");
            var ticket = new { EventName = "Yoga", Number = 1 };
            var answer = await nh.Call("DoPrintTicket", "sendPrintTicketResult", ticket);
            var error = await Assert.ThrowsAsync<HubException>(() => tph.Connection.InvokeAsync("PrintTicket", ticket));

            var notConnected = ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.DeviceNotConnected);
            Assert.False(answer.GetProperty("Status").GetBoolean());
            Assert.Equal(notConnected, answer.GetProperty("FailureReason").GetString());
            Assert.EndsWith(notConnected, error.Message);
        }
    }

    [Collection(GateDownCollection.Name)]
    public sealed class AccessServerDownTests
    {
        private readonly GateDownProgram _program;

        public AccessServerDownTests(GateDownProgram program) => _program = program;

        [Fact]
        public async Task GateAndLockers_WithTheAccessServerDown_AnswerTheirErrors()
        {
            await using var nh = await HubClient.Open(_program);
            var gate = await nh.Call("DoManageGate", "sendManageGateResult", new { Gate = "Turnstile 1", Action = 0 });
            var lockers = await nh.Call("DoGetUsedLockers", "sendGetUsedLockersResult");

            Assert.False(gate.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.AccessServer, ErrorCodeEnum.DeviceNotAvailable), gate.GetProperty("FailureReason").GetString());
            // The locker manager wraps the communication failure in its device exception.
            Assert.False(lockers.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown), lockers.GetProperty("FailureReason").GetString());
        }
    }
}
