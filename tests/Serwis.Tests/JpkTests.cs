using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace Serwis.Tests
{
    /// <summary>The gateway stand-in and the certificate, shared by the tests of one class.</summary>
    public sealed class Bramka : IDisposable
    {
        public readonly Zaslepka Zaslepka = new Zaslepka("bramka");
        public readonly Certyfikat Certyfikat = new Certyfikat();
        /// <summary>
        /// A new dictionary is built on every read, so a caller can add entries without changing
        /// the fixture; Pomoc.Serwis writes these pairs into the config of a copy of the program.
        /// </summary>
        public Dictionary<string, string> Ustawienia => new Dictionary<string, string> { { "AdresBramkiJPK", Zaslepka.Adres } };

        /// <summary>How the gateway's session of this reference number ended.</summary>
        public string Status(string numer)
        {
            using (var klient = new WebClient { Encoding = Encoding.UTF8 })
                return klient.DownloadString(Zaslepka.Adres + "/api/Storage/Status/" + numer);
        }

        public void Dispose() => Zaslepka.Dispose();
    }

    /// <summary>
    /// A gateway whose storage can't be reached: it hands out an upload address where nothing
    /// listens, and takes FinishUpload all the same.
    /// </summary>
    sealed class BramkaBezMagazynu : IDisposable
    {
        readonly HttpListener nasluch = new HttpListener();
        /// <summary>
        /// The port is free when picked here, and the constructor claims it straight away by
        /// starting the listener on it.
        /// </summary>
        public readonly string Adres = "http://127.0.0.1:" + Pomoc.WolnyPort();

        public BramkaBezMagazynu()
        {
            nasluch.Prefixes.Add(Adres + "/");
            nasluch.Start();
            // The loop runs on a background thread so it never keeps the test process alive.
            // GetContext blocks until a request arrives; once Dispose closes the listener it
            // throws, and the empty catch ends the thread.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext k = nasluch.GetContext();
                        // Only InitUploadSigned gets a real answer: a reference number and one
                        // file to PUT at a freshly picked port where nothing is started, so the
                        // upload always fails. Every other route, FinishUpload included, gets an
                        // empty JSON object.
                        string tresc = k.Request.Url.AbsolutePath.EndsWith("InitUploadSigned")
                            ? "{\"ReferenceNumber\":\"1\",\"RequestToUploadFileList\":[{\"BlobName\":\"1\",\"FileName\":\"jpk_vat.xml.zip.aes\",\"Url\":\"http://127.0.0.1:" + Pomoc.WolnyPort() + "/1\",\"Method\":\"PUT\",\"HeaderList\":[]}]}"
                            : "{}";
                        byte[] bajty = Encoding.UTF8.GetBytes(tresc);
                        // The length is set before the body is written so the client reads exactly
                        // these bytes; Close then ends the response.
                        k.Response.ContentLength64 = bajty.Length;
                        k.Response.OutputStream.Write(bajty, 0, bajty.Length);
                        k.Response.Close();
                    }
                }
                catch (Exception) { } // stopped
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => nasluch.Close();
    }

    /// <summary>
    /// xUnit creates one Bramka for all tests of this class, hands it to each test instance's
    /// constructor, and disposes it after the last test.
    /// </summary>
    public class JpkTests : IClassFixture<Bramka>
    {
        static readonly XNamespace ns = "http://e-dokumenty.mf.gov.pl";
        readonly Bramka bramka;

        public JpkTests(Bramka bramka) { this.bramka = bramka; }

        void Serwis(params string[] argumenty) => Pomoc.Serwis(bramka.Ustawienia, bramka.Certyfikat.Srodowisko, argumenty);

        /// <summary>
        /// A send counts as done only when no .error file exists, the .referenceNumber file exists
        /// (ReadAllText throws otherwise), and the gateway reports code 200 for that number.
        /// </summary>
        void SprawdzWyslanie(string plik)
        {
            Assert.False(File.Exists(plik + ".error"));
            string numer = File.ReadAllText(plik + ".referenceNumber");
            Assert.Contains("\"Code\":200", bramka.Status(numer));
        }

        [Fact]
        public void PrzygotowanieJpk_ZapisujeInitUploadIZaszyfrowanyPlik()
        {
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");

            // Preparing needs no gateway setting or certificate; it only writes
            // FILE.initUpload.xml and FILE.aes.
            Pomoc.Serwis("-i", plik);

            // The first Document of DocumentList describes the plain file, and each value below is
            // recomputed from the files on disk.
            XElement dokument = XDocument.Load(plik + ".initUpload.xml").Root.Element(ns + "DocumentList").Element(ns + "Document");
            byte[] tresc = File.ReadAllBytes(plik);
            Assert.Equal("jpk_vat.xml", dokument.Element(ns + "FileName").Value);
            // The file holds Polish letters: its length is counted in UTF-8 bytes, not characters.
            Assert.Equal(tresc.Length.ToString(), dokument.Element(ns + "ContentLength").Value);
            // The plain file is hashed with SHA-256, while the encrypted part below is hashed with
            // MD5 of the .aes bytes; both hashes are Base64.
            Assert.Equal(Convert.ToBase64String(SHA256.Create().ComputeHash(tresc)), dokument.Element(ns + "HashValue").Value);
            byte[] aes = File.ReadAllBytes(plik + ".aes");
            // Single throws unless there is exactly one FileSignature, so the prepared document
            // must describe exactly one encrypted part.
            XElement zaszyfrowany = dokument.Descendants(ns + "FileSignature").Single();
            Assert.Equal("jpk_vat.xml.zip.aes", zaszyfrowany.Element(ns + "FileName").Value);
            Assert.Equal(aes.Length.ToString(), zaszyfrowany.Element(ns + "ContentLength").Value);
            Assert.Equal(Convert.ToBase64String(MD5.Create().ComputeHash(aes)), zaszyfrowany.Element(ns + "HashValue").Value);
        }

        [Fact]
        public void ListaCertyfikatow_ZawieraCertyfikatZeSklepu()
        {
            string plik = Path.Combine(Pomoc.Katalog(), "certyfikaty.txt");

            // "-c" writes each certificate it finds as one line: the subject, a tab, then the
            // serial number.
            Serwis("-c", plik);

            Assert.Contains("CN=Jan Testowy\t" + bramka.Certyfikat.NumerSeryjny, File.ReadAllText(plik));
        }

        [Fact]
        public void Podpis_XadesWeryfikujeSie_NieznanyNumerNieDajePodpisu()
        {
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");
            // signed where the clock is an hour ahead of UTC
            var warszawa = new Dictionary<string, string>(bramka.Certyfikat.Srodowisko) { { "TZ", "Europe/Warsaw" } };

            // Only this call adds TZ. An hour's offset written without its zone would parse an
            // hour ahead of UtcNow and fail the range check below.
            Pomoc.Serwis(bramka.Ustawienia, warszawa, "-s", plik, bramka.Certyfikat.NumerSeryjny);

            var dokument = new XmlDocument { PreserveWhitespace = true };
            dokument.Load(plik + ".xades");
            // PreserveWhitespace keeps the loaded text byte for byte as signed; CheckSignature
            // without a key verifies with the key found in the signature's KeyInfo.
            var podpis = new SignedXml(dokument);
            podpis.LoadXml(dokument.DocumentElement);
            Assert.True(podpis.CheckSignature());
            // The Polish letters must come through the signing step unchanged.
            Assert.Contains("Zakład Usług Motoryzacyjnych Łódź", dokument.OuterXml);
            DateTime czas = DateTime.Parse(dokument.GetElementsByTagName("SigningTime", "http://uri.etsi.org/01903/v1.3.2#")[0].InnerText,
                CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            // The signing time must lie between five minutes before now and now; a time later than
            // now fails.
            Assert.InRange(DateTime.UtcNow - czas, TimeSpan.Zero, TimeSpan.FromMinutes(5));

            // An unknown serial number still leaves FILE.xades, but it is empty.
            Serwis("-s", plik, "00");

            Assert.Equal("", File.ReadAllText(plik + ".xades"));
        }

        [Fact]
        public void WyslaniePodpisanegoZewnetrznie_ZapisujeNumerReferencyjny()
        {
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");
            Serwis("-i", plik);
            // Signing the InitUpload document itself produces FILE.initUpload.xml.xades, which
            // "-e" then sends along with the prepared file.
            Serwis("-s", plik + ".initUpload.xml", bramka.Certyfikat.NumerSeryjny);

            Serwis("-e", plik, plik + ".initUpload.xml.xades");

            SprawdzWyslanie(plik);
        }

        [Fact]
        public void WyslaniePodpisanegoCertyfikatem_ZapisujeNumerReferencyjny()
        {
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");

            // "-j" prepares, signs and sends in one run, using the certificate with that serial
            // number.
            Serwis("-j", plik, bramka.Certyfikat.NumerSeryjny);

            SprawdzWyslanie(plik);
        }

        [Fact]
        public void WyslanieZDanymiAutoryzujacymi_ZapisujeNumerReferencyjny()
        {
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");
            // "-r" authorizes with the XML in this file instead of a certificate.
            File.WriteAllText(plik + ".auth", "<AuthData>kwota przychodu 1000</AuthData>");

            Serwis("-r", plik, plik + ".auth");

            SprawdzWyslanie(plik);
        }

        [Fact]
        public void Wyslanie_NieznanyCertyfikatLubBrakDanychAutoryzujacych_ZapisujeBlad()
        {
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");
            Serwis("-j", plik, "00");
            Assert.False(File.Exists(plik + ".referenceNumber"));
            Assert.NotEqual("", File.ReadAllText(plik + ".error"));

            string drugi = Pomoc.KopiaDanych("jpk_vat.xml");
            // The .brak file is never created, and the error text must mention it.
            Serwis("-r", drugi, drugi + ".brak");
            Assert.False(File.Exists(drugi + ".referenceNumber"));
            Assert.Contains("brak", File.ReadAllText(drugi + ".error"));
        }

        [Fact]
        public void Wyslanie_OdrzuconyLubNieprzeslanyPlik_ZapisujeBladBezNumeru()
        {
            // prepared again after its InitUpload was signed: the gateway rejects the file at FinishUpload
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");
            Serwis("-i", plik);
            Serwis("-s", plik + ".initUpload.xml", bramka.Certyfikat.NumerSeryjny);
            Serwis("-i", plik);
            // The run must end with an error and no reference number, even though a signed
            // InitUpload is given.
            Serwis("-e", plik, plik + ".initUpload.xml.xades");
            Assert.False(File.Exists(plik + ".referenceNumber"));
            Assert.NotEqual("", File.ReadAllText(plik + ".error"));

            string drugi = Pomoc.KopiaDanych("jpk_vat.xml");
            File.WriteAllText(drugi + ".auth", "<AuthData>kwota przychodu 1000</AuthData>");
            // The listener has to live until the program exits, so the run happens inside the
            // using; no environment is passed because "-r" needs no certificate.
            using (var bezMagazynu = new BramkaBezMagazynu())
                Pomoc.Serwis(new Dictionary<string, string> { { "AdresBramkiJPK", bezMagazynu.Adres } }, null, "-r", drugi, drugi + ".auth");
            Assert.False(File.Exists(drugi + ".referenceNumber"));
            Assert.Contains("Nie przesłano pliku", File.ReadAllText(drugi + ".error"));
        }
    }
}
