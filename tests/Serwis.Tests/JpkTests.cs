using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using Xunit;

namespace Serwis.Tests
{
    public class JpkTests
    {
        static readonly XNamespace ns = "http://e-dokumenty.mf.gov.pl";

        [Fact]
        public void PrzygotowanieJpk_ZapisujeInitUploadIZaszyfrowanyPlik()
        {
            string plik = Pomoc.KopiaDanych("jpk_vat.xml");

            Pomoc.Serwis("-i", plik);

            XElement dokument = XDocument.Load(plik + ".initUpload.xml").Root.Element(ns + "DocumentList").Element(ns + "Document");
            byte[] tresc = File.ReadAllBytes(plik);
            Assert.Equal("jpk_vat.xml", dokument.Element(ns + "FileName").Value);
            Assert.Equal(Convert.ToBase64String(SHA256.Create().ComputeHash(tresc)), dokument.Element(ns + "HashValue").Value);
            byte[] aes = File.ReadAllBytes(plik + ".aes");
            XElement zaszyfrowany = dokument.Descendants(ns + "FileSignature").Single();
            Assert.Equal("jpk_vat.xml.zip.aes", zaszyfrowany.Element(ns + "FileName").Value);
            Assert.Equal(aes.Length.ToString(), zaszyfrowany.Element(ns + "ContentLength").Value);
            Assert.Equal(Convert.ToBase64String(MD5.Create().ComputeHash(aes)), zaszyfrowany.Element(ns + "HashValue").Value);
        }
    }
}
