// Stand-in for the white-list API of taxpayers (not the real service): answers the NIP search and
// the NIP + account check from a small register kept in bialalista.csv beside it
// (NIP;name;VAT status;accounts separated by spaces). A NIP that is not well formed (10 digits with
// its check digit) or an account that is not 26 digits gets an HTTP 400 with a JSON "message".
namespace Stubs;

class BialaLista
{
    record Podatnik(string Nip, string Nazwa, string StatusVat, string[] Konta);

    readonly Dictionary<string, Podatnik> rejestr = new();

    public BialaLista(string plik)
    {
        foreach (string wiersz in File.ReadAllLines(plik).Skip(1).Where(w => w.Trim().Length > 0))
        {
            string[] pola = wiersz.Split(';');
            rejestr[pola[0]] = new Podatnik(pola[0], pola[1], pola[2], pola[3].Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public static bool PoprawnyNip(string nip)
    {
        if (nip.Length != 10 || !nip.All(char.IsAsciiDigit)) return false;
        int[] wagi = { 6, 5, 7, 2, 3, 4, 5, 6, 7 };
        int suma = wagi.Select((w, i) => w * (nip[i] - '0')).Sum();
        return suma % 11 == nip[9] - '0';
    }

    public void Obsluz(HttpListenerContext k)
    {
        string[] czesci = k.Request.Url.AbsolutePath.Trim('/').Split('/');
        string czas = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
        string idZapytania = Guid.NewGuid().ToString("N").Substring(0, 10);
        // /api/search/nip/{nip}?date=RRRR-MM-DD
        if (czesci.Length == 4 && czesci[1] == "search" && czesci[2] == "nip")
        {
            string nip = czesci[3];
            if (!PoprawnyNip(nip)) { Blad(k, "Nieprawidłowy NIP '" + nip + "'."); return; }
            if (!DateTime.TryParseExact(k.Request.QueryString["date"], "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out _))
            { Blad(k, "Pole 'date' jest wymagane w formacie RRRR-MM-DD."); return; }
            rejestr.TryGetValue(nip, out Podatnik p);
            object podmiot = p == null ? null : new { name = p.Nazwa, nip = p.Nip, statusVat = p.StatusVat, accountNumbers = p.Konta };
            Http.Odpowiedz(k, 200, Http.Json(new { result = new { subject = podmiot, requestDateTime = czas, requestId = idZapytania } }));
        }
        // /api/check/nip/{nip}/bank-account/{konto}
        else if (czesci.Length == 6 && czesci[1] == "check" && czesci[2] == "nip" && czesci[4] == "bank-account")
        {
            string nip = czesci[3], konto = czesci[5];
            if (!PoprawnyNip(nip)) { Blad(k, "Nieprawidłowy NIP '" + nip + "'."); return; }
            if (konto.Length != 26 || !konto.All(char.IsAsciiDigit)) { Blad(k, "Nieprawidłowy numer rachunku '" + konto + "'."); return; }
            bool przypisane = rejestr.TryGetValue(nip, out Podatnik p) && p.Konta.Contains(konto);
            Http.Odpowiedz(k, 200, Http.Json(new { result = new { accountAssigned = przypisane ? "TAK" : "NIE", requestDateTime = czas, requestId = idZapytania } }));
        }
        else
            Blad(k, "Nieznane zapytanie.", 404);
    }

    static void Blad(HttpListenerContext k, string komunikat, int kod = 400) =>
        Http.Odpowiedz(k, kod, Http.Json(new { code = "WL-" + kod, message = komunikat }));
}
