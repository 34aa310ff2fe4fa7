// Stand-in for the JPK tax gateway (not the real service): takes an InitUpload that is XAdES-signed
// (the signature must verify) or that carries AuthData, hands out upload addresses on itself,
// stores the uploaded bytes and checks them at FinishUpload against the lengths and MD5 hashes
// that the InitUpload declared. The storage listens on a port of its own (the gateway's PORT + 1),
// as the real one is another host: the program leaves the responses it does not read open, and
// two held connections to one host would block its next request there. GET /api/Storage/Status/{ReferenceNumber} tells how a session
// ended.
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text.Json;
using System.Xml;

namespace Stubs;

class Bramka
{
    const string NsInitUpload = "http://e-dokumenty.mf.gov.pl";

    record Plik(string BlobName, string FileName, long Dlugosc, string Md5);

    class Sesja
    {
        public List<Plik> Pliki = new();
        public int Kod = 100;
        public string Opis = "Sesja rozpoczęta";
    }

    readonly int portMagazynu;
    readonly Dictionary<string, Sesja> sesje = new();
    readonly Dictionary<string, byte[]> bloby = new();

    public Bramka(int portMagazynu) { this.portMagazynu = portMagazynu; }

    public void Obsluz(HttpListenerContext k)
    {
        string sciezka = k.Request.Url.AbsolutePath;
        if (k.Request.HttpMethod == "POST" && sciezka == "/api/Storage/InitUploadSigned")
            InitUpload(k, Http.Tresc(k));
        else if (k.Request.HttpMethod == "PUT" && sciezka.StartsWith("/blob/"))
        {
            using var pamiec = new MemoryStream();
            k.Request.InputStream.CopyTo(pamiec);
            // Any name under /blob/ is stored and answered 201 without looking at the request
            // headers, so a PUT lacking x-ms-blob-type is accepted here, unlike Azure Blob
            // Storage, which rejects a Put Blob without that header.
            bloby[sciezka.Substring(6)] = pamiec.ToArray();
            Http.Odpowiedz(k, 201, "");
        }
        else if (k.Request.HttpMethod == "POST" && sciezka == "/api/Storage/FinishUpload")
            FinishUpload(k, Http.Tresc(k));
        else if (k.Request.HttpMethod == "GET" && sciezka.StartsWith("/api/Storage/Status/") && sesje.TryGetValue(sciezka.Substring(20), out Sesja s))
            Http.Odpowiedz(k, 200, Http.Json(new { Code = s.Kod, Description = s.Opis }));
        else
            Http.Odpowiedz(k, 404, Http.Json(new { Message = "Nie znaleziono" }));
    }

    void InitUpload(HttpListenerContext k, string tresc)
    {
        var dokument = new XmlDocument { PreserveWhitespace = true };
        try { dokument.LoadXml(tresc); }
        catch (XmlException e) { Http.Odpowiedz(k, 400, Http.Json(new { Message = "Nieprawidłowy XML: " + e.Message })); return; }

        var ns = new XmlNamespaceManager(dokument.NameTable);
        ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
        ns.AddNamespace("i", NsInitUpload);
        XmlElement podpis = dokument.SelectSingleNode("/ds:Signature", ns) as XmlElement;
        XmlElement initUpload = dokument.SelectSingleNode(podpis != null ? "/ds:Signature/ds:Object/i:InitUpload" : "/i:InitUpload", ns) as XmlElement;
        if (initUpload == null)
        {
            Http.Odpowiedz(k, 400, Http.Json(new { Message = "Brak dokumentu InitUpload" }));
            return;
        }
        if (podpis != null)
        {
            var signedXml = new SignedXml(dokument);
            signedXml.LoadXml(podpis);
            if (!signedXml.CheckSignature())
            {
                Http.Odpowiedz(k, 400, Http.Json(new { Message = "Podpis nie jest prawidłowy" }));
                return;
            }
        }
        else if (string.IsNullOrWhiteSpace(initUpload.SelectSingleNode("i:AuthData", ns)?.InnerText))
        {
            Http.Odpowiedz(k, 400, Http.Json(new { Message = "Dokument nie jest podpisany" }));
            return;
        }

        var sesja = new Sesja();
        foreach (XmlElement plik in initUpload.SelectNodes("i:DocumentList/i:Document/i:FileSignatureList/i:FileSignature", ns))
            sesja.Pliki.Add(new Plik(Guid.NewGuid().ToString("N"), plik["FileName", NsInitUpload].InnerText,
                long.Parse(plik["ContentLength", NsInitUpload].InnerText), plik["HashValue", NsInitUpload].InnerText));
        if (sesja.Pliki.Count == 0)
        {
            Http.Odpowiedz(k, 400, Http.Json(new { Message = "Brak plików w DocumentList" }));
            return;
        }
        string numer = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        sesje[numer] = sesja;
        Http.Odpowiedz(k, 200, Http.Json(new
        {
            ReferenceNumber = numer,
            TimeoutInSec = 900,
            RequestToUploadFileList = sesja.Pliki.Select(p => new
            {
                p.BlobName,
                p.FileName,
                Url = "http://127.0.0.1:" + portMagazynu + "/blob/" + p.BlobName,
                Method = "PUT",
                HeaderList = new[] { new { Key = "x-ms-blob-type", Value = "BlockBlob" } }
            })
        }));
    }

    void FinishUpload(HttpListenerContext k, string tresc)
    {
        JsonElement zadanie = JsonDocument.Parse(tresc).RootElement;
        if (!sesje.TryGetValue(zadanie.GetProperty("ReferenceNumber").GetString() ?? "", out Sesja sesja))
        {
            Http.Odpowiedz(k, 400, Http.Json(new { Message = "Nieznany numer referencyjny" }));
            return;
        }
        var nazwy = zadanie.GetProperty("AzureBlobNameList").EnumerateArray().Select(n => n.GetString()).ToList();
        string blad = null;
        if (!nazwy.SequenceEqual(sesja.Pliki.Select(p => p.BlobName)))
            blad = "Lista plików nie zgadza się z InitUpload";
        foreach (Plik p in sesja.Pliki)
        {
            if (blad != null) break;
            if (!bloby.TryGetValue(p.BlobName, out byte[] bajty))
                blad = "Nie przesłano pliku " + p.FileName;
            else if (bajty.Length != p.Dlugosc || Convert.ToBase64String(MD5.HashData(bajty)) != p.Md5)
                blad = "Długość lub skrót MD5 pliku " + p.FileName + " nie zgadza się z InitUpload";
        }
        sesja.Kod = blad == null ? 200 : 400;
        sesja.Opis = blad ?? "Przesyłanie zakończone poprawnie";
        Http.Odpowiedz(k, blad == null ? 200 : 400, Http.Json(new { Code = sesja.Kod, Description = sesja.Opis }));
    }
}
