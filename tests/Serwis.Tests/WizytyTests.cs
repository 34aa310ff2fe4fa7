/*
 * Tests the wizyty appointment form against one shared database. A class fixture fills the slot
 * table once through the form's own "inserttable" method. Every test then opens fresh forms on
 * that same connection and fires their load, calendar, cell and closing handlers through Okno.
 * Results are read back with Baza.Wartosc. Because the table is shared, the booking test ends by
 * freeing the slot it booked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using serwis;

namespace Serwis.Tests
{
    /// <summary>The database with the slot table that wizyty's "Wygeneruj tabele" makes.</summary>
    public sealed class BazaTerminow : IDisposable
    {
        /// <summary>
        /// One Baza per test class, disposed with the fixture, so every test in WizytyTests reads
        /// and writes the same table.
        /// </summary>
        public readonly Baza Baza = new Baza();

        public BazaTerminow()
        {
            // what "Wygeneruj tabele" does once its question is answered Yes
            Okno.Wywolaj(new wizyty { polacz = Baza.Polacz }, "inserttable");
        }

        public void Dispose() => Baza.Dispose();
    }

    public class WizytyTests : IClassFixture<BazaTerminow>
    {
        readonly Baza baza;
        public WizytyTests(BazaTerminow bazaTerminow) { baza = bazaTerminow.Baza; }

        /// <summary>
        /// Each call builds a new form on the shared connection and runs its Load handler, so a
        /// later Otworz reads whatever an earlier form saved.
        /// </summary>
        wizyty Otworz()
        {
            var okno = new wizyty { polacz = baza.Polacz };
            Okno.Zdarzenie(okno, "wizyty_Load", EventArgs.Empty);
            return okno;
        }

        static DataGridView Siatka(wizyty okno) => Okno.Pole<DataGridView>(okno, "dataGridView1");

        [Fact]
        public void Generowanie_DwadziesciaLatPoPolGodziny()
        {
            // 20 years of 365 days at 48 half-hour slots a day gives 365*20*48 = 350400 rows, and
            // exactly 48 rows for today, matched in the short date format.
            Assert.Equal(365L * 20 * 48, Convert.ToInt64(baza.Wartosc("select count(*) from nex_zl_wizyty")));
            Assert.Equal(48L, Convert.ToInt64(baza.Wartosc("select count(*) from nex_zl_wizyty where zlw_dzien=@p0", DateTime.Now.ToShortDateString())));
            Assert.Equal("WOLNE", baza.Wartosc("select zlw_20 from nex_zl_wizyty where zlw_id=2"));
        }

        [Fact]
        public void Dzis_GodzinyZWydrukuIKolumnaNaMechanika()
        {
            DataGridView siatka = Siatka(Otworz());

            // Half-hour rows from 07:00 through 18:00 give 11 * 2 + 1 = 23 rows, so row 2 is 08:00
            // and row 22 is 18:00.
            Assert.Equal(23, siatka.Rows.Count); // 07:00 to 18:00
            Assert.Equal("07:00", siatka.Rows[0].Cells[2].Value);
            Assert.Equal("18:00", siatka.Rows[22].Cells[2].Value);
            // Column 1 holds the day and column 2 the hour, so only visible columns after index 2
            // are counted as per-mechanic columns.
            var widoczne = siatka.Columns.Cast<DataGridViewColumn>().Where(k => k.Visible && k.Index > 2).ToList();
            Assert.Equal(new[] { "zlw_01", "zlw_02" }, widoczne.Select(k => k.DataPropertyName));
            Assert.Equal(new[] { "Kowalski Jan", "Nowak Piotr" }, widoczne.Select(k => k.HeaderText));
        }

        [Fact]
        public void Kalendarz_PokazujeWybranyDzien()
        {
            wizyty okno = Otworz();
            DateTime dzien = DateTime.Now.Date.AddDays(3);

            // SetDate alone must refresh the grid, because the test calls no handler itself.
            Okno.Pole<MonthCalendar>(okno, "monthCalendar1").SetDate(dzien);

            Assert.Equal(23, Siatka(okno).Rows.Count);
            Assert.All(Siatka(okno).Rows.Cast<DataGridViewRow>(), w => Assert.Equal(dzien.ToShortDateString(), w.Cells[1].Value));
        }

        [Fact]
        public void PodwojneKlikniecie_RezerwujeIZwalnia_ZapisPrzyKliknieciuIZamknieciu()
        {
            wizyty okno = Otworz();
            string dzis = DateTime.Now.ToShortDateString();

            // Cell (4, 2) is the zlw_02 column at 08:00. The double click marks it, and the single
            // click on another cell is what writes it to the table.
            Okno.Wywolaj(okno, "dataGridView1_CellDoubleClick", null, new DataGridViewCellEventArgs(4, 2));
            Okno.Wywolaj(okno, "dataGridView1_CellClick", null, new DataGridViewCellEventArgs(3, 5));
            Assert.Equal("Zajęty-Zajęty", baza.Wartosc("select zlw_02 from nex_zl_wizyty where zlw_dzien=@p0 and zlw_godz='08:00'", dzis));
            // A freshly opened form shows the same value, which confirms the save reached the
            // table and not just the open grid.
            Assert.Equal("Zajęty-Zajęty", Siatka(Otworz()).Rows[2].Cells[4].Value);

            // A second double click on the same cell frees it, and here closing the form, not a
            // click, saves the change.
            Okno.Wywolaj(okno, "dataGridView1_CellDoubleClick", null, new DataGridViewCellEventArgs(4, 2));
            Okno.Wywolaj(okno, "wizyty_FormClosing", null, new FormClosingEventArgs(CloseReason.UserClosing, false));
            Assert.Equal("Wolne", baza.Wartosc("select zlw_02 from nex_zl_wizyty where zlw_dzien=@p0 and zlw_godz='08:00'", dzis));
        }
    }
}
