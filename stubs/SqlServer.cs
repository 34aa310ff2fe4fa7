// Stand-in for SQL Server (not the real server): speaks enough of the TDS protocol (7.4) for the
// program's own System.Data.SqlClient code under Mono, and hands the SQL on to SQLite
// (Microsoft.Data.Sqlite) in one database file. A new file gets the program's schema
// (src/Serwis/baza.sql). What it does of SQL Server's work:
//  - PRELOGIN without encryption, LOGIN7 (any login is accepted);
//  - SQL batches and sp_executesql calls (every SqlCommand with parameters), with the parameter
//    types SqlClient sends for this program's values; one batch runs in one transaction;
//  - results as COLMETADATA, ROW and DONE tokens with the row counts of INSERT, UPDATE and DELETE;
//    column types follow the declared types; an engine error comes back as an ERROR token;
//  - SET FMTONLY and SET NO_BROWSETABLE (SqlCommandBuilder), the latter with TABNAME and COLINFO;
//  - only the rewrites this program's T-SQL needs: '+' between strings becomes '||', and the
//    statements of a batch that have no ';' between them are split.
using System.Data;
using System.Globalization;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

namespace Stubs;

class SqlServer
{
    readonly string polaczenie;

    public SqlServer(string plikBazy, string plikSchematu)
    {
        bool nowa = !File.Exists(plikBazy);
        polaczenie = new SqliteConnectionStringBuilder { DataSource = plikBazy, DefaultTimeout = 60 }.ToString();
        using var baza = new SqliteConnection(polaczenie);
        baza.Open();
        new SqliteCommand("PRAGMA journal_mode=WAL; PRAGMA synchronous=NORMAL;", baza).ExecuteNonQuery();
        if (nowa)
        {
            using var transakcja = baza.BeginTransaction();
            foreach (string polecenie in TSql.Podziel(TSql.Przepisz(File.ReadAllText(plikSchematu))))
                new SqliteCommand(polecenie, baza, transakcja).ExecuteNonQuery();
            // SQL Server turns '' written into an int or bigint column into 0; SQLite would keep the text
            var calkowite = new List<(string, string)>();
            using (var czytnik = new SqliteCommand("SELECT m.name, p.name FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND lower(p.type) IN ('int', 'bigint')", baza, transakcja).ExecuteReader())
                while (czytnik.Read()) calkowite.Add((czytnik.GetString(0), czytnik.GetString(1)));
            foreach ((string tabela, string kolumna) in calkowite)
                foreach (string kiedy in new[] { "INSERT", "UPDATE OF [" + kolumna + "]" })
                    new SqliteCommand($"CREATE TRIGGER [{tabela}_{kolumna}_{kiedy.Split(' ')[0]}] AFTER {kiedy} ON [{tabela}] WHEN NEW.[{kolumna}] = '' BEGIN UPDATE [{tabela}] SET [{kolumna}] = 0 WHERE rowid = NEW.rowid; END", baza, transakcja).ExecuteNonQuery();
            transakcja.Commit();
        }
    }

    public void Uruchom(int port)
    {
        var nasluch = new TcpListener(IPAddress.Loopback, port);
        nasluch.Start();
        Console.WriteLine("ready");
        while (true)
        {
            TcpClient klient = nasluch.AcceptTcpClient();
            new Thread(() =>
            {
                try { new Sesja(klient, polaczenie).Obsluguj(); }
                catch (Exception e) when (e is IOException || e is SocketException || e is EndOfStreamException) { }
                finally { klient.Close(); }
            }) { IsBackground = true }.Start();
        }
    }
}

/// <summary>The rewrites of T-SQL text that SQLite needs for this program's statements.</summary>
static class TSql
{
    static readonly string[] PoczatkiPolecen = { "INSERT", "UPDATE", "DELETE", "SELECT", "CREATE", "SET" };

