/*
 * A Windows Forms dialog that edits one row of a service order in one of four modes, chosen by
 * string flags the caller sets before showing it. It can add or correct an item line in
 * nex_zl_pozycje with price, quantity and mechanic, or add or correct a customer intake
 * description in nex_zl_przyjecie. The Load handler hides the controls that do not belong to the
 * chosen mode; for a new item line it also stamps a time-based id and opens the item picker, which
 * writes straight into this form's text boxes. Each activation reloads the price grid for the
 * picked item, and price or quantity changes recompute wartoscpoz, which the save buttons check
 * and store before closing the form.
 */
namespace serwis
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Windows.Forms;

    public class towarDodaj : Form
    {
        private LinkLabel litowarselect;
        private DataGridView dataGridView1;
        private LinkLabel liWartosc;
        private Button btZapisz;
        public TextBox textTwSymbol;
        public TextBox textTwNazwa;
        public TextBox textTwOpis;
        public NumericUpDown cena;
        public TextBox textTwID;
        public TextBox textTwOpisNasz;
        public NumericUpDown ilosc;
        /// <summary>
        /// Primary key of the row being written. Load stamps it from the clock for new rows; for
        /// corrections the caller sets it, and it selects the row in the WHERE clause.
        /// </summary>
        public long idtw;
        private IContainer components;
        private Button bt_popraw;
        private Button btzapiszZgloszenie;
        /// <summary>
        /// Line value, cena times ilosc, kept current by wartosc; both item save buttons refuse to
        /// write while it is zero.
        /// </summary>
        private decimal wartoscpoz;
        private Button btPoprawZgloszenie;
        public ComboBox cbmechanik;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        /// <summary>
        /// Parent order id, written into zlp_zlid or zlpr_zlid on inserts; corrections do not use
        /// it.
        /// </summary>
        public long id1;
        public string id_tw;
        /// <summary>
        /// Mechanic id preselected in the combo box in correction mode only.
        /// </summary>
        public long mechanik;
        /// <summary>
        /// "tak" switches the price query to the tw_ceny table and is handed on to the item picker.
        /// </summary>
        public string mikro;
        /// <summary>
        /// "tak" puts the form in item-line correction mode; it also stops towar from resetting the
        /// price.
        /// </summary>
        public string poprawiam;
        /// <summary>
        /// Connection string, empty by default, so the caller must set it before the form loads or
        /// every query fails.
        /// </summary>
        public string polacz;
        /// <summary>
        /// "tak" selects intake-add mode; przyjeciepopraw below selects intake-correction mode.
        /// </summary>
        public string przyjeciedodaj;
        public string przyjeciepopraw;
        private ToolTip toolTip1;

        /// <summary>
        /// All mode flags start as "nie", so the default is adding a new item line. Settings are
        /// loaded before the controls because polecenie later reads a column name from them.
        /// </summary>
        public towarDodaj()
        {
            this.polacz = "";
            this.id_tw = "0";
            this.poprawiam = "nie";
            this.przyjeciedodaj = "nie";
            this.przyjeciepopraw = "nie";
            this.mechanik = 1;
            this.mikro = "nie";
            AppSettingManager.InitAppSettingManager();
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Selects the leading text in the edit box so a typed number replaces the current quantity
        /// instead of being appended to it.
        /// </summary>
        private void ilosc_MouseClick(object sender, MouseEventArgs e)
        {
            this.ilosc.Select(0, 10);
        }

        private void cena_MouseClick(object sender, MouseEventArgs e)
        {
            this.cena.Select(0, 10);
        }

        /// <summary>
        /// Updates only the two description columns of intake row idtw, with no validation. The
        /// form closes only when the update succeeds; on an error the connection is closed, the
        /// message shown and the form stays open.
        /// </summary>
        private void btPoprawZgloszenie_Click(object sender, EventArgs e)
        {
            SqlConnection connection = new SqlConnection(this.polacz);
            string cmdText = " update nex_zl_przyjecie set zlpr_opisklient=@zlpr_opisklient, zlpr_opisnasz=@zlpr_opisnasz where zlpr_id=@zlpr_id";
            try
            {
                SqlCommand command = new SqlCommand(cmdText, connection);
                command.Parameters.AddWithValue("@zlpr_opisklient", this.textTwOpis.Text);
                command.Parameters.AddWithValue("@zlpr_opisnasz", this.textTwOpisNasz.Text);
                command.Parameters.AddWithValue("@zlpr_id", this.idtw);
                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
                this.Close();
            }
            catch (Exception exception)
            {
                connection.Close();
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Requires a picked item and a nonzero value, then inserts the line with zlp_rodzaj fixed
        /// at '1' and discount and deletion flag at 0. Example: cena 0.25 and ilosc 0.500 give
        /// 0.125, which AwayFromZero stores as 0.13, where default rounding would give 0.12.
        /// </summary>
        private void btZapisz_Click(object sender, EventArgs e)
        {
            if (this.textTwID.Text == "")
            {
                MessageBox.Show("Proszę wybrac towar");
            }
            else if (this.wartoscpoz == decimal.Zero)
            {
                MessageBox.Show("Proszę podać cenę i ilość");
            }
            else
            {
                SqlConnection connection = new SqlConnection(this.polacz);
                string str = " INSERT INTO nex_zl_pozycje (zlp_id, zlp_zlid, zlp_twid, zlp_rodzaj, zlp_cenab,zlp_ilosc,zlp_rabat,zlp_wartosc,zlp_opisnasz,zlp_del,zlp_mechanik) VALUES (@zlp_id ,@zlp_zlid,@zlp_twid,'1',@zlp_cenab,@zlp_ilosc,0,@zlp_wartosc,@zlp_opisnasz,0,@zlp_mechanik )";
                try
                {
                    SqlCommand command = new SqlCommand(str, connection);
                    command.Parameters.AddWithValue("@zlp_id", this.idtw);
                    command.Parameters.AddWithValue("@zlp_zlid", this.id1);
                    command.Parameters.AddWithValue("@zlp_twid", this.textTwID.Text);
                    command.Parameters.AddWithValue("@zlp_cenab", this.cena.Value);
                    command.Parameters.AddWithValue("@zlp_ilosc", this.ilosc.Value);
                    command.Parameters.AddWithValue("@zlp_wartosc", decimal.Round(this.wartoscpoz, 2, MidpointRounding.AwayFromZero));
                    command.Parameters.AddWithValue("@zlp_opisnasz", this.textTwOpisNasz.Text);
                    // When no mechanic is selected, an empty string is sent in place of a value.
                    command.Parameters.AddWithValue("@zlp_mechanik", this.cbmechanik.SelectedValue ?? string.Empty);
                    connection.Open();
                    command.ExecuteNonQuery();
                    connection.Close();
                    this.Close();
                }
                catch (Exception exception)
                {
                    connection.Close();
                    MessageBox.Show(exception.Message);
                }
            }
        }

        /// <summary>
        /// Inserts an intake row. The SQL appends CR LF to the customer description, and the price,
        /// quantity, discount, value and deletion columns are written as 0, with the four extra
        /// columns as empty strings.
        /// </summary>
        private void btzapiszZgloszenie_Click(object sender, EventArgs e)
        {
            SqlConnection connection = new SqlConnection(this.polacz);
            string cmdText = " INSERT INTO nex_zl_przyjecie (zlpr_id, zlpr_zlid,zlpr_opisklient,zlpr_opisnasz,  zlpr_cenab,zlpr_ilosc,zlpr_rabat,zlpr_wartosc,zlpr_del,zlpr_inne1,zlpr_inne2,zlpr_inne3,zlpr_inne4 ) VALUES (@zlpr_id ,@zlpr_zlid,@zlpr_opisklient + CHAR(13)+CHAR(10),@zlpr_opisnasz,0,0,0,0,0,'','','','' )";
            try
            {
                SqlCommand command = new SqlCommand(cmdText, connection);
                command.Parameters.AddWithValue("@zlpr_id", this.idtw);
                command.Parameters.AddWithValue("@zlpr_zlid", this.id1);
                command.Parameters.AddWithValue("@zlpr_opisklient", this.textTwOpis.Text);
                command.Parameters.AddWithValue("@zlpr_opisnasz", this.textTwOpisNasz.Text);
                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
                this.Close();
            }
            catch (Exception exception)
            {
                connection.Close();
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Same checks as btZapisz, but updates row idtw in place. It rewrites every editable
        /// column and forces rodzaj to 1 and the discount to 0.
        /// </summary>
        private void bt_popraw_Click(object sender, EventArgs e)
        {
            if (this.textTwID.Text == "")
            {
                MessageBox.Show("Proszę wybrac towar");
            }
            else if (this.wartoscpoz == decimal.Zero)
            {
                MessageBox.Show("Proszę podać cenę i ilość");
            }
            else
            {
                SqlConnection connection = new SqlConnection(this.polacz);
                string cmdText = " update nex_zl_pozycje set zlp_twid=@zlp_twid, zlp_rodzaj=1, zlp_cenab=@zlp_cenab,zlp_ilosc=@zlp_ilosc,zlp_rabat=0,zlp_wartosc=@zlp_wartosc,zlp_opisnasz=@zlp_opisnasz,zlp_mechanik =@zlp_mechanik  where zlp_id=@zlp_id";
                try
                {
                    SqlCommand command = new SqlCommand(cmdText, connection);
                    command.Parameters.AddWithValue("@zlp_twid", this.textTwID.Text);
                    command.Parameters.AddWithValue("@zlp_cenab", this.cena.Value);
                    command.Parameters.AddWithValue("@zlp_ilosc", this.ilosc.Value);
                    command.Parameters.AddWithValue("@zlp_wartosc", decimal.Round(this.wartoscpoz, 2, MidpointRounding.AwayFromZero));
                    command.Parameters.AddWithValue("@zlp_opisnasz", this.textTwOpisNasz.Text);
                    command.Parameters.AddWithValue("@zlp_mechanik", this.cbmechanik.SelectedValue ?? string.Empty);
                    command.Parameters.AddWithValue("@zlp_id", this.idtw);
                    connection.Open();
                    command.ExecuteNonQuery();
                    connection.Close();
                    this.Close();
                }
                catch (Exception exception)
                {
                    connection.Close();
                    MessageBox.Show(exception.Message);
                }
            }
        }

        /// <summary>
        /// Keeps wartoscpoz and the value label in step with every price change, including changes
        /// made in code.
        /// </summary>
        private void cena_ValueChanged(object sender, EventArgs e)
        {
            this.wartosc();
        }

        /// <summary>
        /// Designer selection colours equal the normal cell colours, so they are switched here to
        /// make the clicked row visibly highlighted.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            this.dataGridView1.DefaultCellStyle.SelectionForeColor = Color.Black;
            this.dataGridView1.DefaultCellStyle.SelectionBackColor = Color.LightBlue;
            try
            {
                // Copies the price column of the clicked row into cena, parsed with the current
                // culture. A price above 999999 makes the assignment throw, and a click with no
                // current row also throws; both land in the catch and show the same message.
                this.cena.Value = Convert.ToDecimal(this.dataGridView1.CurrentRow.Cells[1].Value.ToString());
                this.wartosc();
            }
            catch
            {
                MessageBox.Show("Zla wartość max: 999999,99");
            }
        }

        private void ilosc_ValueChanged(object sender, EventArgs e)
        {
            this.wartosc();
        }

        /// <summary>
        /// Designer layout. ilosc starts at 1.000, because the decimal has value 1000 and scale 3,
        /// while cena starts at 0. btZapisz and bt_popraw share one position, as do
        /// btzapiszZgloszenie and btPoprawZgloszenie, so Load must hide one button of each pair.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(towarDodaj));
            this.textTwSymbol = new TextBox();
            this.textTwNazwa = new TextBox();
            this.textTwOpis = new TextBox();
            this.ilosc = new NumericUpDown();
            this.cena = new NumericUpDown();
            this.litowarselect = new LinkLabel();
            this.dataGridView1 = new DataGridView();
            this.textTwID = new TextBox();
            this.textTwOpisNasz = new TextBox();
            this.liWartosc = new LinkLabel();
            this.btZapisz = new Button();
            this.bt_popraw = new Button();
            this.btzapiszZgloszenie = new Button();
            this.btPoprawZgloszenie = new Button();
            this.cbmechanik = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.label4 = new Label();
            ((ISupportInitialize) this.ilosc).BeginInit();
            ((ISupportInitialize) this.cena).BeginInit();
            ((ISupportInitialize) this.dataGridView1).BeginInit();
            base.SuspendLayout();
            this.textTwSymbol.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0xee);
            this.textTwSymbol.Location = new Point(12, 12);
            this.textTwSymbol.Name = "textTwSymbol";
            this.textTwSymbol.ReadOnly = true;
            this.textTwSymbol.Size = new Size(0x131, 0x1a);
            this.textTwSymbol.TabIndex = 0;
            this.textTwNazwa.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0xee);
            this.textTwNazwa.Location = new Point(12, 0x26);
            this.textTwNazwa.Name = "textTwNazwa";
            this.textTwNazwa.ReadOnly = true;
            this.textTwNazwa.Size = new Size(610, 0x1a);
            this.textTwNazwa.TabIndex = 1;
            this.textTwOpis.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0xee);
            this.textTwOpis.Location = new Point(12, 0x42);
            this.textTwOpis.Multiline = true;
            this.textTwOpis.Name = "textTwOpis";
            this.textTwOpis.ReadOnly = true;
            this.textTwOpis.ScrollBars = ScrollBars.Vertical;
            this.textTwOpis.Size = new Size(0x1d3, 0x92);
            this.textTwOpis.TabIndex = 2;
            this.ilosc.Cursor = Cursors.Default;
            this.ilosc.DecimalPlaces = 3;
            this.ilosc.Location = new Point(0x1f6, 0x42);
            this.ilosc.Maximum = new decimal(new int[] { 999999, 0, 0, 0 });
            this.ilosc.Name = "ilosc";
            this.ilosc.Size = new Size(120, 20);
            this.ilosc.TabIndex = 3;
            this.ilosc.TextAlign = HorizontalAlignment.Right;
            this.toolTip1.SetToolTip(this.ilosc, "Ilość");
            this.ilosc.Value = new decimal(new int[] { 0x3e8, 0, 0, 0x30000 });
            this.ilosc.ValueChanged += new EventHandler(this.ilosc_ValueChanged);
            this.ilosc.MouseClick += new MouseEventHandler(this.ilosc_MouseClick);
            this.cena.Cursor = Cursors.Default;
            this.cena.DecimalPlaces = 2;
            this.cena.Location = new Point(0x1f6, 0x5c);
            this.cena.Maximum = new decimal(new int[] { 999999, 0, 0, 0 });
            this.cena.Name = "cena";
            this.cena.Size = new Size(120, 20);
            this.cena.TabIndex = 4;
            this.cena.TextAlign = HorizontalAlignment.Right;
            this.toolTip1.SetToolTip(this.cena, "Cena Brutto");
            this.cena.ValueChanged += new EventHandler(this.cena_ValueChanged);
            this.cena.MouseClick += new MouseEventHandler(this.cena_MouseClick);
            this.litowarselect.AutoSize = true;
            this.litowarselect.Location = new Point(0x143, 15);
            this.litowarselect.Name = "litowarselect";
            this.litowarselect.Size = new Size(0x4e, 13);
            this.litowarselect.TabIndex = 5;
            this.litowarselect.TabStop = true;
            this.litowarselect.Text = "Wybierz Towar";
            this.litowarselect.LinkClicked += new LinkLabelLinkClickedEventHandler(this.litowarselect_LinkClicked);
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.BackgroundColor = SystemColors.Control;
            this.dataGridView1.BorderStyle = BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.ColumnHeadersVisible = false;
            style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            style.BackColor = SystemColors.Window;
            style.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xee);
            style.ForeColor = SystemColors.ControlText;
            style.SelectionBackColor = SystemColors.Window;
            style.SelectionForeColor = SystemColors.ControlText;
            style.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = style;
            this.dataGridView1.Location = new Point(0x1f6, 134);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new Size(120, 0x77);
            this.dataGridView1.TabIndex = 6;
            this.dataGridView1.CellClick += new DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.textTwID.Location = new Point(0x197, 12);
            this.textTwID.Name = "textTwID";
            this.textTwID.ReadOnly = true;
            this.textTwID.Size = new Size(90, 20);
            this.textTwID.TabIndex = 7;
            this.textTwOpisNasz.Location = new Point(12, 220);
            this.textTwOpisNasz.MaxLength = 0xff;
            this.textTwOpisNasz.Multiline = true;
            this.textTwOpisNasz.Name = "textTwOpisNasz";
            this.textTwOpisNasz.ScrollBars = ScrollBars.Vertical;
            this.textTwOpisNasz.Size = new Size(0x1d3, 110);
            this.textTwOpisNasz.TabIndex = 8;
            this.liWartosc.AutoSize = true;
            this.liWartosc.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold, GraphicsUnit.Point, 0xee);
            this.liWartosc.ForeColor = Color.Red;
            this.liWartosc.LinkBehavior = LinkBehavior.NeverUnderline;
            this.liWartosc.LinkColor = Color.Red;
            this.liWartosc.Location = new Point(0x1f1, 0x100);
            this.liWartosc.Name = "liWartosc";
            this.liWartosc.Size = new Size(0x69, 0x19);
            this.liWartosc.TabIndex = 9;
            this.liWartosc.TabStop = true;
            this.liWartosc.Text = "Wartość:";
            this.liWartosc.LinkClicked += new LinkLabelLinkClickedEventHandler(this.liWartosc_LinkClicked);
            this.btZapisz.Location = new Point(0x1f6, 0x14e);
            this.btZapisz.Name = "btZapisz";
            this.btZapisz.Size = new Size(120, 0x17);
            this.btZapisz.TabIndex = 10;
            this.btZapisz.Text = "Zapisz";
            this.btZapisz.UseVisualStyleBackColor = true;
            this.btZapisz.Click += new EventHandler(this.btZapisz_Click);
            this.bt_popraw.Location = new Point(0x1f6, 0x14e);
            this.bt_popraw.Name = "bt_popraw";
            this.bt_popraw.Size = new Size(120, 0x17);
            this.bt_popraw.TabIndex = 11;
            this.bt_popraw.Text = "Popraw";
            this.bt_popraw.UseVisualStyleBackColor = true;
            this.bt_popraw.Click += new EventHandler(this.bt_popraw_Click);
            this.btzapiszZgloszenie.Location = new Point(0x1f6, 0x159);
            this.btzapiszZgloszenie.Name = "btzapiszZgloszenie";
            this.btzapiszZgloszenie.Size = new Size(120, 0x17);
            this.btzapiszZgloszenie.TabIndex = 12;
            this.btzapiszZgloszenie.Text = "Zapisz";
            this.btzapiszZgloszenie.UseVisualStyleBackColor = true;
            this.btzapiszZgloszenie.Click += new EventHandler(this.btzapiszZgloszenie_Click);
            this.btPoprawZgloszenie.Location = new Point(0x1f6, 0x159);
            this.btPoprawZgloszenie.Name = "btPoprawZgloszenie";
            this.btPoprawZgloszenie.Size = new Size(120, 0x17);
            this.btPoprawZgloszenie.TabIndex = 13;
            this.btPoprawZgloszenie.Text = "Popraw";
            this.btPoprawZgloszenie.UseVisualStyleBackColor = true;
            this.btPoprawZgloszenie.Click += new EventHandler(this.btPoprawZgloszenie_Click);
            this.cbmechanik.FormattingEnabled = true;
            this.cbmechanik.Location = new Point(0x9b, 0x14e);
            this.cbmechanik.Name = "cbmechanik";
            this.cbmechanik.Size = new Size(0xfc, 0x15);
            this.cbmechanik.TabIndex = 14;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0x5c, 0x151);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x39, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Mechanik ";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(9, 0x10);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x5f, 13);
            this.label2.TabIndex = 0x10;
            this.label2.Text = "Zgłoszenie Klienta";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 0xcd);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x44, 13);
            this.label3.TabIndex = 0x11;
            this.label3.Text = "Opis Serwisu";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(0x1f3, 0x76);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x58, 13);
            this.label4.TabIndex = 0x12;
            this.label4.Text = "Cena z Kartoteki:";
            this.toolTip1.SetToolTip(this.label4, "Kliknij aby wybrać");
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x27a, 0x178);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.cbmechanik);
            base.Controls.Add(this.btPoprawZgloszenie);
            base.Controls.Add(this.btzapiszZgloszenie);
            base.Controls.Add(this.bt_popraw);
            base.Controls.Add(this.btZapisz);
            base.Controls.Add(this.liWartosc);
            base.Controls.Add(this.textTwOpisNasz);
            base.Controls.Add(this.textTwID);
            base.Controls.Add(this.dataGridView1);
            base.Controls.Add(this.litowarselect);
            base.Controls.Add(this.cena);
            base.Controls.Add(this.ilosc);
            base.Controls.Add(this.textTwOpis);
            base.Controls.Add(this.textTwNazwa);
            base.Controls.Add(this.textTwSymbol);
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.Name = "towarDodaj";
            this.Text = "Pozycja";
            base.Load += new EventHandler(this.towarDodaj_Load);
            base.Activated += new EventHandler(this.towarDodaj_Activated);
            ((ISupportInitialize) this.ilosc).EndInit();
            ((ISupportInitialize) this.cena).EndInit();
            ((ISupportInitialize) this.dataGridView1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Lets the user force a recomputation by clicking the value label.
        /// </summary>
        private void liWartosc_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.wartosc();
        }

        /// <summary>
        /// Reopens the item picker so a different item can be chosen.
        /// </summary>
        private void litowarselect_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.towar();
        }

        /// <summary>
        /// Loads the price rows for id_tw into the grid, using the two-column query built by
        /// polecenie.
        /// </summary>
        public void FillData()
        {
            SqlConnection connection = new SqlConnection(this.polacz);
            try
            {
                connection.Open();
                DataTable dataTable = new DataTable();
                SqlDataAdapter adapter = new SqlDataAdapter(this.polecenie(), connection);
                adapter.SelectCommand.Parameters.AddWithValue("@id_tw", this.id_tw);
                adapter.Fill(dataTable);
                connection.Close();
                this.dataGridView1.DataSource = dataTable;
                this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
                // Columns 0 and 1 are indexed directly, so the query in polecenie must return
                // exactly a label column followed by a price column; any failure here, including a
                // missing column, is swallowed by the catch, which only closes the connection.
                this.dataGridView1.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
                this.dataGridView1.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;
                this.dataGridView1.Columns[0].Width = 20;
                if (this.mikro == "tak")
                {
                    this.dataGridView1.Columns[1].Width = 0x61;
                }
                else
                {
                    this.dataGridView1.Columns[1].Width = 0x61;
                }
                // Shows the price column as currency with two decimals in the current culture.
                this.dataGridView1.Columns[1].DefaultCellStyle.Format = "c2";
                this.dataGridView1.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                this.dataGridView1.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
                this.dataGridView1.RowHeadersVisible = false;
            }
            catch (Exception)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Hands the picker this form's own text boxes, so the chosen item's symbol, name,
        /// description and id appear here without copying them back.
        /// </summary>
        private void towar()
        {
            Towar towar = new Towar();
            towar.boxTowarSymbol = this.textTwSymbol;
            towar.boxTowarNazwa = this.textTwNazwa;
            towar.boxTowarOpis = this.textTwOpis;
            towar.boxTowarID = this.textTwID;
            towar.polacz = this.polacz;
            towar.mikro = this.mikro;
            if (towar.ShowDialog() != DialogResult.OK)
            {
                this.id_tw = towar.id_tw;
            }
            // On a new line the price is reset once the picker closes, so the user picks or
            // types the price of the item just chosen. On an edit the preset price is kept;
            // resetting it would lose the stored line price.
            if (this.poprawiam == "nie")
            {
                this.cena.Value = decimal.Zero;
            }
        }

        /// <summary>
        /// Runs every time the form regains focus, including after the item picker closes. It
        /// refreshes the price grid for the chosen item and keeps the price the user entered.
        /// </summary>
        private void towarDodaj_Activated(object sender, EventArgs e)
        {
            // Only a picked item replaces id_tw; until then the grid queries the previous id,
            // initially "0".
            if (this.textTwID.Text != "")
            {
                this.id_tw = this.textTwID.Text;
            }
            this.FillData();
        }

        private void towarDodaj_Load(object sender, EventArgs e)
        {
            // A versja setting of "all" only changes the mechanic label's caption.
            if (serwis.Properties.Settings.Default.versja == "all")
            {
                this.label1.Text = "Serwisant";
            }
            // All flags "nie" means adding a new item line: the correct button and both intake
            // buttons are hidden, leaving btZapisz.
            if (this.poprawiam == "nie" && this.przyjeciedodaj == "nie" && this.przyjeciepopraw == "nie")
            {
                this.bt_popraw.Visible = false;
                // The row id is the current time as a long: for 2024-03-05 14:07:09.123 the text is
                // "20240305140709123", a 17-digit value that fits in Int64.
                this.idtw = Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                // The picker opens during Load, before this form is first shown.
                this.towar();
                this.btPoprawZgloszenie.Visible = false;
                this.btzapiszZgloszenie.Visible = false;
                this.label3.Visible = true;
                this.label2.Visible = false;
                // Mechanics are listed sorted by surname, shown as surname and first name, with id
                // 1 preselected.
                SqlConnection connection = new SqlConnection(this.polacz);
                connection.Open();
                string selectCommandText = "SELECT zlm_id, (zlm_nazwisko + ' ' + zlm_imie) AS nazwa FROM nex_zl_mechanik order by zlm_nazwisko";
                DataTable table = new DataTable();
                new SqlDataAdapter(selectCommandText, connection).Fill(table);
                this.cbmechanik.DataSource = table;
                this.cbmechanik.DisplayMember = "nazwa";
                this.cbmechanik.ValueMember = "zlm_id";
                connection.Close();
                this.cbmechanik.SelectedValue = 1;
            }
            // Item correction mode keeps bt_popraw visible and leaves idtw as the caller set it.
            // Here the mechanic list is not sorted, and the caller's mechanik is preselected.
            if (this.poprawiam == "tak")
            {
                this.btZapisz.Visible = false;
                this.btPoprawZgloszenie.Visible = false;
                this.btzapiszZgloszenie.Visible = false;
                this.label3.Visible = true;
                this.label2.Visible = false;
                SqlConnection connection2 = new SqlConnection(this.polacz);
                connection2.Open();
                string command = "SELECT zlm_id, (zlm_nazwisko + ' ' + zlm_imie) AS nazwa FROM nex_zl_mechanik";
                DataTable dataTable = new DataTable();
                new SqlDataAdapter(command, connection2).Fill(dataTable);
                this.cbmechanik.DataSource = dataTable;
                this.cbmechanik.DisplayMember = "nazwa";
                this.cbmechanik.ValueMember = "zlm_id";
                connection2.Close();
                this.cbmechanik.SelectedValue = this.mechanik;
            }
            // Intake add mode hides every item, price and mechanic control and enlarges the now
            // editable customer description, leaving btzapiszZgloszenie as the only save button.
            if (this.przyjeciedodaj == "tak")
            {
                this.bt_popraw.Visible = false;
                // New intake rows get the same clock-based id as new item lines.
                this.idtw = Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                this.textTwID.Visible = false;
                this.textTwNazwa.Visible = false;
                this.textTwSymbol.Visible = false;
                this.dataGridView1.Visible = false;
                this.btZapisz.Visible = false;
                this.ilosc.Visible = false;
                this.cena.Visible = false;
                this.liWartosc.Visible = false;
                this.litowarselect.Visible = false;
                this.textTwOpis.Enabled = true;
                this.textTwOpis.ReadOnly = false;
                this.textTwOpis.Location = new Point(10, 30);
                this.textTwOpis.Size = new Size(610, 160);
                this.textTwOpisNasz.Location = new Point(10, 220);
                this.textTwOpisNasz.Size = new Size(610, 120);
                this.btPoprawZgloszenie.Visible = false;
                this.label1.Visible = false;
                this.cbmechanik.Visible = false;
                this.label4.Visible = false;
            }
            // Intake correction mode mirrors intake add mode but keeps the caller's idtw and
            // leaves btPoprawZgloszenie as the save button.
            if (this.przyjeciepopraw == "tak")
            {
                this.bt_popraw.Visible = false;
                this.textTwID.Visible = false;
                this.textTwNazwa.Visible = false;
                this.textTwSymbol.Visible = false;
                this.dataGridView1.Visible = false;
                this.btZapisz.Visible = false;
                this.ilosc.Visible = false;
                this.cena.Visible = false;
                this.liWartosc.Visible = false;
                this.litowarselect.Visible = false;
                this.textTwOpis.Enabled = true;
                this.textTwOpis.ReadOnly = false;
                this.textTwOpis.Location = new Point(10, 30);
                this.textTwOpis.Size = new Size(610, 160);
                this.textTwOpisNasz.Location = new Point(10, 220);
                this.textTwOpisNasz.Size = new Size(610, 120);
                this.btzapiszZgloszenie.Visible = false;
                this.label1.Visible = false;
                this.cbmechanik.Visible = false;
                this.label4.Visible = false;
            }
            // Shows the starting value; with the default price 0 and quantity 1 the label reads
            // zero.
            this.wartosc();
        }

        /// <summary>
        /// Recomputes the line value from the two spinners and shows it below the caption. Example:
        /// 12.50 times 3.000 gives 37.500, which the C format shows as 37.50 in the current
        /// culture's currency.
        /// </summary>
        private void wartosc()
        {
            this.wartoscpoz = this.cena.Value * this.ilosc.Value;
            this.liWartosc.Text = string.Format("Wartość:\r\n {0:C}", this.wartoscpoz);
        }

        /// <summary>
        /// Returns a query with a label column followed by a price column, the shape FillData
        /// expects. In mikro mode the label is D for price level 1, H for level 2 and S otherwise.
        /// Otherwise the label is '01', and the price column name comes from the cbCenaS setting.
        /// </summary>
        private string polecenie()
        {
            if (this.mikro == "tak")
            {
                return " select case WHEN tc_idpoziomu = 1 THEN 'D' WHEN tc_idpoziomu = 2 THEN 'H' else 'S' end  ,tc_cenabrutto from tw_ceny inner join tw__ewid on tw_id=tc_idtowaru where tc_idtowaru=@id_tw";
            }
            return (" select '01'," + AppSettingManager.GetApplicationSettingActual("cbCenaS").ToString() + " from tw_Cena where tc_idtowar=@id_tw");
        }
    }
}
