/*
 * Builds Gantner XML commands for a locker controller as literal strings and sends them with Send,
 * together with a list of tag strings and the closing "</GANTNER>" tag. It parses the XML replies
 * with LINQ to XML. Assigning a card inserts an occupancy (BELEGUNG) and returns the ID the
 * controller gives it. Detaching deletes an occupancy by that ID, and looks the ID up by locker
 * number when the caller has none. The list and lookup queries go through virtual request
 * builders, a virtual tag list and a virtual Convert, so a derived protocol can change the request
 * and the parsing while GetUsedLockers and GetLockerInfoByLockerNumber keep their flow.
 */
namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
    using NLog;

    [Dependency]
    public class GatLockXmlProtocol : GantnerXmlProtocol
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public override void AssignCard(string cardNumber, long lockerId)
        {
            Logger.Info($"GatLockXmlProtocol.AssignCard:: Empty implementation.");
        }

        public override long? AssignCardEx(AssignCardDto assignCardDto)
        {
            Logger.Info($"GatLockXmlProtocol.AssignCardEx:: Trying to assign the card {assignCardDto.CardNumber} to the locker ID {assignCardDto.LockerId}.");
            try
            {
                // The card number must be a decimal integer: long.Parse throws on letters, on an
                // empty string and on null, and the catch below logs and rethrows. The number is
                // sent in lowercase hex, so card "255" goes out as "ff" in both carrier elements.
                var cardNumberLong = long.Parse(assignCardDto.CardNumber);
                // Dates go out as 14 digits from year to second in 24-hour time. The locker is
                // sent by LockerNumber; LockerId appears only in log messages.
                var dataXml =
    "<GANTNER> \r\n" +
    "    <EINFUEGEN> \r\n" +
    "        <BELEGUNG> \r\n" +
    $"            <DATACARRIER>{cardNumberLong.ToString("x")}</DATACARRIER>\r\n" + 
    $"            <DATENTRAEGER>{cardNumberLong.ToString("x")}</DATENTRAEGER>\r\n" +
    $"            <DATUM_ZEIT_VON>{assignCardDto.StartDate.ToString("yyyyMMddHHmmss")}</DATUM_ZEIT_VON>\r\n" +
    $"            <DATUM_ZEIT_BIS>{assignCardDto.EndDate.ToString("yyyyMMddHHmmss")}</DATUM_ZEIT_BIS>\r\n" +
    $"            <SCHRANK>{assignCardDto.LockerNumber}</SCHRANK> \r\n" +            
    "        </BELEGUNG> \r\n" +
    "    </EINFUEGEN> \r\n" +
    "</GANTNER>";

                // GetOperatonId reads the new ID from the EINFUEGEN/BELEGUNG element of the reply.
                // That is the kind of ID DetachCard sends in its LOESCHEN request.
                var response = Send(dataXml, new[] { @"<BELEGUNG>" }, "</GANTNER>");
                return GetOperatonId(response);
            }
            catch(Exception ex)
            {
                Logger.Error(ex, $"GantnerLockerManager.AssignCardEx:: Failed to assign the card number {assignCardDto.CardNumber} to the locker ID {assignCardDto.LockerId}:\n{ex.Message}");
                // throw; keeps the original exception and its stack trace for the caller.
                throw;
            }
        }
        public override void DetachCard(string cardNumber, LockerDto locker)
        {
            Logger.Info($"GatLockXmlProtocol.DetachCard:: Trying to detach the card number {cardNumber} from the locker ID {locker.LockerId}.");
            try
            {
                // A stored OperationId is used first. Only when it is missing does the code make
                // an extra listing request to the controller, and a null result from that lookup
                // also leaves operationId null.
                var operationId = locker.OperationId ?? GetLockerInfoByLockerNumber(locker.LockerNumber)?.OperationId;
                // When the controller holds no occupancy of the locker, nothing is sent and the
                // call returns without error.
                if (operationId != null)
                {
                    var dataXml = "<GANTNER> \r\n" +
                    "    <LOESCHEN> \r\n" +
                    "        <BELEGUNG> \r\n" +
                    $"            <ID>{operationId.ToString()}</ID> \r\n" + 
                    "        </BELEGUNG> \r\n" +
                    "    </LOESCHEN> \r\n" +
                    "</GANTNER>";

                    // The reply to the delete is not read here.
                    Send(dataXml, new[] { @"<BELEGUNG>", $"<LOESCHEN/>" }, "</GANTNER>");
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex, $"GatLockXmlProtocol.DetachCard:: Failed to detach the card number {cardNumber} from the locker ID {locker.LockerId}:\n{ex.Message}.");
                throw;
            }
        }
        public override LockerDto[] GetUsedLockers()
        {
            Logger.Info($"GatLockXmlProtocol.GetUsedLockers:: Trying to get used lockers.");
            try
            {
                // The query window is the current calendar month, from midnight on the 1st to
                // midnight on the 1st of the next month. AddMonths rolls December into January of
                // the following year.
                DateTime today = DateTime.Today;
                DateTime fromDataTime = new DateTime(today.Year, today.Month, 1);
                DateTime tillDataTime = fromDataTime.AddMonths(1);

                var reqXml = GetXmlForGetUsedLockers(fromDataTime, tillDataTime);
                
                var response = Send(reqXml, new[] { @"<BELEGUNG>", $"<BELEGUNGSLISTE/>", ""}, "</GANTNER>");
                if (response == null)
                {
                    // A null reply gives null rather than an empty array, so callers have to
                    // handle both.
                    return null;
                }
                var lockers = Convert(response);
                foreach (var locker in lockers)
                {
                    Logger.Info(string.Format("GatLockXmlProtocol.GetUsedLockers:: Szafka {0} jest zajęta, numer karty: {1}", locker.LockerId, locker.CardNumber));
                }
                return lockers;
            }
            catch(Exception ex)
            {
                Logger.Error(ex, $"GatLockXmlProtocol.GetUsedLockers:: Failed to get used lockers:\n{ex.Message}.");
                throw;
            }
        }

        public override LockerDto GetLockerInfoByLockerNumber(string lockerNumber)
        {
            // Uses the same calendar-month window as GetUsedLockers; a derived request builder may
            // ignore it.
            var today = DateTime.Today;
            DateTime fromDataTime = new DateTime(today.Year, today.Month, 1);
            DateTime tillDataTime = fromDataTime.AddMonths(1);

            // A null or empty locker number becomes long.Parse("") and throws a FormatException.
            // Leading zeros are dropped, so "007" is requested as SCHRANK 7.
            var lockNumberLong = long.Parse(lockerNumber ?? string.Empty);

            var reqXml = GetXmlForGetLockerByLockerNumber(lockNumberLong, fromDataTime, tillDataTime);

            var validators = GetValidatorsForGetLockerByCardNumber();

            var response = Send(reqXml, validators, "</GANTNER>");

            if (response == null)
            {
                return null;
            }
            var lockers = Convert(response);

            if (!lockers.Any())
            {
                return null;
            }

            // Sorts by newest end date first, with a missing DateTo ranked as the current time. It
            // then returns the first entry whose SCHRANK text equals lockerNumber exactly, or
            // null. The base Convert fills no DateTo, so the ordering only has an effect with a
            // converter that does.
            return lockers.OrderByDescending(x => x.DateTo ?? DateTime.Now).FirstOrDefault(x => (x.LockerNumber ?? String.Empty).Equals(lockerNumber));
        }

        protected virtual LockerDto[] Convert(string xml)
        {
            // Only BELEGUNG elements inside BELEGUNGSLISTE are read. A missing DATENTRAEGER or
            // SCHRANK makes .Value throw NullReferenceException. A missing ID gives a null
            // OperationId through the explicit XElement conversion, and non-numeric ID text throws
            // FormatException.
            var elements = XDocument.Load(new StringReader(xml))
                        .Descendants("BELEGUNGSLISTE").Descendants("BELEGUNG")
                        .Select(x =>
                            new
                            {
                                CardNumber = x.Element("DATENTRAEGER").Value.ToString(CultureInfo.InvariantCulture),
                                LockNumber = x.Element("SCHRANK").Value.ToString(CultureInfo.InvariantCulture),
                                OperationId = (long?)x.Element("ID")
                            });

            var list = new List<LockerDto>();

            foreach (var element in elements)
            {
                var o = new LockerDto()
                {
                    CardNumber = element.CardNumber,
                    LockerNumber = element.LockNumber,
                    OperationId = element.OperationId
                };

                list.Add(o);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Virtual so a derived protocol can send a different filter. This one sends the range as
        /// DATUM_ZEIT_VON and DATUM_ZEIT_BIS.
        /// </summary>
        protected virtual string GetXmlForGetUsedLockers(DateTime startDate, DateTime endDate)
        {
            return "<GANTNER> \r\n" +
                " <BELEGUNGSLISTE> \r\n" +
                " <BELEGUNG> \r\n" +
                 @" <DATUM_ZEIT_VON>" + startDate.ToString("yyyyMMddHHmmss") + "</DATUM_ZEIT_VON> \r\n" +
                 @" <DATUM_ZEIT_BIS>" + endDate.ToString("yyyyMMddHHmmss") + "</DATUM_ZEIT_BIS> \r\n" +
                " </BELEGUNG> \r\n" +
                " </BELEGUNGSLISTE> \r\n" +
                "</GANTNER>";
        }

        protected virtual string GetXmlForGetLockerByLockerNumber(long locker, DateTime startDate, DateTime endDate)
        {
            return "<GANTNER> \r\n" +
                " <BELEGUNGSLISTE> \r\n" +
                " <BELEGUNG> \r\n" +
                 @" <SCHRANK>" + locker.ToString() + "</SCHRANK> \r\n" +
                 @" <DATUM_ZEIT_VON>" + startDate.ToString("yyyyMMddHHmmss") + "</DATUM_ZEIT_VON> \r\n" +
                 @" <DATUM_ZEIT_BIS>" + endDate.ToString("yyyyMMddHHmmss") + "</DATUM_ZEIT_BIS> \r\n" +
                " </BELEGUNG> \r\n" +
                " </BELEGUNGSLISTE> \r\n" +
                "</GANTNER> ";
        }

        /// <summary>
        /// The tag strings passed to Send for the locker lookup; overridable so a derived protocol
        /// can pass a different set.
        /// </summary>
        protected virtual string[] GetValidatorsForGetLockerByCardNumber()
        {
            return new[] { @"<BELEGUNG>", $"<BELEGUNGSLISTE/>" };
        }

        /// <summary>
        /// Takes the ID of the first BELEGUNG under EINFUEGEN. First throws
        /// InvalidOperationException when there is none, a missing ID element throws
        /// NullReferenceException, and long.Parse rejects non-numeric text.
        /// </summary>
        private long GetOperatonId(string xml)
        {
            return long.Parse(XDocument.Load(new StringReader(xml))
                        .Descendants("EINFUEGEN").Descendants("BELEGUNG")
                        .Select(x =>
                            new
                            {
                                Id = x.Element("ID").Value.ToString(CultureInfo.InvariantCulture)
                            }).First().Id);
        }
    }
}
