/*
 * Drives the samochody dialog (a customer's vehicle list) inside the test process, against the
 * database of the Baza fixture. It sets the dialog's public fields and raises its private handlers
 * through Tests.Okno. Okno builds the dialog as an order form does, with nine text boxes it fills
 * when a vehicle is chosen, and then raises Load. Each test works on its own customer id, so rows
 * one test adds or deletes don't show up in another. The assembly attribute stops tests of
 * different classes from running at the same time.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;
using serwis;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Serwis.Tests
{
    public class SamochodyTests : IClassFixture<Baza>
    {
        readonly Baza baza;
        public SamochodyTests(Baza baza) { this.baza = baza; }

        /// <summary>The dialog as the order form opens it for a customer, loaded.</summary>
        samochody Okno(string klient, TextBox[] pola = null)
        {
            // Boxes the caller left null are created here, so a caller can pass an array and read
            // afterwards what the dialog wrote. Index i of pola is the box assigned at that
            // position below, and Wybor_WypelniaPolaZlecenia depends on that order.
            pola = pola ?? new TextBox[9];
            for (int i = 0; i < pola.Length; i++) pola[i] = pola[i] ?? new TextBox();
            var okno = new samochody
            {
                polacz = baza.Polacz, id_khf = klient, pd1 = "Nr Fabryczny", pd2 = "Typ Tech.",
                boxnrrej = pola[0], boxmarka = pola[1], boxmodel = pola[2], boxrok = pola[3], boxpoj = pola[4],
                boxvin = pola[5], boxmoc = pola[6], boxnrfabryczny = pola[7], boxtyptech = pola[8]
            };
            // Filling the grid happens in the Load handler, so the dialog must be raised once
            // before any grid or button is used.
            Okno_(okno, "samochody_Load");
            return okno;
        }

        static void Okno_(object okno, string zdarzenie) => Tests.Okno.Zdarzenie(okno, zdarzenie, EventArgs.Empty);

        static DataGridView Siatka(samochody okno) => Tests.Okno.Pole<DataGridView>(okno, "dgvSamochody");

        static void Wpisz(samochody okno, string pole, string tekst) => Tests.Okno.Pole<TextBox>(okno, pole).Text = tekst;

        [Fact]
        public void Lista_PojazdyKlienta()
        {
            DataGridView siatka = Siatka(Okno("5"));

            // Customer 5 has one vehicle in the test data. Column 0 is hidden, and column 9 shows
            // the header passed in pd1.
            Assert.Equal(1, siatka.Rows.Count);
            Assert.Equal("WX12345", siatka.Rows[0].Cells["Nr Rej"].Value);
            Assert.False(siatka.Columns[0].Visible);
            Assert.Equal("Nr Fabryczny", siatka.Columns[9].HeaderText);
        }

        [Fact]
        public void Dodanie_ZapisujePojazdKlienta()
        {
            samochody okno = Okno("20");
            Wpisz(okno, "textNrRej", "GD1234");
            Wpisz(okno, "textMarka", "Škoda");

            Okno_(okno, "btDodaj_Click");

            Assert.Equal("Škoda", baza.Wartosc("select zls_marka from nex_zl_samochody where zls_khid=@p0 and zls_nrrej=@p1", 20, "GD1234"));
            // The dialog's zls_id field must equal the id of the row it inserted, the only row
            // customer 20 has.
            Assert.Equal(Tests.Okno.Pole<long>(okno, "zls_id"), Convert.ToInt64(baza.Wartosc("select zls_id from nex_zl_samochody where zls_khid=@p0", 20)));
        }

        [Fact]
        public void Poprawa_ZmieniaWybranyPojazd()
        {
            // The fixed row ids 21 and 22 match the customer ids, and each is used by only one
            // test.
            baza.Wykonaj("insert into nex_zl_samochody (zls_id, zls_khid, zls_nrrej, zls_marka) values (21, 21, 'PO21', 'Ford')");
            samochody okno = Okno("21");
            // a double-click on a column header, row -1, chooses nothing
            Tests.Okno.Wywolaj(okno, "dgvSamochody_CellDoubleClick", null, new DataGridViewCellEventArgs(2, -1));
            Assert.Equal(-1, Tests.Okno.Pole<int>(okno, "rekordtabela"));

            // A double-click on row 0 chooses that vehicle and loads it into the edit boxes that
            // the correction button saves.
            Tests.Okno.Wywolaj(okno, "dgvSamochody_CellDoubleClick", null, new DataGridViewCellEventArgs(2, 0));
            Assert.Equal("Ford", Tests.Okno.Pole<TextBox>(okno, "textMarka").Text);
            Wpisz(okno, "textModel", "Focus");
            Okno_(okno, "btPoprawsamochod_Click");

            Assert.Equal("Focus", baza.Wartosc("select zls_model from nex_zl_samochody where zls_id=21"));
        }

        [Fact]
        public void Usuniecie_WierszaUsuwaPojazdZBazy()
        {
            baza.Wykonaj("insert into nex_zl_samochody (zls_id, zls_khid, zls_nrrej) values (22, 22, 'PO22')");
            samochody okno = Okno("22");

            DataGridView siatka = Siatka(okno);
            // Keyboard Delete goes through the grid's own key handling, which acts on the current
            // cell. Calling ProcessDataGridViewKey follows the same path a key press takes.
            siatka.CurrentCell = siatka.Rows[0].Cells[2];
            Tests.Okno.Wywolaj(siatka, "ProcessDataGridViewKey", new KeyEventArgs(Keys.Delete)); // the Delete key

            Assert.Equal(0L, Convert.ToInt64(baza.Wartosc("select count(*) from nex_zl_samochody where zls_khid=22")));
        }

        [Fact]
        public void Wybor_WypelniaPolaZlecenia()
        {
            var pola = new TextBox[9];
            samochody okno = Okno("5", pola);

            // A click on row 0 chooses the vehicle; save-and-close then copies its data into the
            // order form's boxes.
            Tests.Okno.Wywolaj(okno, "dgvSamochody_CellClick", null, new DataGridViewCellEventArgs(2, 0));
            Okno_(okno, "btzapiszZamknij_Click");

            Assert.Equal(new[] { "WX12345", "Fiat", "Punto", "2005", "1242", "ZFA188", "60", "F-1", "T-1" }, Array.ConvertAll(pola, p => p.Text));
        }

        [Fact]
        public void WersjaAll_EtykietyDlaUrzadzen()
        {
            // The version is set back in finally, so a failed assertion can't leave later tests
            // running with the "all" labels.
            Tests.Okno.Wersja("all");
            try
            {
                samochody okno = Okno("5");

                Assert.Equal("Dodaj Urządzenia", okno.Text);
                Assert.Equal("Nazwa", Tests.Okno.Pole<Label>(okno, "label1").Text);
                Assert.Equal("Nr Ewidencyjny", Siatka(okno).Columns[8].HeaderText);
            }
            finally
            {
                Tests.Okno.Wersja("samochody");
            }
        }
    }
}