    /// <summary>Splits the text into words, string literals, [names] and single characters.</summary>
    static List<string> Slowa(string sql)
    {
        var slowa = new List<string>();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            int j = i + 1;
            if (c == '-' && j < sql.Length && sql[j] == '-')
            {
                while (j < sql.Length && sql[j] != '\n') j++;
                slowa.Add(" ");
                i = j;
                continue;
            }
            if (char.IsWhiteSpace(c))
            {
                while (j < sql.Length && char.IsWhiteSpace(sql[j])) j++;
            }
            else if (c == '\'' || c == '[' || c == '"')
            {
                char koniec = c == '[' ? ']' : c;
                while (j < sql.Length && !(sql[j] == koniec && !(j + 1 < sql.Length && sql[j + 1] == koniec && koniec != ']'))) j += sql[j] == koniec ? 2 : 1;
                j = Math.Min(j + 1, sql.Length);
            }
            else if (char.IsLetterOrDigit(c) || c == '_' || c == '@')
            {
                while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '@' || sql[j] == '.')) j++;
            }
            slowa.Add(sql.Substring(i, j - i));
            i = j;
        }
        return slowa;
    }

    static bool Napis(List<string> slowa, int i, int krok)
    {
        while (i >= 0 && i < slowa.Count && string.IsNullOrWhiteSpace(slowa[i])) i += krok;
        if (i < 0 || i >= slowa.Count) return false;
        if (slowa[i].StartsWith('\'')) return true;
        // CHAR(13) on the right; on the left, the ')' that closes it
        if (krok > 0) return slowa[i].Equals("CHAR", StringComparison.OrdinalIgnoreCase);
        if (slowa[i] != ")") return false;
        int glebokosc = 0;
        for (int j = i; j >= 0; j--)
        {
            if (slowa[j] == ")") glebokosc++;
            else if (slowa[j] == "(" && --glebokosc == 0)
            {
                int k = j - 1;
                while (k >= 0 && string.IsNullOrWhiteSpace(slowa[k])) k--;
                return k >= 0 && slowa[k].Equals("CHAR", StringComparison.OrdinalIgnoreCase);
            }
        }
        return false;
    }

    /// <summary>'+' next to a string literal or CHAR(n) joins strings: SQLite's '||'.</summary>
    public static string Przepisz(string sql)
    {
        var slowa = Slowa(sql);
        for (int i = 0; i < slowa.Count; i++)
            if (slowa[i] == "+" && (Napis(slowa, i - 1, -1) || Napis(slowa, i + 1, 1)))
                slowa[i] = "||";
        return string.Concat(slowa);
    }

    /// <summary>
    /// Splits a batch at ';' and before a word that starts a new statement at the outer level
    /// (T-SQL needs no ';' between statements). SET inside UPDATE and SELECT after UNION stay.
    /// </summary>
    public static List<string> Podziel(string sql)
    {
        var polecenia = new List<string>();
        var biezace = new StringBuilder();
        string pierwsze = null, poprzednie = null;
        int glebokosc = 0;
        void Zamknij()
        {
            if (biezace.ToString().Trim().Length > 0) polecenia.Add(biezace.ToString().Trim());
            biezace.Clear();
            pierwsze = null;
        }
        foreach (string slowo in Slowa(sql))
        {
            if (slowo == "(") glebokosc++;
            if (slowo == ")") glebokosc--;
            if (slowo == ";" && glebokosc == 0) { Zamknij(); continue; }
            string duze = slowo.ToUpperInvariant();
            if (glebokosc == 0 && pierwsze != null && PoczatkiPolecen.Contains(duze)
                && !(duze == "SET" && pierwsze == "UPDATE") && !(duze == "SELECT" && (poprzednie == "UNION" || poprzednie == "ALL")))
                Zamknij();
            if (!string.IsNullOrWhiteSpace(slowo))
            {
                pierwsze ??= duze;
                poprzednie = duze;
            }
            biezace.Append(slowo);
        }
        Zamknij();
        return polecenia;
    }
}

