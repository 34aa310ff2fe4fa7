using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;

namespace Serwis.Tests
{
    /// <summary>
    /// The SQL Server stand-in on a new database file, with a few mechanics, goods, prices and a
    /// vehicle, as the workshop program's other parts would have put them there.
    /// </summary>
    public sealed class Baza : IDisposable
    {
        readonly Zaslepka zaslepka = new Zaslepka("sqlserver", "\"" + Path.Combine(Pomoc.Katalog(), "serwis.db") + "\"");
        public string Polacz => "Data Source=127.0.0.1," + zaslepka.Port + ";Initial Catalog=serwis;User ID=serwis;Password=serwis;Encrypt=False";

        public Baza()
        {
            // Mechanic 1 is named 'Brak'. The goods rows fill both editions: tw__Towar with
            // tw_Cena for the usual one, and tw__ewid with tw_ceny for "mikro". Vehicles belong to
            // clients 5 and 6.
            Wykonaj("insert into nex_zl_mechanik (zlm_id, zlm_nazwisko, zlm_imie, zlm_termin) values (1, 'Brak', '', 0), (2, 'Kowalski', 'Jan', 1), (3, 'Nowak', 'Piotr', 2)");
            Wykonaj("insert into tw__Towar (tw_Id, tw_Symbol, tw_Nazwa, tw_Opis) values (1, 'OLEJ-5W30', 'Olej silnikowy 5W30', 'Olej syntetyczny 1 l'), (2, 'FILTR-01', 'Filtr oleju', 'Filtr do Fiata')");
            Wykonaj("insert into tw_Cena (tc_Id, tc_IdTowar, tc_CenaBrutto1, tc_CenaBrutto2) values (1, 1, 45.50, 40.00), (2, 2, 29.99, 25.00)");
            Wykonaj("insert into tw__ewid (tw_id, tw_symbol, tw_nazwa, tw_opis) values (7, 'PLYN-01', 'Płyn chłodniczy', 'Płyn 5 l')");
            Wykonaj("insert into tw_ceny (tc_id, tc_idtowaru, tc_idpoziomu, tc_cenabrutto) values (1, 7, 1, 30.00), (2, 7, 2, 27.50), (3, 7, 3, 25.00)");
            Wykonaj("insert into nex_zl_samochody (zls_id, zls_khid, zls_nrrej, zls_marka, zls_model, zls_pojsilnika, zls_moc, zls_rokprod, zls_nrvin, zls_inne1, zls_inne2) "
                + "values (1, 5, 'WX12345', 'Fiat', 'Punto', '1242', '60', '2005', 'ZFA188', 'F-1', 'T-1'), (2, 6, 'KR777', 'Opel', 'Astra', '1600', '90', '2010', 'W0L', '', '')");
        }

        public void Wykonaj(string sql, params object[] wartosci) => Polecenie(sql, wartosci, c => c.ExecuteNonQuery());

        /// <summary>
        /// ExecuteScalar gives the first column of the first row.
        /// </summary>
        public object Wartosc(string sql, params object[] wartosci) => Polecenie(sql, wartosci, c => c.ExecuteScalar());

        /// <summary>Runs sql with its values as @p0, @p1...</summary>
        object Polecenie(string sql, object[] wartosci, Func<SqlCommand, object> wykonaj)
        {
            using (var con = new SqlConnection(Polacz))
            {
                var cmd = new SqlCommand(sql, con);
                // Values bind by position, so Wartosc("select ... where zls_id=@p0", 1) binds 1 as
                // @p0.
                for (int i = 0; i < wartosci.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, wartosci[i]);
                con.Open();
                // The result is taken while the connection is still open, before the using block
                // closes it.
                return wykonaj(cmd);
            }
        }

        public void Dispose() => zaslepka.Dispose();
    }

    /// <summary>Reaches the dialogs' handlers and controls, as the designer's wiring does.</summary>
    static class Okno
    {
        /// <summary>
        /// NonPublic lets the lookups find the dialogs' private handlers and fields.
        /// </summary>
        const BindingFlags Wszystkie = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// An unknown method name leaves GetMethod with null, so Invoke fails with a
        /// NullReferenceException.
        /// </summary>
        public static object Wywolaj(object okno, string metoda, params object[] argumenty) =>
            okno.GetType().GetMethod(metoda, Wszystkie).Invoke(okno, argumenty);

        /// <summary>Raises an event handler of the dialog with no sender.</summary>
        public static void Zdarzenie(object okno, string metoda, EventArgs e) => Wywolaj(okno, metoda, null, e);

        public static T Pole<T>(object okno, string nazwa) => (T)okno.GetType().GetField(nazwa, Wszystkie).GetValue(okno);

        /// <summary>The program's setting "versja", changed for one test.</summary>
        public static void Wersja(string wartosc)
        {
            var ustawienia = (System.Configuration.ApplicationSettingsBase)typeof(serwis.AppSettingManager).Assembly
                .GetType("serwis.Properties.Settings").GetProperty("Default").GetValue(null);
            // This changes only the in-memory Default instance, which is shared by later tests in
            // the same process until it is set back.
            ustawienia["versja"] = wartosc;
        }
    }
}
