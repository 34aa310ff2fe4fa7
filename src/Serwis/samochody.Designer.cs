namespace serwis
{
    partial class samochody
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(samochody));
            this.dgvSamochody = new System.Windows.Forms.DataGridView();
            this.btDodaj = new System.Windows.Forms.Button();
            this.btZapisz = new System.Windows.Forms.Button();
            this.btzapiszZamknij = new System.Windows.Forms.Button();
            this.textNrRej = new System.Windows.Forms.TextBox();
            this.textMarka = new System.Windows.Forms.TextBox();
            this.textModel = new System.Windows.Forms.TextBox();
            this.textPoj = new System.Windows.Forms.TextBox();
            this.textMoc = new System.Windows.Forms.TextBox();
            this.textRok = new System.Windows.Forms.TextBox();
            this.textVin = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.btPoprawsamochod = new System.Windows.Forms.Button();
            this.textNrFabryczny = new System.Windows.Forms.TextBox();
            this.textTypTech = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSamochody)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvSamochody
            // 
            this.dgvSamochody.AllowUserToAddRows = false;
            this.dgvSamochody.BackgroundColor = System.Drawing.Color.White;
            this.dgvSamochody.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvSamochody.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvSamochody.Location = new System.Drawing.Point(12, 26);
            this.dgvSamochody.Name = "dgvSamochody";
            this.dgvSamochody.ReadOnly = true;
            this.dgvSamochody.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvSamochody.Size = new System.Drawing.Size(751, 247);
            this.dgvSamochody.TabIndex = 7;
            this.dgvSamochody.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvSamochody_CellDoubleClick);
            this.dgvSamochody.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvSamochody_CellClick);
            this.dgvSamochody.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvSamochody_RowsRemoved);
            // 
            // btDodaj
            // 
            this.btDodaj.Location = new System.Drawing.Point(12, 339);
            this.btDodaj.Name = "btDodaj";
            this.btDodaj.Size = new System.Drawing.Size(181, 23);
            this.btDodaj.TabIndex = 8;
            this.btDodaj.Text = "Dodaj Samochód";
            this.btDodaj.UseVisualStyleBackColor = true;
            this.btDodaj.Click += new System.EventHandler(this.btDodaj_Click);
            // 
            // btZapisz
            // 
            this.btZapisz.Location = new System.Drawing.Point(15, 259);
            this.btZapisz.Name = "btZapisz";
            this.btZapisz.Size = new System.Drawing.Size(243, 23);
            this.btZapisz.TabIndex = 9;
            this.btZapisz.Text = "Zapisz";
            this.btZapisz.UseVisualStyleBackColor = true;
            this.btZapisz.Visible = false;
            this.btZapisz.Click += new System.EventHandler(this.btZapisz_Click);
            // 
            // btzapiszZamknij
            // 
            this.btzapiszZamknij.Location = new System.Drawing.Point(330, 329);
            this.btzapiszZamknij.Name = "btzapiszZamknij";
            this.btzapiszZamknij.Size = new System.Drawing.Size(418, 42);
            this.btzapiszZamknij.TabIndex = 10;
            this.btzapiszZamknij.Text = "OK - Wybierz";
            this.btzapiszZamknij.UseVisualStyleBackColor = true;
            this.btzapiszZamknij.Click += new System.EventHandler(this.btzapiszZamknij_Click);
            // 
            // textNrRej
            // 
            this.textNrRej.Location = new System.Drawing.Point(12, 301);
            this.textNrRej.MaxLength = 13;
            this.textNrRej.Name = "textNrRej";
            this.textNrRej.Size = new System.Drawing.Size(63, 20);
            this.textNrRej.TabIndex = 11;
            // 
            // textMarka
            // 
            this.textMarka.Location = new System.Drawing.Point(81, 301);
            this.textMarka.MaxLength = 55;
            this.textMarka.Name = "textMarka";
            this.textMarka.Size = new System.Drawing.Size(100, 20);
            this.textMarka.TabIndex = 12;
            // 
            // textModel
            // 
            this.textModel.Location = new System.Drawing.Point(187, 301);
            this.textModel.MaxLength = 55;
            this.textModel.Name = "textModel";
            this.textModel.Size = new System.Drawing.Size(100, 20);
            this.textModel.TabIndex = 13;
            // 
            // textPoj
            // 
            this.textPoj.Location = new System.Drawing.Point(293, 301);
            this.textPoj.MaxLength = 55;
            this.textPoj.Name = "textPoj";
            this.textPoj.Size = new System.Drawing.Size(45, 20);
            this.textPoj.TabIndex = 14;
            // 
            // textMoc
            // 
            this.textMoc.Location = new System.Drawing.Point(344, 301);
            this.textMoc.MaxLength = 55;
            this.textMoc.Name = "textMoc";
            this.textMoc.Size = new System.Drawing.Size(49, 20);
            this.textMoc.TabIndex = 15;
            // 
            // textRok
            // 
            this.textRok.Location = new System.Drawing.Point(399, 301);
            this.textRok.MaxLength = 55;
            this.textRok.Name = "textRok";
            this.textRok.Size = new System.Drawing.Size(52, 20);
            this.textRok.TabIndex = 16;
            // 
            // textVin
            // 
            this.textVin.Location = new System.Drawing.Point(457, 301);
            this.textVin.MaxLength = 55;
            this.textVin.Name = "textVin";
            this.textVin.Size = new System.Drawing.Size(100, 20);
            this.textVin.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 285);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 18;
            this.label1.Text = "Nr Rej.";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(78, 285);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Marka";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(184, 285);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 13);
            this.label3.TabIndex = 20;
            this.label3.Text = "Model";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(290, 285);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 13);
            this.label4.TabIndex = 21;
            this.label4.Text = "Poj. cm3";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(396, 285);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Rok Prod.";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(344, 285);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(28, 13);
            this.label6.TabIndex = 23;
            this.label6.Text = "Moc";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(454, 285);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(25, 13);
            this.label7.TabIndex = 24;
            this.label7.Text = "VIN";
            // 
            // btPoprawsamochod
            // 
            this.btPoprawsamochod.Location = new System.Drawing.Point(12, 339);
            this.btPoprawsamochod.Name = "btPoprawsamochod";
            this.btPoprawsamochod.Size = new System.Drawing.Size(181, 23);
            this.btPoprawsamochod.TabIndex = 25;
            this.btPoprawsamochod.Text = "Popraw Samochód";
            this.btPoprawsamochod.UseVisualStyleBackColor = true;
            this.btPoprawsamochod.Visible = false;
            this.btPoprawsamochod.Click += new System.EventHandler(this.btPoprawsamochod_Click);
            // 
            // textNrFabryczny
            // 
            this.textNrFabryczny.Location = new System.Drawing.Point(563, 301);
            this.textNrFabryczny.MaxLength = 15;
            this.textNrFabryczny.Name = "textNrFabryczny";
            this.textNrFabryczny.Size = new System.Drawing.Size(100, 20);
            this.textNrFabryczny.TabIndex = 26;
            // 
            // textTypTech
            // 
            this.textTypTech.Location = new System.Drawing.Point(669, 301);
            this.textTypTech.MaxLength = 15;
            this.textTypTech.Name = "textTypTech";
            this.textTypTech.Size = new System.Drawing.Size(94, 20);
            this.textTypTech.TabIndex = 27;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(666, 285);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(83, 13);
            this.label8.TabIndex = 28;
            this.label8.Text = "Typ Techniczny";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(560, 285);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(69, 13);
            this.label9.TabIndex = 29;
            this.label9.Text = "Nr Fabryczny";
            // 
            // samochody
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(769, 374);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.textTypTech);
            this.Controls.Add(this.textNrFabryczny);
            this.Controls.Add(this.btPoprawsamochod);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textVin);
            this.Controls.Add(this.textRok);
            this.Controls.Add(this.textMoc);
            this.Controls.Add(this.textPoj);
            this.Controls.Add(this.textModel);
            this.Controls.Add(this.textMarka);
            this.Controls.Add(this.textNrRej);
            this.Controls.Add(this.btzapiszZamknij);
            this.Controls.Add(this.btZapisz);
            this.Controls.Add(this.btDodaj);
            this.Controls.Add(this.dgvSamochody);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "samochody";
            this.Text = "Samochody";
            this.Load += new System.EventHandler(this.samochody_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSamochody)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvSamochody;
        private System.Windows.Forms.Button btDodaj;
        private System.Windows.Forms.Button btZapisz;
        private System.Windows.Forms.Button btzapiszZamknij;
        private System.Windows.Forms.TextBox textNrRej;
        private System.Windows.Forms.TextBox textMarka;
        private System.Windows.Forms.TextBox textModel;
        private System.Windows.Forms.TextBox textPoj;
        private System.Windows.Forms.TextBox textMoc;
        private System.Windows.Forms.TextBox textRok;
        private System.Windows.Forms.TextBox textVin;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btPoprawsamochod;
        private System.Windows.Forms.TextBox textNrFabryczny;
        private System.Windows.Forms.TextBox textTypTech;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
    }
}
