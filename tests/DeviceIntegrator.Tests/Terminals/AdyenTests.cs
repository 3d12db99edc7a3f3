using System;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Login;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment;
using DeviceIntegrator.Infrastructure.Devices;
using Newtonsoft.Json;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class AdyenTests
    {
        [Theory]
        [InlineData("{\"PaymentResponse\":{}}", typeof(PaymentResponseMessage))]
        [InlineData("{\"LoginResponse\":{}}", typeof(LoginResponseMessage))]
        [InlineData("{\"EventNotification\":{}}", typeof(EventNotificationResponseMessage))]
        public void Reply_IsReadAsTheMessageItsMarkerNames(string json, Type expected)
        {
            Assert.IsType(expected, JsonConvert.DeserializeObject<AdyenMessage>(json));
        }

        [Fact]
        public void UnknownReply_IsRejected()
        {
            Assert.Throws<NotImplementedException>(() => JsonConvert.DeserializeObject<AdyenMessage>("{\"Other\":{}}"));
        }

        [Fact]
        public void SelectedByName_IsCreated_AndItsLoginFails_WhenNoTerminalServiceListens()
        {
            var container = TerminalHost.Start("AdyenTransactionTerminal", ("Terminal.Adyen.BaseUrl", "http://127.0.0.1:1/"));

            var terminal = container.GetInstance<IDeviceFactory>().Create<ITransactionTerminal>("AdyenTransactionTerminal");
            Assert.IsType<AdyenTransactionTerminal>(terminal);
            Assert.ThrowsAny<Exception>(() => terminal.Initialize());
        }
    }
}
