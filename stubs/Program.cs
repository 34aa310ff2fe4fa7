// Stand-ins for the outside services that Serwis talks to and that can't be had here. Each one
// listens on 127.0.0.1 only, at the port given, until it is stopped:
//   dotnet Stubs.dll bramka PORT                 the JPK tax gateway, its file storage on PORT+1 (Bramka.cs)
//   dotnet Stubs.dll bialalista PORT             the white-list API (BialaLista.cs)
//   dotnet Stubs.dll schematy PORT               the schema server of the validator (Schematy.cs)
//   dotnet Stubs.dll sqlserver PORT BAZA.db      SQL Server, handing the SQL on to SQLite (SqlServer.cs)
// Each prints one line "ready" when it listens.
global using System.Net;
global using System.Text;

namespace Stubs;

static class Program
{
    static void Main(string[] args)
    {
        int port = int.Parse(args[1]);
        string katalog = AppContext.BaseDirectory;
        switch (args[0])
        {
            case "bramka": Http.Uruchom(new Bramka(port + 1).Obsluz, port, port + 1); break;
            case "bialalista": Http.Uruchom(new BialaLista(Path.Combine(katalog, "bialalista.csv")).Obsluz, port); break;
            case "schematy": Http.Uruchom(new Schematy(Path.Combine(katalog, "schematy")).Obsluz, port); break;
            case "sqlserver": new SqlServer(args[2], Path.Combine(katalog, "baza.sql")).Uruchom(port); break;
            default: Console.Error.WriteLine("nieznana usługa: " + args[0]); Environment.Exit(2); break;
        }
    }
}

/// <summary>A plain HttpListener loop; each request is answered by the stand-in's handler.</summary>
static class Http
{
    public static void Uruchom(Action<HttpListenerContext> obsluz, params int[] porty)
    {
        var listener = new HttpListener();
        foreach (int port in porty)
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("ready");
        while (true)
        {
            var kontekst = listener.GetContext();
            try { obsluz(kontekst); }
            catch (Exception e) { Odpowiedz(kontekst, 500, "{\"message\":\"" + e.Message.Replace("\"", "'") + "\"}"); }
        }
    }

    public static string Tresc(HttpListenerContext kontekst)
    {
        using var czytnik = new StreamReader(kontekst.Request.InputStream, Encoding.UTF8);
        return czytnik.ReadToEnd();
    }

    public static void Odpowiedz(HttpListenerContext kontekst, int kod, string tresc, string typ = "application/json")
    {
        byte[] bajty = Encoding.UTF8.GetBytes(tresc);
        kontekst.Response.StatusCode = kod;
        kontekst.Response.ContentType = typ + "; charset=utf-8";
        kontekst.Response.ContentLength64 = bajty.Length;
        kontekst.Response.OutputStream.Write(bajty);
        kontekst.Response.Close();
    }

    /// <summary>Compact JSON with Polish letters as they are, as the program's text scans expect.</summary>
    public static string Json(object wartosc) =>
        System.Text.Json.JsonSerializer.Serialize(wartosc, new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
}