/// <summary>One client connection: TDS messages in, SQLite work, TDS tokens out.</summary>
class Sesja
{
    const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
    static readonly byte[] Kolacja = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    readonly NetworkStream strumien;
    readonly SqliteConnection baza;
    int rozmiarPakietu = 4096;
    bool fmtOnly, noBrowseTable;
    SqliteTransaction transakcjaBiezaca;

    public Sesja(TcpClient klient, string polaczenie)
    {
        klient.NoDelay = true;
        strumien = klient.GetStream();
        baza = new SqliteConnection(polaczenie);
        baza.Open();
        new SqliteCommand("PRAGMA synchronous=NORMAL;", baza).ExecuteNonQuery();
    }

    public void Obsluguj()
    {
        using (baza)
            while (true)
            {
                (byte typ, byte[] dane) = CzytajWiadomosc();
                var odpowiedz = new Zapis();
                try
                {
                    switch (typ)
                    {
                        case 0x12: PreLogin(odpowiedz); break;
                        case 0x10: Login(dane, odpowiedz); break;
                        case 0x01: Wykonaj(Ucs2(dane, Naglowki(dane), dane.Length - Naglowki(dane)), new List<SqliteParameter>(), false, odpowiedz); break;
                        case 0x03: Rpc(dane, odpowiedz); break;
                        // An attention message (TDS type 0x06) also lands here and gets an ERROR
                        // token back, unlike SQL Server, which cancels the running request and
                        // answers with a DONE carrying the attention bit.
                        default: throw new NotSupportedException("Nieobsługiwany rodzaj wiadomości TDS: " + typ);
                    }
                }
                catch (Exception e) when (e is NotSupportedException || e is InvalidOperationException || e is FormatException)
                {
                    odpowiedz = new Zapis();
                    Blad(odpowiedz, e.Message);
                    Done(odpowiedz, 0xFD, DoneError, 0, 0);
                }
                Wyslij(odpowiedz.ToArray());
            }
    }

    (byte, byte[]) CzytajWiadomosc()
    {
        var dane = new MemoryStream();
        byte typ;
        byte[] naglowek = new byte[8];
        do
        {
            strumien.ReadExactly(naglowek);
            typ = naglowek[0];
            byte[] czesc = new byte[(naglowek[2] << 8 | naglowek[3]) - 8];
            strumien.ReadExactly(czesc);
            dane.Write(czesc);
        } while ((naglowek[1] & 0x01) == 0);
        return (typ, dane.ToArray());
    }

    void Wyslij(byte[] dane)
    {
        int pozycja = 0, numer = 1;
        do
        {
            int ile = Math.Min(rozmiarPakietu - 8, dane.Length - pozycja);
            bool ostatni = pozycja + ile == dane.Length;
            // Every connection reports the same SPID in bytes 4 and 5 of the packet header, unlike
            // SQL Server, which gives each session its own.
            strumien.Write(new byte[] { 0x04, (byte)(ostatni ? 1 : 0), (byte)((ile + 8) >> 8), (byte)(ile + 8), 0, 0x33, (byte)numer++, 0 });
            strumien.Write(dane, pozycja, ile);
            pozycja += ile;
        } while (pozycja < dane.Length);
    }

    static int Naglowki(byte[] dane) => BitConverter.ToInt32(dane, 0); // ALL_HEADERS: its own length first

    static string Ucs2(byte[] dane, int od, int bajty) => Encoding.Unicode.GetString(dane, od, bajty);

