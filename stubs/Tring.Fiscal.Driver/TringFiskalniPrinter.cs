// Stand-in for the Tring fiscal printer driver SDK (a fiscal printer): no printer is attached, so
// initialisation fails and every command answers with an error entry.
using System.Collections.Generic;

namespace Tring.Fiscal.Driver
{
    public enum VrsteOdgovora
    {
        Greska,
        ISPRAVAN_FISKALNI_RACUN
    }

    /// <summary>One named value of the printer's answer.</summary>
    public class Odgovor
    {
        public string Naziv { get; set; }
        public object Vrijednost { get; set; }
    }

    public class KasaOdgovor
    {
        public VrsteOdgovora VrstaOdgovora { get; set; }
        public List<Odgovor> Odgovori { get; set; } = new List<Odgovor>();
    }

    public class TringFiskalniPrinter
    {
        /// <summary>Error code of the answer when no printer is attached.</summary>
        private const int NijePovezanKod = -1;

        private string _host;
        private int _port;

        public TringFiskalniPrinter(string host, int port)
        {
            _host = host;
            _port = port;
        }

        public bool Inicijalizacija(string host, int port, int timeout, string lozinka)
        {
            _host = host;
            _port = port;
            return false;
        }

        public KasaOdgovor UnosNovca(VrstePlacanja vrsta, double iznos) => NijePovezan();
        public KasaOdgovor PovratNovca(VrstePlacanja vrsta, double iznos) => NijePovezan();
        public KasaOdgovor StampatiFiskalniRacun(Racun racun) => NijePovezan();
        public KasaOdgovor StampatiPresjekStanja() => NijePovezan();
        public KasaOdgovor StampatiDnevniIzvjestaj() => NijePovezan();
        public KasaOdgovor StampatiNefiskalniDokument(string tekst) => NijePovezan();
        public KasaOdgovor OsnovneInformacije() => NijePovezan();
        public KasaOdgovor CitajDatumVrijeme() => NijePovezan();

        private KasaOdgovor NijePovezan() => new KasaOdgovor
        {
            VrstaOdgovora = VrsteOdgovora.Greska,
            Odgovori = { new Odgovor { Naziv = $"Fiskalni printer nije povezan ({_host}:{_port})", Vrijednost = NijePovezanKod } }
        };
    }
}
