using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace serwis
{
    /// <summary>
    /// Goods picker opened by towarDodaj. Choosing a row fills the caller's four text boxes and
    /// id_tw, then closes the form.
    /// </summary>
    public partial class Towar : Form
    {
        public string polacz;
        public string mikro = "nie";
        public string id_tw = "0";
        /// <summary>
        /// Text boxes on the calling form. The caller sets them before the form is shown.
        /// </summary>
        public TextBox boxTowarSymbol, boxTowarNazwa, boxTowarOpis, boxTowarID;

        public Towar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The "mikro" edition keeps its goods in tw__ewid, the other one in tw__Towar, whose ids
        /// tw_Cena.tc_idtowar holds.
        /// </summary>
        private string polecenie()
        {
            if (mikro == "tak")
            {
                return "select tw_id, tw_symbol as Symbol, tw_nazwa as Nazwa, tw_opis as Opis from tw__ewid order by tw_nazwa";
            }
            return "select tw_Id, tw_Symbol as Symbol, tw_Nazwa as Nazwa, tw_Opis as Opis from tw__Towar order by tw_Nazwa";
        }

        private void Towar_Load(object sender, EventArgs e)
        {
            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter(polecenie(), polacz);
                DataTable table = new DataTable();
                adapter.Fill(table);
                dgvTowary.DataSource = table;
                dgvTowary.Columns[0].Visible = false;
                dgvTowary.RowHeadersVisible = false;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        private void dgvTowary_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                wybierz(dgvTowary.Rows[e.RowIndex]);
            }
        }

        private void btWybierz_Click(object sender, EventArgs e)
        {
            if (dgvTowary.CurrentRow == null)
            {
                MessageBox.Show("Nie wybrano towaru");
                return;
            }
            wybierz(dgvTowary.CurrentRow);
        }

        private void wybierz(DataGridViewRow wiersz)
        {
            id_tw = wiersz.Cells[0].Value.ToString();
            boxTowarID.Text = id_tw;
            boxTowarSymbol.Text = wiersz.Cells["Symbol"].Value.ToString();
            boxTowarNazwa.Text = wiersz.Cells["Nazwa"].Value.ToString();
            boxTowarOpis.Text = wiersz.Cells["Opis"].Value.ToString();
            Close();
        }
    }
}