    void PreLogin(Zapis z)
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator
        byte[][] opcje = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        int przesuniecie = opcje.Length * 5 + 1;
        for (int i = 0; i < opcje.Length; i++)
        {
            z.Bajt((byte)i).BajtyBE((ushort)przesuniecie).BajtyBE((ushort)opcje[i].Length);
            przesuniecie += opcje[i].Length;
        }
        z.Bajt(0xFF);
        foreach (byte[] o in opcje) z.Bajty(o);
    }

    void Login(byte[] dane, Zapis z)
    {
        // The user name and password in LOGIN7 are never read, so any login succeeds, unlike SQL
        // Server, which authenticates it.
        rozmiarPakietu = Math.Clamp(BitConverter.ToInt32(dane, 8), 512, 32767);
        string bazaDanych = Ucs2(dane, BitConverter.ToUInt16(dane, 68), BitConverter.ToUInt16(dane, 70) * 2);
        // The database name is only echoed back in the ENVCHANGE. Every connection uses the one
        // SQLite file whatever name it gives, unlike SQL Server, which opens the named database or
        // refuses the login.
        if (bazaDanych == "") bazaDanych = "serwis";
        EnvChange(z, 1, bazaDanych, "master");
        var kolacja = new Zapis().Bajt(7).Bajt(5).Bajty(Kolacja).Bajt(0).ToArray();
        z.Bajt(0xE3).Int16((short)kolacja.Length).Bajty(kolacja);
        var ack = new Zapis().Bajt(1).Bajty(new byte[] { 0x74, 0, 0, 0x04 }).BVarChar("Microsoft SQL Server").Bajty(new byte[] { 15, 0, 0x07, 0xD0 }).ToArray();
        z.Bajt(0xAD).Int16((short)ack.Length).Bajty(ack);
        EnvChange(z, 4, rozmiarPakietu.ToString(), "4096");
        Done(z, 0xFD, 0, 0, 0);
    }

    static void EnvChange(Zapis z, byte rodzaj, string nowa, string stara)
    {
        var tresc = new Zapis().Bajt(rodzaj).BVarChar(nowa).BVarChar(stara).ToArray();
        z.Bajt(0xE3).Int16((short)tresc.Length).Bajty(tresc);
    }

    static void Done(Zapis z, byte token, ushort status, ushort polecenie, long wiersze) =>
        z.Bajt(token).Int16((short)status).Int16((short)polecenie).Int64(wiersze);

    static void Blad(Zapis z, string komunikat)
    {
        // Every error goes out with the same fixed number, state, class and line, and with
        // SQLite's message text, unlike SQL Server, which reports the engine's own error number,
        // severity and line.
        var tresc = new Zapis().Int32(50000).Bajt(1).Bajt(16).UsVarChar(komunikat).BVarChar("serwis").BVarChar("").Int32(1).ToArray();
        z.Bajt(0xAA).Int16((short)tresc.Length).Bajty(tresc);
    }

    /// <summary>An RPC call: sp_executesql (id 10) with its statement, declarations and values.</summary>
    void Rpc(byte[] dane, Zapis z)
    {
        var c = new Odczyt(dane, Naglowki(dane));
        ushort nazwa = c.UInt16();
        string procedura = nazwa == 0xFFFF ? "#" + c.UInt16() : c.Tekst(nazwa);
        c.UInt16(); // option flags
        var parametry = new List<(string, object)>();
        while (c.Pozycja < dane.Length)
        {
            string nazwaParametru = c.Tekst(c.Bajt());
            // The output flag is skipped and no RETURNVALUE token is ever sent, so an output
            // parameter comes back unchanged, unlike SQL Server.
            c.Bajt(); // status flags
            parametry.Add((nazwaParametru, c.Wartosc()));
        }
        if ((procedura != "#10" && !procedura.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) || parametry.Count == 0)
        {
            Blad(z, "Obsługiwana jest tylko procedura sp_executesql, nie " + procedura);
            Done(z, 0xFE, DoneError, 0, 0);
            return;
        }
        // The declaration string (the second parameter) is skipped, so each value keeps the type
        // it was sent with, unlike SQL Server, which converts it to the declared type.
        var wartosci = parametry.Skip(2).Select(p => new SqliteParameter(p.Item1, p.Item2 ?? DBNull.Value)).ToList();
        Wykonaj((string)parametry[0].Item2, wartosci, true, z);
    }

    /// <summary>Runs each statement of a batch in one transaction and writes its tokens.</summary>
    void Wykonaj(string sql, List<SqliteParameter> parametry, bool rpc, Zapis z)
    {
        byte tokenDone = rpc ? (byte)0xFF : (byte)0xFD;
        var ustawienia = (fmtOnly, noBrowseTable);
        bool blad = false;
        int ostatniDone = -1;
        using (var transakcja = transakcjaBiezaca = baza.BeginTransaction())
        {
            foreach (string polecenie in TSql.Podziel(TSql.Przepisz(sql)))
            {
                string[] slowa = polecenie.ToUpperInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                ostatniDone = z.Dlugosc;
                if (slowa[0] == "SET")
                {
                    if (slowa.Length > 2 && slowa[1] == "FMTONLY") fmtOnly = slowa[2] == "ON";
                    if (slowa.Length > 2 && slowa[1] == "NO_BROWSETABLE") noBrowseTable = slowa[2] == "ON";
                    Done(z, tokenDone, DoneMore, 0, 0);
                    continue;
                }
                if (fmtOnly && slowa[0] != "SELECT")
                {
                    Done(z, tokenDone, DoneMore, 0, 0);
                    continue;
                }
                try
                {
                    using var polecenieSqlite = new SqliteCommand(polecenie, baza, transakcja);
                    foreach (SqliteParameter p in parametry)
                        if (polecenie.Contains(p.ParameterName, StringComparison.OrdinalIgnoreCase))
                            polecenieSqlite.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
                    using var czytnik = polecenieSqlite.ExecuteReader();
                    if (czytnik.FieldCount > 0)
                    {
                        long wiersze = Wynik(czytnik, z);
                        ostatniDone = z.Dlugosc;
                        Done(z, tokenDone, DoneMore | DoneCount, 0xC1, wiersze);
                    }
                    else
                    {
                        int zmienione = czytnik.RecordsAffected;
                        Done(z, tokenDone, (ushort)(DoneMore | (zmienione >= 0 ? DoneCount : 0)), 0xC3, Math.Max(zmienione, 0));
                    }
                }
                catch (SqliteException e)
                {
                    Blad(z, e.Message);
                    ostatniDone = z.Dlugosc;
                    Done(z, tokenDone, DoneError, 0, 0);
                    blad = true;
                    // The rest of the batch is dropped after any error, unlike SQL Server, which
                    // runs on after a statement-level error such as a constraint violation.
                    break;
                }
            }
            transakcja.Commit();
        }
        if (rpc)
        {
            // SET inside sp_executesql lasts only until its end, as in SQL Server
            (fmtOnly, noBrowseTable) = ustawienia;
            z.Bajt(0x79).Int32(0); // RETURNSTATUS
            Done(z, 0xFE, (ushort)(blad ? DoneError : 0), 0, 0);
        }
        else if (ostatniDone < 0)
            Done(z, 0xFD, 0, 0, 0);
        else
            z.Wyczysc(ostatniDone + 1, DoneMore); // the last DONE of a batch has no DONE_MORE
    }

    /// <summary>Column metadata from SQLite's schema of the result, types as SQL Server would declare them.</summary>
    record Kolumna(string Nazwa, string Typ, int Precyzja, int Skala, string Tabela, string KolumnaBazowa, bool Klucz);

    long Wynik(SqliteDataReader czytnik, Zapis z)
    {
        var wiersze = new List<object[]>();
        while (czytnik.Read())
        {
            var wiersz = new object[czytnik.FieldCount];
            for (int i = 0; i < wiersz.Length; i++) wiersz[i] = czytnik.IsDBNull(i) ? null : czytnik.GetValue(i);
            wiersze.Add(wiersz);
        }
        DataTable schemat = czytnik.GetSchemaTable();
        var kolumny = new List<Kolumna>();
        for (int i = 0; i < czytnik.FieldCount; i++)
        {
            DataRow r = schemat.Rows[i];
            string tabela = r["BaseTableName"] as string;
            string bazowa = r["BaseColumnName"] as string;
            string zadeklarowany = string.IsNullOrEmpty(tabela) ? "" : TypZadeklarowany(tabela, bazowa);
            string nazwa = czytnik.GetName(i);
            if (string.IsNullOrEmpty(tabela) && nazwa.Any(c => !char.IsLetterOrDigit(c) && c != '_')) nazwa = ""; // no name, as SQL Server gives an expression
            kolumny.Add(Typ(nazwa, zadeklarowany, wiersze.Select(w => w[i]), string.IsNullOrEmpty(tabela) ? null : tabela,
                bazowa, r["IsKey"] is true));
        }
        var tabele = kolumny.Where(k => k.Tabela != null).Select(k => k.Tabela).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

        z.Bajt(0x81).Int16((short)kolumny.Count);
        foreach (Kolumna k in kolumny)
        {
            // Every column is reported nullable, key and NOT NULL columns too, unlike SQL Server,
            // which reports each column's real nullability.
            z.Int32(0).Bajt((byte)(k.Tabela != null ? 0x09 : 0x01)).Bajt(0); // user type, nullable (+ updatable)
            switch (k.Typ)
            {
                case "int": z.Bajt(0x26).Bajt(4); break;
                case "bigint": z.Bajt(0x26).Bajt(8); break;
                case "bit": z.Bajt(0x68).Bajt(1); break;
                case "float": z.Bajt(0x6D).Bajt(8); break;
                case "decimal": z.Bajt(0x6A).Bajt(Dlugosc(k.Precyzja)).Bajt((byte)k.Precyzja).Bajt((byte)k.Skala); break;
                default: z.Bajt(0xE7).Int16((short)(Math.Min(k.Precyzja, 4000) * 2)).Bajty(Kolacja); break;
            }
            z.BVarChar(k.Nazwa);
        }
        if (noBrowseTable)
        {
            var nazwy = new Zapis();
            foreach (string t in tabele) nazwy.Bajt(1).UsVarChar(t);
            z.Bajt(0xA4).Int16((short)nazwy.Dlugosc).Bajty(nazwy.ToArray());
            var info = new Zapis();
            for (int i = 0; i < kolumny.Count; i++)
            {
                Kolumna k = kolumny[i];
                bool inna = k.Tabela != null && !string.Equals(k.KolumnaBazowa, k.Nazwa, StringComparison.OrdinalIgnoreCase);
                info.Bajt((byte)(i + 1)).Bajt((byte)(k.Tabela == null ? 0 : tabele.IndexOf(k.Tabela) + 1))
                    .Bajt((byte)((k.Tabela == null ? 0x04 : 0) | (k.Klucz ? 0x08 : 0) | (inna ? 0x20 : 0)));
                if (inna) info.BVarChar(k.KolumnaBazowa);
            }
            z.Bajt(0xA5).Int16((short)info.Dlugosc).Bajty(info.ToArray());
        }
        // Under FMTONLY the SELECT has already run against SQLite and its rows were read; only
        // sending them is skipped, unlike SQL Server, which does not execute the query.
        if (fmtOnly) return 0;
        foreach (object[] wiersz in wiersze)
        {
            z.Bajt(0xD1);
            for (int i = 0; i < kolumny.Count; i++) Wartosc(z, kolumny[i], wiersz[i]);
        }
        return wiersze.Count;
    }

    readonly Dictionary<string, string> typy = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>The type a column was declared with, e.g. "numeric(18,0)", from PRAGMA table_info.</summary>
    string TypZadeklarowany(string tabela, string kolumna)
    {
        if (!typy.ContainsKey(tabela + "." + kolumna))
        {
            using var info = new SqliteCommand("PRAGMA table_info([" + tabela + "])", baza, transakcjaBiezaca).ExecuteReader();
            while (info.Read()) typy[tabela + "." + info.GetString(1)] = info.GetString(2).ToLowerInvariant();
        }
        return typy.GetValueOrDefault(tabela + "." + kolumna, "");
    }

    static byte Dlugosc(int precyzja) => (byte)(precyzja <= 9 ? 5 : precyzja <= 19 ? 9 : precyzja <= 28 ? 13 : 17);

    /// <summary>SQL Server's type of a column: its declared type, or for an expression the type of its values.</summary>
    static Kolumna Typ(string nazwa, string typ, IEnumerable<object> wartosci, string tabela, string bazowa, bool klucz)
    {
        string rodzaj = typ.Split('(')[0].Trim();
        int[] liczby = typ.Contains('(') ? typ.Split('(', ')')[1].Split(',').Select(s => int.TryParse(s, out int n) ? n : 4000).ToArray() : Array.Empty<int>();
        switch (rodzaj)
        {
            case "int": case "integer": return new(nazwa, "int", 0, 0, tabela, bazowa, klucz);
            case "bigint": return new(nazwa, "bigint", 0, 0, tabela, bazowa, klucz);
            case "bit": return new(nazwa, "bit", 0, 0, tabela, bazowa, klucz);
            case "float": case "real": case "double": return new(nazwa, "float", 0, 0, tabela, bazowa, klucz);
            case "decimal": case "numeric":
                return new(nazwa, "decimal", liczby.Length > 0 ? liczby[0] : 18, liczby.Length > 1 ? liczby[1] : 0, tabela, bazowa, klucz);
            // A column with no declared type is typed from its values (bigint, float, or
            // nvarchar(4000) when it has no non-null values), unlike SQL Server, which types an
            // expression from its operands.
            case "":
                var znane = wartosci.Where(w => w != null).ToList();
                if (znane.Count > 0 && znane.All(w => w is long)) return new(nazwa, "bigint", 0, 0, tabela, bazowa, klucz);
                if (znane.Count > 0 && znane.All(w => w is long || w is double)) return new(nazwa, "float", 0, 0, tabela, bazowa, klucz);
                return new(nazwa, "nvarchar", 4000, 0, tabela, bazowa, klucz);
            default: return new(nazwa, "nvarchar", liczby.Length > 0 ? liczby[0] : 4000, 0, tabela, bazowa, klucz);
        }
    }

    static void Wartosc(Zapis z, Kolumna k, object w)
    {
        if (w == null)
        {
            if (k.Typ == "nvarchar") z.Int16(-1); else z.Bajt(0);
            return;
        }
        switch (k.Typ)
        {
            case "int": z.Bajt(4).Int32((int)Convert.ToInt64(w, CultureInfo.InvariantCulture)); break;
            case "bigint": z.Bajt(8).Int64(Convert.ToInt64(w, CultureInfo.InvariantCulture)); break;
            case "bit": z.Bajt(1).Bajt((byte)(Convert.ToInt64(w, CultureInfo.InvariantCulture) != 0 ? 1 : 0)); break;
            case "float": z.Bajt(8).Bajty(BitConverter.GetBytes(Convert.ToDouble(w, CultureInfo.InvariantCulture))); break;
            case "decimal":
                decimal d = Math.Round(w is string s ? decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToDecimal(w, CultureInfo.InvariantCulture), k.Skala);
                System.Numerics.BigInteger calosc = new System.Numerics.BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, k.Skala));
                byte dl = Dlugosc(k.Precyzja);
                byte[] bajty = new byte[dl - 1];
                calosc.ToByteArray(isUnsigned: true).CopyTo(bajty, 0);
                z.Bajt(dl).Bajt((byte)(d < 0 ? 0 : 1)).Bajty(bajty);
                break;
            default:
                string tekst = Convert.ToString(w, CultureInfo.InvariantCulture);
                z.Int16((short)(tekst.Length * 2)).Bajty(Encoding.Unicode.GetBytes(tekst));
                break;
        }
    }
}

