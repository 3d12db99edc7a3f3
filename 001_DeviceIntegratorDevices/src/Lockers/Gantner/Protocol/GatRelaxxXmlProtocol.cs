/*
 * Adapts the GatLock XML protocol to a controller variant. The list and lookup requests carry no
 * date range, the lookup passes an extra closing-tag string to Send, and Convert also reads each
 * occupancy's start and end time. Convert keeps only occupancies valid at this moment and fills
 * DateTo, which gives the base GetLockerInfoByLockerNumber a real ordering for picking the
 * latest-ending match. Assigning and detaching run unchanged through the base class.
 */
namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

    [Dependency]
    public class GatRelaxxXmlProtocol : GatLockXmlProtocol
    {
        /// <summary>
        /// The date arguments computed by the base class are ignored here.
        /// </summary>
        protected override string GetXmlForGetUsedLockers(DateTime startDate, DateTime endDate)
        {
            return "<GANTNER> \r\n" +
                " <BELEGUNGSLISTE> \r\n" +
                " <BELEGUNG>  \r\n" +
                // DateTime filter not applicable
               " </BELEGUNG> \r\n" +
                " </BELEGUNGSLISTE> \r\n" +
                "</GANTNER>";
        }

        protected override string GetXmlForGetLockerByLockerNumber(long locker, DateTime startDate, DateTime endDate)
        {
            return "<GANTNER> \r\n" +
                " <BELEGUNGSLISTE> \r\n" +
                " <BELEGUNG> \r\n" +
                 @" <SCHRANK>" + locker.ToString() + "</SCHRANK> \r\n" +
                // DateTime filter not applicable
                " </BELEGUNG> \r\n" +
                " </BELEGUNGSLISTE> \r\n" +
                "</GANTNER> ";
        }

        protected override string[] GetValidatorsForGetLockerByCardNumber()
        {
            // The same strings as the base, plus the closing BELEGUNGSLISTE tag.
            return new[] { @"<BELEGUNG>", $"<BELEGUNGSLISTE/>", "</BELEGUNGSLISTE>" };
        }


        protected override LockerDto[] Convert(string xml)
        {
            // A missing DATENTRAEGER, SCHRANK or date element makes .Value throw
            // NullReferenceException. An entry is kept when its start is absent or not in the
            // future and its end is absent or not yet past, with DateTime.Now read again for each
            // entry. A date that cannot be parsed becomes null and so never excludes the entry.
            // Every kept entry is marked AllowedForRent.
            var lockers = XDocument.Load(new StringReader(xml))
                        .Descendants("BELEGUNGSLISTE").Descendants("BELEGUNG")
                        .Select(x =>
                            new
                            {
                                CardNumber = x.Element("DATENTRAEGER").Value.ToString(CultureInfo.InvariantCulture),
                                LockNumber = x.Element("SCHRANK").Value.ToString(CultureInfo.InvariantCulture),
                                DateFrom = this.ParseFromLockerXmlInfo(x.Element("DATUM_ZEIT_VON").Value.ToString(CultureInfo.InvariantCulture)),
                                DateTo = this.ParseFromLockerXmlInfo(x.Element("DATUM_ZEIT_BIS").Value.ToString(CultureInfo.InvariantCulture)),
                                OperationId = (long?)x.Element("ID")
                            })
                          .Where(x => 
                          (x.DateFrom == null || x.DateFrom <= DateTime.Now) &&
                          (x.DateTo == null || x.DateTo >= DateTime.Now))

                       .Select(element => new LockerDto()
                       {
                           CardNumber = element.CardNumber,
                           LockerNumber = element.LockNumber,
                           DateTo = element.DateTo,
                           OperationId = element.OperationId,
                           AllowedForRent = true
                       });
            // The lazy query runs only here, once.
            return lockers.ToArray();
        }

        private DateTime? ParseFromLockerXmlInfo(string dateStr)
        {
            DateTime? result = null;
            // Empty or whitespace text gives null, which Convert treats as no limit on that side.
            if (!string.IsNullOrWhiteSpace(dateStr))
            {
                // The pattern uses HH (24-hour). If parsing fails, only the exact
                // string "99991231235959" is then mapped to DateTime.MaxValue, and other values
                // give null.
                if (DateTime.TryParseExact(dateStr, @"yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
                {
                    result = value;
                }
                else
                {
                    // If device returns data in invalid format, we treat it as period till the end of time
                    if ((dateStr == "99991231235959"))
                    {
                        result = DateTime.MaxValue;
                    }
                }
            }
            return result;
        }
    }
}
