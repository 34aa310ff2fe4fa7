// Stand-in for the schema server of the validator (not the real service): serves the .xsd files
// of the schematy/ folder beside it by the file name the validator asks for, whatever the path.
// A schema whose namespace is its own address (a Deklaracja's schemat.xsd) holds "{adres}", which
// is served as the address of the folder that was asked for.
namespace Stubs;

class Schematy
{
    readonly string katalog;

    public Schematy(string katalog) { this.katalog = katalog; }

    public void Obsluz(HttpListenerContext k)
    {
        string sciezka = k.Request.Url.AbsolutePath;
        string plik = Path.Combine(katalog, Path.GetFileName(sciezka));
        if (k.Request.HttpMethod != "GET" || !plik.EndsWith(".xsd") || !File.Exists(plik))
        {
            Http.Odpowiedz(k, 404, "Nie znaleziono", "text/plain");
            return;
        }
        string adres = "http://" + k.Request.Url.Authority + sciezka.Substring(0, sciezka.LastIndexOf('/') + 1);
        Http.Odpowiedz(k, 200, File.ReadAllText(plik).Replace("{adres}", adres), "application/xml");
    }
}
