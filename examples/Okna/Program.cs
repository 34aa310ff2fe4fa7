// Example: the caller's part of the workshop program (its order form and menu are not part of
// Serwis). It sets the public fields the caller sets, shows the dialog named on the command line
// and, after it closes, prints what the dialog filled in.
//
//   mono Okna.exe POLACZENIE samochody ID_KLIENTA
//   mono Okna.exe POLACZENIE wizyty
//   mono Okna.exe POLACZENIE pozycja ID_ZLECENIA [mikro]            new item line
//   mono Okna.exe POLACZENIE pozycja-popraw ID_POZYCJI [mikro]      edit an item line
//   mono Okna.exe POLACZENIE przyjecie ID_ZLECENIA                  new intake record
//   mono Okna.exe POLACZENIE przyjecie-popraw ID_PRZYJECIA          edit an intake record
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using serwis;

static class Okna
{
    [STAThread]
    static void Main(string[] args)
    {
        string polacz = args[0];
        string mikro = args.Length > 3 && args[3] == "mikro" ? "tak" : "nie";
        switch (args[1])
        {
            case "samochody":
                var pola = new TextBox[9];
                for (int i = 0; i < pola.Length; i++) pola[i] = new TextBox();
                using (var samochody = new samochody
                {
                    polacz = polacz, id_khf = args[2], pd1 = "Nr Fabryczny", pd2 = "Typ Tech.",
                    boxnrrej = pola[0], boxmarka = pola[1], boxmodel = pola[2], boxrok = pola[3], boxpoj = pola[4],
                    boxvin = pola[5], boxmoc = pola[6], boxnrfabryczny = pola[7], boxtyptech = pola[8]
                })
                    samochody.ShowDialog();
                Console.WriteLine("Nr Rej: {0}\nMarka: {1}\nModel: {2}\nRok: {3}\nPojemność: {4}\nVIN: {5}\nMoc: {6}\nNr Fabryczny: {7}\nTyp Tech.: {8}",
                    Array.ConvertAll(pola, p => (object)p.Text));
                break;
            case "wizyty":
                using (var wizyty = new wizyty { polacz = polacz })
                    wizyty.ShowDialog();
                break;
            default:
            {
                using var pozycja = new towarDodaj { polacz = polacz, mikro = mikro };
                if (args[1] == "pozycja") pozycja.id1 = long.Parse(args[2]);
                if (args[1] == "przyjecie") { pozycja.przyjeciedodaj = "tak"; pozycja.id1 = long.Parse(args[2]); }
                if (args[1] == "pozycja-popraw") WczytajPozycje(pozycja, long.Parse(args[2]));
                if (args[1] == "przyjecie-popraw") WczytajPrzyjecie(pozycja, long.Parse(args[2]));
                pozycja.ShowDialog();
                Console.WriteLine("Towar: {0} {1} {2}\nOpis: {3}\nCena: {4} Ilość: {5} Mechanik: {6}\nOpis serwisu: {7}",
                    pozycja.textTwID.Text, pozycja.textTwSymbol.Text, pozycja.textTwNazwa.Text, pozycja.textTwOpis.Text,
                    pozycja.cena.Value, pozycja.ilosc.Value, pozycja.cbmechanik.SelectedValue, pozycja.textTwOpisNasz.Text);
                break;
            }
        }
    }

    /// <summary>Loads an item line as the order form does before it opens the dialog to edit it.</summary>
    static void WczytajPozycje(towarDodaj pozycja, long id)
    {
        string towary = pozycja.mikro == "tak"
            ? "left join tw__ewid on tw_id=zlp_twid"
            : "left join tw__Towar on tw_Id=zlp_twid";
        object[] r = Wiersz(pozycja.polacz, "select zlp_twid, zlp_cenab, zlp_ilosc, zlp_opisnasz, zlp_mechanik, tw_symbol, tw_nazwa, tw_opis from nex_zl_pozycje "
            + towary + " where zlp_id=@id", id);
        pozycja.poprawiam = "tak";
        pozycja.idtw = id;
        pozycja.id_tw = r[0].ToString();
        pozycja.textTwID.Text = r[0].ToString();
        pozycja.cena.Value = Convert.ToDecimal(r[1]);
        pozycja.ilosc.Value = Convert.ToDecimal(r[2]);
        pozycja.textTwOpisNasz.Text = r[3].ToString();
        pozycja.mechanik = Convert.ToInt64(r[4]);
        pozycja.textTwSymbol.Text = r[5].ToString();
        pozycja.textTwNazwa.Text = r[6].ToString();
        pozycja.textTwOpis.Text = r[7].ToString();
    }

    /// <summary>Loads an intake record as the order form does before it opens the dialog to edit it.</summary>
    static void WczytajPrzyjecie(towarDodaj pozycja, long id)
    {
        object[] r = Wiersz(pozycja.polacz, "select zlpr_opisklient, zlpr_opisnasz from nex_zl_przyjecie where zlpr_id=@id", id);
        pozycja.przyjeciepopraw = "tak";
        pozycja.idtw = id;
        pozycja.textTwOpis.Text = r[0].ToString();
        pozycja.textTwOpisNasz.Text = r[1].ToString();
    }

    /// <summary>The values of the one row that sql selects for @id.</summary>
    static object[] Wiersz(string polacz, string sql, long id)
    {
        using (var con = new SqlConnection(polacz))
        {
            var cmd = new SqlCommand(sql, con);
            cmd.Parameters.AddWithValue("@id", id);
            con.Open();
            using (var r = cmd.ExecuteReader())
            {
                r.Read();
                var wartosci = new object[r.FieldCount];
                r.GetValues(wartosci);
                return wartosci;
            }
        }
    }
}
