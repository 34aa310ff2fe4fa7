/*
 * Drives towarDodaj, the dialog that adds or edits a line of an order, and Towar, the goods picker
 * it opens, against the Baza database. Flags set before the dialog is shown choose the mode:
 * poprawiam, przyjeciedodaj, przyjeciepopraw or mikro. id1 names the order and idtw names an
 * existing line. Zaladuj shows the dialog and answers the modal picker from a timer. Each test
 * then raises a save handler and reads the stored row back from the database.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using serwis;

namespace Serwis.Tests
{
    public class TowarDodajTests : IClassFixture<Baza>
    {
        readonly Baza baza;
        public TowarDodajTests(Baza baza) { this.baza = baza; }

        /// <summary>
        /// Shows the dialog; a new item line opens the goods picker there, modal: the goods of row
        /// wiersz are chosen in it by a double-click, as the user would.
        /// </summary>
        static void Zaladuj(towarDodaj okno, int wiersz = -1)
        {
            // Show doesn't return while the picker is modal, so the choice must come from a
            // WinForms timer. Its Tick still runs on this thread inside the picker's message loop,
            // checking every 50 ms for an open Towar form.
            var zegar = new Timer { Interval = 50 };
            zegar.Tick += (s, e) =>
            {
                Towar towar = Application.OpenForms.OfType<Towar>().FirstOrDefault();
                // Ticks before the picker appears do nothing. The timer stops before the
                // double-click, so it can't fire again while the picker closes.
                if (towar == null) return;
                zegar.Stop();
                Okno.Wywolaj(towar, "dgvTowary_CellDoubleClick", null, new DataGridViewCellEventArgs(1, wiersz));
            };
            // With the default -1 the timer never starts: edit and intake modes are shown without
            // any choice of goods.
            if (wiersz >= 0) zegar.Start();
            okno.Show(); // raises Load
            // Disposing once Show has returned ends the timer whether or not a picker ever opened.
            zegar.Dispose();
            // the window manager activates the dialog again once the picker has closed
            Okno.Zdarzenie(okno, "towarDodaj_Activated", EventArgs.Empty);
        }

        static DataGridView Ceny(towarDodaj okno) => Okno.Pole<DataGridView>(okno, "dataGridView1");

        [Fact]
        public void Towar_ListaTowarowIWyborWypelniaPola()
        {
            var pola = new[] { new TextBox(), new TextBox(), new TextBox(), new TextBox() };
            var towar = new Towar { polacz = baza.Polacz, boxTowarSymbol = pola[0], boxTowarNazwa = pola[1], boxTowarOpis = pola[2], boxTowarID = pola[3] };
            // Towar is used here on its own, never shown; raising its Load fills dgvTowary from
            // the database.
            Okno.Zdarzenie(towar, "Towar_Load", EventArgs.Empty);
            DataGridView siatka = Okno.Pole<DataGridView>(towar, "dgvTowary");
            Assert.Equal(new[] { "Filtr oleju", "Olej silnikowy 5W30" }, siatka.Rows.Cast<DataGridViewRow>().Select(w => w.Cells["Nazwa"].Value));

            // The chosen goods come from the current row, here row 1; choosing copies symbol,
            // name, description and id into the four boxes.
            siatka.CurrentCell = siatka.Rows[1].Cells[1];
            Okno.Zdarzenie(towar, "btWybierz_Click", EventArgs.Empty);

            Assert.Equal(new[] { "OLEJ-5W30", "Olej silnikowy 5W30", "Olej syntetyczny 1 l", "1" }, pola.Select(p => p.Text));
            Assert.Equal("1", towar.id_tw);
        }

        [Fact]
        public void NowaPozycja_TowarCenaZKartotekiIZapis()
        {
            var okno = new towarDodaj { polacz = baza.Polacz, id1 = 100 };
            Zaladuj(okno, 1);
            Assert.Equal("OLEJ-5W30", okno.textTwSymbol.Text);
            // The mechanic list is bound to a DataTable with three rows.
            Assert.Equal(3, ((DataTable)okno.cbmechanik.DataSource).Rows.Count);
            Assert.Equal(45.50m, Convert.ToDecimal(Ceny(okno).Rows[0].Cells[1].Value)); // the cbCenaS column, tc_CenaBrutto1

            Ceny(okno).CurrentCell = Ceny(okno).Rows[0].Cells[1];
            // The click on the price cell takes that price into cena; the Activated event after it
            // must leave the price as it is.
            Okno.Wywolaj(okno, "dataGridView1_CellClick", null, new DataGridViewCellEventArgs(1, 0));
            // activated again, as after a message box or another window: the price stays
            Okno.Zdarzenie(okno, "towarDodaj_Activated", EventArgs.Empty);
            Assert.Equal(45.50m, okno.cena.Value);
            okno.ilosc.Value = 2.5m;
            okno.cbmechanik.SelectedValue = 3L;
            okno.textTwOpisNasz.Text = "Wymiana oleju";
            Okno.Zdarzenie(okno, "btZapisz_Click", EventArgs.Empty);

            // The stored value is 2.5 × 45.50 = 113.75. The row is found by idtw, which holds the
            // line id after saving.
            Assert.Equal(113.75m, Convert.ToDecimal(baza.Wartosc("select zlp_wartosc from nex_zl_pozycje where zlp_id=@p0 and zlp_zlid=100 and zlp_twid=1 and zlp_mechanik=3 and zlp_cenab=45.5", okno.idtw)));
        }

        [Fact]
        public void NowaPozycjaBezMechanika_OtwieraSieDoPoprawy()
        {
            var okno = new towarDodaj { polacz = baza.Polacz, id1 = 600 };
            Zaladuj(okno, 0);
            Ceny(okno).CurrentCell = Ceny(okno).Rows[0].Cells[1];
            // The goods of row 0 are chosen and a price is taken, but no mechanic is selected
            // before saving.
            Okno.Wywolaj(okno, "dataGridView1_CellClick", null, new DataGridViewCellEventArgs(1, 0));
            Okno.Zdarzenie(okno, "btZapisz_Click", EventArgs.Empty);

            // loaded as the order form loads a line before it opens the dialog to edit it
            var poprawa = new towarDodaj { polacz = baza.Polacz, poprawiam = "tak", idtw = okno.idtw, id_tw = "2" };
            poprawa.textTwID.Text = "2";
            // The stored mechanic is read back and handed to the edit dialog, as the order form
            // does; after Load the dialog must hold 0 with nothing selected in the list.
            poprawa.mechanik = Convert.ToInt64(baza.Wartosc("select zlp_mechanik from nex_zl_pozycje where zlp_id=@p0", okno.idtw));
            Zaladuj(poprawa);

            Assert.Equal(0L, poprawa.mechanik);
            Assert.Null(poprawa.cbmechanik.SelectedValue);
        }

        [Fact]
        public void PoprawaPozycji_ZmieniaIloscIWartosc()
        {
            baza.Wykonaj("insert into nex_zl_pozycje (zlp_id, zlp_zlid, zlp_twid, zlp_rodzaj, zlp_cenab, zlp_ilosc, zlp_rabat, zlp_wartosc, zlp_opisnasz, zlp_del, zlp_mechanik) values (201, 200, 2, 1, 29.99, 1, 0, 29.99, '', 0, 2)");
            // Edit mode takes the line id in idtw and the goods id both in id_tw and in textTwID,
            // set before Load as the order form sets them.
            var okno = new towarDodaj { polacz = baza.Polacz, poprawiam = "tak", idtw = 201, id_tw = "2", mechanik = 2 };
            okno.textTwID.Text = "2";
            okno.cena.Value = 29.99m;
            Zaladuj(okno);
            Assert.Equal(2L, okno.cbmechanik.SelectedValue);

            okno.ilosc.Value = 3;
            Okno.Zdarzenie(okno, "bt_popraw_Click", EventArgs.Empty);

            // The new value is 3 × 29.99 = 89.97, and the mechanic 2 is kept.
            Assert.Equal(89.97m, Convert.ToDecimal(baza.Wartosc("select zlp_wartosc from nex_zl_pozycje where zlp_id=201 and zlp_ilosc=3 and zlp_mechanik=2")));
        }

        [Fact]
        public void NowePrzyjecie_ZapisujeZgloszenieKlienta()
        {
            var okno = new towarDodaj { polacz = baza.Polacz, przyjeciedodaj = "tak", id1 = 300 };
            Zaladuj(okno);
            okno.textTwOpis.Text = "Stuki w zawieszeniu";
            okno.textTwOpisNasz.Text = "Do sprawdzenia";

            Okno.Zdarzenie(okno, "btzapiszZgloszenie_Click", EventArgs.Empty);

            // The customer's description is stored with a trailing CRLF; our description is stored
            // as typed.
            Assert.Equal("Stuki w zawieszeniu\r\n", baza.Wartosc("select zlpr_opisklient from nex_zl_przyjecie where zlpr_id=@p0 and zlpr_zlid=300 and zlpr_opisnasz='Do sprawdzenia'", okno.idtw));
        }

        [Fact]
        public void PoprawaPrzyjecia_ZmieniaOpisy()
        {
            baza.Wykonaj("insert into nex_zl_przyjecie (zlpr_id, zlpr_zlid, zlpr_opisklient, zlpr_opisnasz, zlpr_cenab, zlpr_ilosc, zlpr_rabat, zlpr_wartosc, zlpr_del) values (401, 400, 'Hałas', '', 0, 0, 0, 0, 0)");
            // Both descriptions are set before Load, as the order form fills them; Load must keep
            // them so the correction saves the new texts.
            var okno = new towarDodaj { polacz = baza.Polacz, przyjeciepopraw = "tak", idtw = 401 };
            okno.textTwOpis.Text = "Hałas przy hamowaniu";
            okno.textTwOpisNasz.Text = "Klocki do wymiany";
            Zaladuj(okno);

            Okno.Zdarzenie(okno, "btPoprawZgloszenie_Click", EventArgs.Empty);

            Assert.Equal("Klocki do wymiany", baza.Wartosc("select zlpr_opisnasz from nex_zl_przyjecie where zlpr_id=401 and zlpr_opisklient='Hałas przy hamowaniu'"));
        }

        [Fact]
        public void Mikro_TowaryZEwidencjiICenyPoziomow()
        {
            var okno = new towarDodaj { polacz = baza.Polacz, mikro = "tak", id1 = 500 };
            // In mikro mode, row 0 of the picker gives PLYN-01, and the price grid lists the
            // levels D, H and S with 27.50 at H.
            Zaladuj(okno, 0);

            Assert.Equal("PLYN-01", okno.textTwSymbol.Text);
            Assert.Equal(new[] { "D", "H", "S" }, Ceny(okno).Rows.Cast<DataGridViewRow>().Select(w => w.Cells[0].Value));
            Assert.Equal(27.50m, Convert.ToDecimal(Ceny(okno).Rows[1].Cells[1].Value));
        }
    }
}
