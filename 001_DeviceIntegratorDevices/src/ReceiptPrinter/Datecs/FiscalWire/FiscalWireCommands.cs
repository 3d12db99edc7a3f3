using System.Text.RegularExpressions;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
    /// <summary>
    /// Classifies a command line by its letter prefix and its field pattern.
    /// </summary>
    public static class FiscalWireCommands
    {
        public enum Type
        {
            Sale = 0,
            SaleDepartment = 1,
            EndOfReceipt = 2,
            Payment = 3,
            DiscountSurcharge = 4,
            PrintText = 5,
            CashInOutSums = 6,
            KeyboardAllow = 7,
            KeyboardDisallow = 8,
            OpeningOfficialReceipt = 9,
            DailyFinancialReport = 10,
            ReceiptDuplicate = 11,
            Beep = 12,
            NotFound = 13
        }

        /// <summary>
        /// Map checks these patterns in the order of dictionary enumeration and returns the first
        /// match. Only the bare "T,…;" EndOfReceipt pattern is anchored at the line's end, so it
        /// does not take Payment lines; the bare "Z,…;" pattern matches any Z line. Note that
        /// the S and Е patterns have five underscores where the command builders write six.
        /// </summary>
        private static readonly Dictionary<Func<string, bool>, Type> COMMANDS_NAME_MAPPERS = new()
        {
            [x => Regex.IsMatch(x, @"S,[0-9]+,_____,_,__;\w+;\w+;\w+;\w+;\w+;")] = Type.Sale,
            [x => Regex.IsMatch(x, @"Е,[0-9]+,_____,_,__;\w+;\w+;\w+;\w+;\w+;")] = Type.SaleDepartment,
            [x => Regex.IsMatch(x, @"T,[0-9]+,______,_,__;$")] = Type.EndOfReceipt,
            [x => Regex.IsMatch(x, @"T,[0-9]+,______,_,__;\d;[\w.]+;;;;")] = Type.Payment,
            [x => Regex.IsMatch(x, @"C,[0-9]+,______,_,__;\d;\w+;;;;")] = Type.DiscountSurcharge,
            [x => Regex.IsMatch(x, @"P,[0-9]+,______,_,__;\w+;\w+;\w+;\w+;\w+;")] = Type.PrintText,
            [x => Regex.IsMatch(x, @"F,[0-9]+,______,_,__;")] = Type.KeyboardAllow,
            [x => Regex.IsMatch(x, @"H,[0-9]+,______,_,__;")] = Type.KeyboardDisallow,
            [x => Regex.IsMatch(x, @"Y,[0-9]+,______,_,__;\w+;\w+;\w+;\w+;\w+;")] = Type.OpeningOfficialReceipt,
            [x => Regex.IsMatch(x, @"Z,[0-9]+,______,_,__;")] = Type.DailyFinancialReport,
            [x => Regex.IsMatch(x, @"D,[0-9]+,______,_,__;")] = Type.ReceiptDuplicate,
            [x => Regex.IsMatch(x, @"B,[0-9]+,______,_,__;")] = Type.Beep
        };

        /// <summary>
        /// Returns NotFound when no pattern matches.
        /// </summary>
        public static Type Map(string line)
        {
            foreach (var mapper in COMMANDS_NAME_MAPPERS)
            {
                if (mapper.Key(line))
                {
                    return mapper.Value;
                }
            }

            return Type.NotFound;
        }
    }
}
