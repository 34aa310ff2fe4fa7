/*
 * Lists the nex_zl_samochody rows of one customer id (id_khf), lets the user add and correct them,
 * and hands the chosen row back to the caller. The caller sets polacz, id_khf, pd1, pd2 and the
 * box* text boxes before the form shows. Load then calls tabela, which builds ds and adapter.
 * Every save goes through btZapisz_Click, which writes the changed rows of ds back through
 * adapter. rekordtabela carries the row picked by a click or double-click into the correct and OK
 * handlers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace serwis
{
    public partial class samochody : Form
    {

        /// <summary>
        /// Connection string for every query here. It must be set before the form loads, because
        /// Load runs the select at once.
        /// </summary>
        public string polacz;

        /// <summary>
        /// Index of the picked grid row. A value of -1, or the -1 a header click gives, means no
        /// row is picked.
        /// </summary>
        int rekordtabela = -1;
   
        public samochody()
        {
            InitializeComponent();
        }
        public string pd1;
        public string pd2 = "";
        long zls_id;
        public string symbol;
        public string id_khf;
        private void samochody_Load(object sender, EventArgs e)
        {

            // pd1 and pd2 are the caller's captions for the last two fields. They become both
            // these labels and the grid headers of columns 9 and 10.
            label9.Text = pd1;
            label8.Text = pd2;

            // In the "all" setting the same columns hold devices rather than vehicles, so only the
            // captions change.
            if (Properties.Settings.Default.versja == "all")
            {
                Text = "Dodaj Urządzenia";
                label1.Text = "Nazwa";
                label2.Text = "Producent";
                label4.Text = "Kolor";
                label6.Text = "Stan 1-10";
                label7.Text = "Nr Ewidencyjny";
                btDodaj.Text = "Dodaj Urządzenie";
                btPoprawsamochod.Text = "Popraw Urządzenie";

            }

            tabela();
        }
        private string polecenie()
        {
            // tabela hides and sizes the grid columns by index, so the order of the columns in
            // this select fixes what each index means.
            return "select zls_id,zls_khid, zls_nrrej as [Nr Rej] ,zls_marka Marka,zls_model Model,zls_pojsilnika Pojemność, zls_moc as Moc, zls_rokprod as [Rok produkcji],zls_nrvin as [Nr VIN],zls_inne1 as [Nr Fabryczny],zls_inne2 as [Typ Tech.] from nex_zl_samochody where zls_khid=@zls_khid";
        }

        DataSet ds;
        SqlDataAdapter adapter;
        /// <summary>
        /// Text boxes owned by the caller. btzapiszZamknij_Click fills them from the chosen row, so
        /// the caller must assign them before the user presses OK.
        /// </summary>
        public TextBox boxnrrej, boxmarka, boxmodel, boxrok, boxpoj, boxvin, boxmoc, boxnrfabryczny, boxtyptech;
        void tabela()
        {
            // The connection is closed after Fill but stays attached to adapter. Update later
            // opens and closes it again by itself.
            SqlConnection con = new SqlConnection(polacz);
            {
                try
                {
                    con.Open();
                    adapter = new SqlDataAdapter(polecenie(), con);
                    // A null id_khf is sent as DBNull. A comparison with NULL matches no row, so
                    // the grid then comes up empty.
                    adapter.SelectCommand.Parameters.AddWithValue("@zls_khid", (object)id_khf ?? DBNull.Value);
                    ds = new DataSet();

                    adapter.Fill(ds);
                    con.Close();
                    dgvSamochody.DataSource = ds.Tables[0];
                    // Columns 0 and 1, zls_id and zls_khid, are hidden. They must stay in the
                    // table because new rows and updates need them.
                    dgvSamochody.Columns[0].Visible = false;
                    dgvSamochody.Columns[1].Visible = false;
                    dgvSamochody.Columns[2].Width = 60;
                    dgvSamochody.Columns[3].Width = 100;
                    dgvSamochody.Columns[4].Width = 100;
                    dgvSamochody.Columns[5].Width = 45;
                    dgvSamochody.Columns[6].Width = 50;
                    dgvSamochody.Columns[7].Width = 50;
                    // The other visible columns take 60+100+100+45+50+50+100+94 = 599 pixels. With
                    // the grid 751 wide, this column gets 751-599-20 = 132, leaving 20 spare
                    // pixels.
                    dgvSamochody.Columns[8].Width = (dgvSamochody.Width - 599 - 20);
                    dgvSamochody.Columns[9].Width = 100;
                    dgvSamochody.Columns[10].Width = 94;

                    dgvSamochody.Columns[9].HeaderText = pd1;
                    dgvSamochody.Columns[10].HeaderText = pd2;



                    if (Properties.Settings.Default.versja == "all")
                    {
                        dgvSamochody.Columns[2].HeaderText = "Nazwa";
                        dgvSamochody.Columns[3].HeaderText = "Producent";
                        dgvSamochody.Columns[5].HeaderText = "Kolor";
                        dgvSamochody.Columns[6].HeaderText = "Stan 1-10";
                        dgvSamochody.Columns[8].HeaderText = "Nr Ewidencyjny";
                    }
                    dgvSamochody.RowHeadersVisible = false;
                }
                catch (Exception err)
                {
                    // Any failure in opening, filling or laying out the grid only shows the full
                    // exception text.
                    MessageBox.Show("fill  " + err.ToString());
                }

            }
        }

        private void btDodaj_Click(object sender, EventArgs e)
        {
            if (textNrRej.Text == "")
            {
                if (Properties.Settings.Default.versja == "all")
                {
                    MessageBox.Show("Podaj nazwę urządzenia");
                }
                else
                {
                    MessageBox.Show("Podaj Nr Rejestracyjny");
                }
            }
            else
            {
                // The id is made from the digits of the current time, to the millisecond. The result
                // has 17 digits and fits in a long.
                zls_id = Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                // The values follow the column order of the select. The new row enters the bound
                // table as Added and shows in the grid at once; the save call below writes it out.
                ds.Tables[0].Rows.Add(new Object[] {zls_id,id_khf, textNrRej.Text, textMarka.Text, textModel.Text,textPoj.Text,textMoc.Text,textRok.Text,textVin.Text,textNrFabryczny.Text,textTypTech.Text });
            btZapisz_Click(sender, e);
        }
        }

        private void btZapisz_Click(object sender, EventArgs e)
        {
            // The builder attaches to adapter and makes its INSERT, UPDATE and DELETE commands
            // from the select. That needs the select to return a primary key or unique column.
            SqlCommandBuilder cmd = new SqlCommandBuilder(adapter);
            // Only rows marked Added, Modified or Deleted are written. Afterwards they count as
            // unchanged, so a repeated call writes nothing twice.
            adapter.Update(ds.Tables[0]);
            textNrRej.Text = "";
            textMarka.Text = "";
            textModel.Text = "";
            textPoj.Text = "";
            textMoc.Text = "";
            textRok.Text = "";
            textVin.Text = "";
            textNrFabryczny.Text = "";
            textTypTech.Text = "";
        }

        private void btzapiszZamknij_Click(object sender, EventArgs e)
        {
            // The values come from CurrentRow, not from rekordtabela. Cells are found by the
            // column name taken from the select alias, which header changes leave alone, and the
            // name lookup ignores case.
            if (rekordtabela > -1)
            {
                try
                {
                boxmarka.Text = this.dgvSamochody.CurrentRow.Cells["marka"].Value.ToString();
                boxmodel.Text = this.dgvSamochody.CurrentRow.Cells["model"].Value.ToString();
                boxnrrej.Text = this.dgvSamochody.CurrentRow.Cells["nr rej"].Value.ToString();
                boxpoj.Text = this.dgvSamochody.CurrentRow.Cells["pojemność"].Value.ToString();
                boxrok.Text = this.dgvSamochody.CurrentRow.Cells["rok produkcji"].Value.ToString();
                boxvin.Text = this.dgvSamochody.CurrentRow.Cells["nr vin"].Value.ToString();
                boxmoc.Text = this.dgvSamochody.CurrentRow.Cells["Moc"].Value.ToString();
                    boxnrfabryczny.Text = this.dgvSamochody.CurrentRow.Cells["Nr Fabryczny"].Value.ToString();
                    boxtyptech.Text = this.dgvSamochody.CurrentRow.Cells["Typ Tech."].Value.ToString();
                zlecenie frm = new zlecenie();
                // The form closes only after every box is filled. Any failure, such as a box the
                // caller never set, lands in the catch and the form stays open.
                Close();

                }
                catch (Exception errr)
                {
                    MessageBox.Show(errr.ToString());
                
                }
            }
            // This is a separate check, not an else, so a header click that left rekordtabela at
            // -1 also ends here.
            if (rekordtabela < 0)
            {
                if (Properties.Settings.Default.versja == "all")
                {
                    MessageBox.Show("Nie wybrano Urządzenia");
                }
                else
                {
                    MessageBox.Show("Nie wybrano Pojazdu");
                }
            }
        }

        private void dgvSamochody_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {


            // A double-click on a column header gives row -1, which holds no vehicle.
            if (e.RowIndex < 0)
                return;
            // A double-click first raises CellClick, which clears the boxes. This handler then
            // fills them from the row and switches to correct mode.
            rekordtabela = e.RowIndex;
            textNrRej.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["nr rej"].Value.ToString();
            textMarka.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["marka"].Value.ToString();
            textModel.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["model"].Value.ToString();
            textPoj.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["pojemność"].Value.ToString();
            textMoc.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["moc"].Value.ToString();
            textRok.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["rok produkcji"].Value.ToString();
            textVin.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["nr vin"].Value.ToString();
            textNrFabryczny.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["Nr Fabryczny"].Value.ToString();
            textTypTech.Text = this.dgvSamochody.Rows[e.RowIndex].Cells["Typ Tech."].Value.ToString();

            btDodaj.Visible = false;
            btPoprawsamochod.Visible = true;
        }

        private void dgvSamochody_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The designer gives selected cells the normal window colours, so a selection only
            // becomes visible after the first click.
            dgvSamochody.DefaultCellStyle.SelectionForeColor = Color.Red;
            dgvSamochody.DefaultCellStyle.SelectionBackColor = Color.PaleGoldenrod;
            // It also clears the edit boxes and returns to add mode. A correction under way is
            // dropped if the user clicks another cell.
            rekordtabela = e.RowIndex;
            textNrRej.Text = "";
            textMarka.Text = "";
            textModel.Text = "";
            textPoj.Text = "";
            textMoc.Text = "";
            textRok.Text = "";
            textVin.Text = "";
            textNrFabryczny.Text = "";
            textTypTech.Text = "";
            btPoprawsamochod.Visible = false;
            btDodaj.Visible = true;


        }

        private void btPoprawsamochod_Click(object sender, EventArgs e)
        {
            btPoprawsamochod.Visible = false;
                // rekordtabela still holds the row from the double-click. The texts are written as
                // strings into the bound cells.
                this.dgvSamochody.Rows[rekordtabela].Cells["nr rej"].Value = textNrRej.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["marka"].Value = textMarka.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["model"].Value = textModel.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["pojemność"].Value = textPoj.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["moc"].Value = textMoc.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["rok produkcji"].Value = textRok.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["nr vin"].Value = textVin.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["Nr Fabryczny"].Value = textNrFabryczny.Text;
                this.dgvSamochody.Rows[rekordtabela].Cells["Typ Tech."].Value = textTypTech.Text;
                // EndEdit commits the grid edits into the DataRow so Update sees it as modified.
                // The DataRow is the grid row's own, as a sorted grid shows the rows in another order.
                ((DataRowView)this.dgvSamochody.Rows[rekordtabela].DataBoundItem).Row.EndEdit();
                btZapisz_Click(sender,e);

            // The add button comes back only after the save has run.
            btDodaj.Visible = true;
        }

        private void dgvSamochody_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Any row removal is saved at once, so a row the user deletes is gone from the
            // database without a separate save.
            btZapisz_Click(sender, e);
        }




    }
}
