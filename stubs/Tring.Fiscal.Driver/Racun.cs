// Stand-in for the Tring fiscal printer driver SDK (a fiscal printer): the receipt the driver is
// given, holding its items and payments.
using System.Collections.Generic;

namespace Tring.Fiscal.Driver
{
    public enum VrstePoreskihStopa
    {
        A,
        E,
        J,
        K,
        M
    }

    public enum VrstePlacanja
    {
        Gotovina,
        Kartica,
        Cek,
        Ostalo
    }

    public class Artikal
    {
        public string Sifra { get; set; }
        public string Naziv { get; set; }
        public VrstePoreskihStopa Stopa { get; set; }
        public double Cijena { get; set; }
    }

    public class RacunStavka
    {
        public Artikal artikal { get; set; }
        public double Kolicina { get; set; }
        public double Rabat { get; set; }
    }

    public class Racun
    {
        private readonly List<RacunStavka> _stavke = new List<RacunStavka>();
        private readonly List<KeyValuePair<VrstePlacanja, double>> _placanja = new List<KeyValuePair<VrstePlacanja, double>>();

        public void DodajStavkuRacuna(RacunStavka stavka) => _stavke.Add(stavka);

        public void DodajVrstuPlacanja(VrstePlacanja vrsta, double iznos)
            => _placanja.Add(new KeyValuePair<VrstePlacanja, double>(vrsta, iznos));
    }
}