/// <summary>Little-endian writer of TDS tokens.</summary>
class Zapis
{
    readonly MemoryStream dane = new();
    public int Dlugosc => (int)dane.Length;
    public Zapis Bajt(byte b) { dane.WriteByte(b); return this; }
    public Zapis Bajty(byte[] b) { dane.Write(b); return this; }
    public Zapis BajtyBE(ushort v) => Bajt((byte)(v >> 8)).Bajt((byte)v);
    public Zapis Int16(short v) => Bajty(BitConverter.GetBytes(v));
    public Zapis Int32(int v) => Bajty(BitConverter.GetBytes(v));
    public Zapis Int64(long v) => Bajty(BitConverter.GetBytes(v));
    public Zapis BVarChar(string s) => Bajt((byte)s.Length).Bajty(Encoding.Unicode.GetBytes(s));
    public Zapis UsVarChar(string s) => Int16((short)s.Length).Bajty(Encoding.Unicode.GetBytes(s));
    public void Wyczysc(int pozycja, byte bity) { dane.GetBuffer()[pozycja] &= (byte)~bity; }
    public byte[] ToArray() => dane.ToArray();
}

/// <summary>Little-endian reader of an RPC call and its parameter values.</summary>
class Odczyt
{
    readonly byte[] dane;
    public int Pozycja;

