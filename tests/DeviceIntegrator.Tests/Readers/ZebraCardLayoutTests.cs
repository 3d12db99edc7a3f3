using System;
using System.IO;
using System.Linq;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.Zebra;
using DeviceIntegrator.Infrastructure.Wrappers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DeviceIntegrator.Tests.Readers
{
    public class ZebraCardLayoutTests : IDisposable
    {
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "di-zebra-tests-" + Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(Dir))
                Directory.Delete(Dir, true);
        }

        [Theory]
        [InlineData("card", PrintCardStatus.OK)]
        [InlineData("card.rdlc", PrintCardStatus.OK)]
        [InlineData("card.RDLC", PrintCardStatus.Error)]
        public void Card_IsLaidOutFromTheRdlcTemplate_WithClubUserAndAUserNumberBarcode(string template, PrintCardStatus expected)
        {
            var prints = Path.Combine(Dir, "prints-" + template);
            Directory.CreateDirectory(prints);
            File.WriteAllText(Path.Combine(Dir, "card.rdlc"), "<Report/>");
            var printer = new ZebraPrinter(new Templates(), null, new CardSettings(template), new Printers(), new RdlcPrintManager(new PrintSettings(prints)));

            var status = printer.PrintCard(new CardClub { Name = "Fit Club" }, new CardUser { UserNumber = "000123", Image = new byte[] { 1 } });

            Assert.Equal(expected, status);
            var files = Directory.GetFiles(prints, "Zebra ZXP-*.json");
            if (expected != PrintCardStatus.OK)
            {
                Assert.Empty(files);
                return;
            }
            var json = JObject.Parse(File.ReadAllText(files.Single()));
            var barcode = Convert.FromBase64String((string)json["Data"]["CardUser"]["Barcode"]);
            Assert.Equal(("card.rdlc", 1, "Fit Club", "000123", "PNG"),
                ((string)json["Report"], (int)json["Copies"], (string)json["Data"]["CardClub"]["Name"], (string)json["Data"]["CardUser"]["UserNumber"],
                    System.Text.Encoding.ASCII.GetString(barcode, 1, 3)));
        }

        private sealed class Templates : IRdlcFileManager
        {
            public string GetRdlcFileFullPath(string fileName) => Path.Combine(Dir, fileName);
        }

        private sealed class Printers : ISystemPrinterProvider
        {
            public string[] TryGetAllInstalledPrintersOrDefault() => new[] { "Receipts", "Zebra ZXP" };
        }

        private sealed class CardSettings(string template) : ICardPrinterSettings
        {
            public string SelectedCardPrinter => "ZebraPrinter";
            public string CardPrinterName => "Zebra ZXP";
            public string CardTemplate => template;
        }

        private sealed class PrintSettings(string folder) : IRdlcPrintSettings
        {
            public string PrintFolder => folder;
        }
    }
}
