namespace serwis
{
    partial class Towar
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Towar));
            this.dgvTowary = new System.Windows.Forms.DataGridView();
            this.btWybierz = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTowary)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvTowary
            // 
            this.dgvTowary.AllowUserToAddRows = false;
            this.dgvTowary.AllowUserToDeleteRows = false;
            this.dgvTowary.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvTowary.BackgroundColor = System.Drawing.Color.White;
            this.dgvTowary.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTowary.Location = new System.Drawing.Point(12, 12);
            this.dgvTowary.MultiSelect = false;
            this.dgvTowary.Name = "dgvTowary";
            this.dgvTowary.ReadOnly = true;
            this.dgvTowary.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTowary.Size = new System.Drawing.Size(600, 300);
            this.dgvTowary.TabIndex = 0;
            this.dgvTowary.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvTowary_CellDoubleClick);
            // 
            // btWybierz
            // 
            this.btWybierz.Location = new System.Drawing.Point(492, 318);
            this.btWybierz.Name = "btWybierz";
            this.btWybierz.Size = new System.Drawing.Size(120, 23);
            this.btWybierz.TabIndex = 1;
            this.btWybierz.Text = "OK - Wybierz";
            this.btWybierz.UseVisualStyleBackColor = true;
            this.btWybierz.Click += new System.EventHandler(this.btWybierz_Click);
            // 
            // Towar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 352);
            this.Controls.Add(this.btWybierz);
            this.Controls.Add(this.dgvTowary);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Towar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wybierz Towar";
            this.Load += new System.EventHandler(this.Towar_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTowary)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvTowary;
        private System.Windows.Forms.Button btWybierz;
    }
}