    public Odczyt(byte[] dane, int pozycja) { this.dane = dane; Pozycja = pozycja; }

    public byte Bajt() => dane[Pozycja++];
    public ushort UInt16() { Pozycja += 2; return BitConverter.ToUInt16(dane, Pozycja - 2); }
    public string Tekst(int znaki) { Pozycja += znaki * 2; return Encoding.Unicode.GetString(dane, Pozycja - znaki * 2, znaki * 2); }
    byte[] Bajty(int ile) { Pozycja += ile; return dane[(Pozycja - ile)..Pozycja]; }

    /// <summary>TYPE_INFO and the value of one parameter, for the types SqlClient sends here.</summary>
    public object Wartosc()
    {
        byte typ = Bajt();
        switch (typ)
        {
            case 0x26: // INTN
            {
                Bajt();
                byte dl = Bajt();
                byte[] b = Bajty(dl);
                return dl switch { 0 => null, 1 => (long)b[0], 2 => (long)BitConverter.ToInt16(b), 4 => (long)BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
            }
            case 0x68: // BITN
            {
                Bajt();
                byte dl = Bajt();
                return dl == 0 ? null : (object)(long)Bajt();
            }
            case 0x6D: // FLTN
            {
                Bajt();
                byte dl = Bajt();
                byte[] b = Bajty(dl);
                return dl switch { 0 => null, 4 => (double)BitConverter.ToSingle(b), _ => BitConverter.ToDouble(b) };
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                Bajt();
                Bajt();
                byte skala = Bajt();
                byte dl = Bajt();
                if (dl == 0) return null;
                bool dodatnia = Bajt() == 1;
                var calosc = new System.Numerics.BigInteger(Bajty(dl - 1), isUnsigned: true);
                if (skala == 0 && calosc <= long.MaxValue) return dodatnia ? (long)calosc : -(long)calosc; // exact: SQLite reads a decimal's text through a double
                decimal d = (decimal)calosc / (decimal)Math.Pow(10, skala);
                return dodatnia ? d : -d;
            }
            case 0xE7: // NVARCHAR
            {
                ushort max = UInt16();
                Bajty(5); // collation
                byte[] b;
                if (max == 0xFFFF)
                {
                    // PLP: total length, then chunks up to a zero-length one
                    ulong calkowita = BitConverter.ToUInt64(Bajty(8));
                    if (calkowita == ulong.MaxValue) return null;
                    var tresc = new MemoryStream();
                    for (int dl = BitConverter.ToInt32(Bajty(4)); dl > 0; dl = BitConverter.ToInt32(Bajty(4))) tresc.Write(Bajty(dl));
                    b = tresc.ToArray();
                }
                else
                {
                    ushort dl = UInt16();
                    if (dl == 0xFFFF) return null;
                    b = Bajty(dl);
                }
                return Encoding.Unicode.GetString(b);
            }
            case 0x63: // NTEXT (a long statement): length, collation, value with its length
            {
                Bajty(4 + 5);
                int dl = BitConverter.ToInt32(Bajty(4));
                if (dl < 0) return null;
                return Encoding.Unicode.GetString(Bajty(dl));
            }
            default:
                throw new NotSupportedException("Nieobsługiwany typ parametru TDS: 0x" + typ.ToString("X2"));
        }
    }
}
