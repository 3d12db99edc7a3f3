/*
 * Two plain data holders each pair an identifier value with a name string, with no validation or
 * behavior.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GalmeLor.SmartCard
{
    public class CardIdentifierDescription
    {
        public CardIdentifier Identifier { get; set; }
        public String Name { get; set; }
    }

    public class CardStandardDescription
    {
        public CardStandardIdentifier Standard { get; set; }
        public String Name { get; set; }
    }

}
