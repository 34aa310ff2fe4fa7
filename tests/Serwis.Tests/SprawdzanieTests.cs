/*
 * Checks the program's lookup and validation commands against two stub services, a white list and
 * a schema server; the Uslugi fixture puts their addresses into the program's settings. Wynik runs
 * a lookup option with a fresh output file placed right after the option and returns that file's
 * text. Walidacja copies a sample file, lets the test change its text, runs a validation option on
 * it and returns FILE.txt. The expected texts are the program's own Polish messages, compared in
 * full when the output is one line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace Serwis.Tests
{
    /// <summary>The white-list and schema-server stand-ins, shared by the tests of one class.</summary>
    public sealed class Uslugi : IDisposable
    {
        public readonly Zaslepka BialaLista = new Zaslepka("bialalista");
        public readonly Zaslepka Schematy = new Zaslepka("schematy");

        /// <summary>
        /// The schema setting carries the stub's path prefix and ends with a slash; the white-list
        /// setting is the bare address.
        /// </summary>
        public Dictionary<string, string> Ustawienia => new Dictionary<string, string>
        {
            { "AdresBialejListy", BialaLista.Adres },
            { "AdresSchematow", Schematy.Adres + "/services/schematy/" }
        };

        public void Dispose()
        {
            BialaLista.Dispose();
            Schematy.Dispose();
        }
    }

    public class SprawdzanieTests : IClassFixture<Uslugi>
    {
        /// <summary>
        /// The white-list stub reports this tax number and account as belonging together; the other
        /// cases change one of them.
        /// </summary>
        const string NipZRejestru = "5260250274", KontoZRejestru = "61109010140000071219812874";
        readonly Uslugi uslugi;

        public SprawdzanieTests(Uslugi uslugi) { this.uslugi = uslugi; }

        string Wynik(Dictionary<string, string> ustawienia, params string[] argumenty)
        {
            string plik = Path.Combine(Pomoc.Katalog(), "wynik.txt");
            // The output file goes second: Wynik("-w", nip, konto) runs "-w FILE nip konto", and
            // Wynik("-p", nip) runs "-p FILE nip".
            var wszystkie = new List<string> { argumenty[0], plik };
            wszystkie.AddRange(System.Linq.Enumerable.Skip(argumenty, 1));
            Pomoc.Serwis(ustawienia, null, wszystkie.ToArray());
            return File.ReadAllText(plik);
        }

        string Wynik(params string[] argumenty) => Wynik(uslugi.Ustawienia, argumenty);

        /// <summary>Validates a file of Dane/ (its text changed by zmien) and returns FILE.txt.</summary>
        string Walidacja(string opcja, string nazwa, Func<string, string> zmien)
        {
            string plik = Pomoc.KopiaDanych(nazwa);
            File.WriteAllText(plik, zmien(File.ReadAllText(plik)));
            Pomoc.Serwis(uslugi.Ustawienia, null, opcja, plik);
            return File.ReadAllText(plik + ".txt");
        }

        [Fact]
        public void BialaLista_KontoPodatnika_Tak()
        {
            Assert.Equal("TAK", Wynik("-w", NipZRejestru, KontoZRejestru));
        }

        [Fact]
        public void BialaLista_InneKontoZlyNipIBrakUslugi()
        {
            Assert.Equal("NIE", Wynik("-w", NipZRejestru, "12102010260000042270201112"));
            // Only the last digit differs from the registered number, and the answer is a message
            // naming the number rather than TAK or NIE.
            Assert.Equal("Nieprawidłowy NIP '5260250275'.", Wynik("-w", "5260250275", KontoZRejestru));
            // A free port with nothing listening makes the service unreachable, and the answer is
            // then ERROR rather than NIE.
            var bezUslugi = new Dictionary<string, string> { { "AdresBialejListy", "http://127.0.0.1:" + Pomoc.WolnyPort() } };
            Assert.Equal("ERROR", Wynik(bezUslugi, "-w", NipZRejestru, KontoZRejestru));
        }

        [Fact]
        public void StatusVat_PodatnikaZRejestru()
        {
            Assert.Equal("Czynny", Wynik("-p", NipZRejestru));
        }

        [Fact]
        public void StatusVat_ZlyNipDajeKomunikat()
        {
            // One digit short of the registered number, which draws the same message as an invalid
            // one.
            Assert.Equal("Nieprawidłowy NIP '526025027'.", Wynik("-p", "526025027"));
        }

        [Fact]
        public void Walidacja_PoprawnyPlikJpk_Ok()
        {
            Assert.Equal("OK", Walidacja("-v", "jpk_vat.xml", t => t));
        }

        [Fact]
        public void Walidacja_BledyINieznanyRodzajPliku()
        {
            // Two faults in the data give two numbered errors starting at 1, and the text names
            // the schema's Pattern rule.
            string bledy = Walidacja("-v", "jpk_vat.xml", t => t.Replace("<tns:NIP>5260250274", "<tns:NIP>0260250274").Replace("<tns:LpSprzedazy>1", "<tns:LpSprzedazy>x"));
            Assert.StartsWith("1. Błąd: ", bledy);
            Assert.Contains("2. Błąd: ", bledy);
            Assert.Contains("Pattern", bledy);

            // With a form code that has no schema, the output is one message instead of a list of
            // errors.
            Assert.Equal("Nie znaleziono schematu. Walidacja jest niemożliwa.", Walidacja("-v", "jpk_vat.xml", t => t.Replace("JPK_VAT (3)", "JPK_XYZ (9)")));
        }

        [Fact]
        public void Tlumaczenie_DeklaracjaBierzeSchematZeSwojejPrzestrzeniNazw()
        {
            // The sample declaration holds an {adres} placeholder in its namespace; pointing it at
            // the stub makes the program look up the schema through that namespace.
            string wynik = Walidacja("-t", "deklaracja.xml", t => t.Replace("{adres}", uslugi.Schematy.Adres + "/wzor/2026/12/01/1/"));

            Assert.Equal("Nieprawidłowy format danych w polu \"1. Identyfikator podatkowy NIP podatnika\".", wynik);
        }

        [Fact]
        public void Tlumaczenie_RodzajeBledowIOpisTypuPola()
        {
            // NIP takes its title from its type, tns:TNrNIP; a JPK field keeps its name in front.
            Assert.Equal("Nieprawidłowy format danych w polu \"NIP. Identyfikator podatkowy NIP\".",
                Walidacja("-t", "jpk_vat.xml", t => t.Replace("<tns:NIP>5260250274", "<tns:NIP>0260250274")));
            // P_1 and P_2 are both changed, yet the whole output must be the single message for
            // P_2's negative value.
            Assert.Equal("Za mała wartość w polu \"2. Kwota podatku w pełnych złotych\".",
                Walidacja("-t", "deklaracja.xml", t => t.Replace("{adres}", uslugi.Schematy.Adres + "/wzor/2026/12/01/1/").Replace("<P_1>12345", "<P_1>1234567890").Replace("<P_2>100", "<P_2>-5")));
        }
    }
}
