/*
 * Shows and edits a half-hour booking grid for one day. Each row of nex_zl_wizyty is a day and a
 * time, and columns zlw_01 to zlw_20 hold one slot per mechanic, with the mechanic's zlm_termin
 * number picking the column. On load, Godziny reads the hour range, Mechanicy reads the mechanics,
 * and FillData fills the grid for the day held in the hidden textBox1; the calendar link changes
 * that day and reloads. A double-click toggles a slot between a free value and 'Zajęty-Zajęty',
 * and the shared adapter and ds write the changes back on the next cell click and on closing. When
 * loading fails, the still-visible button offers to create the table and fill in twenty years of
 * free slots.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using System.Drawing;
using System.Globalization;

namespace serwis
{
    public partial class wizyty : Form
    {
        /// <summary>
        /// Connection string for every query on this form. Load opens connections with it straight
        /// away, so it needs a value before the form is shown.
        /// </summary>
        public string polacz = null;
        public string mikro = "nie";
        public string symbol;
        public string id_khf;
        public TextBox boxklient;
        public TextBox boxklientopis;
        /// <summary>
        /// Today's date with the time part removed; Load puts it into textBox1 as the first day
        /// shown.
        /// </summary>
        private DateTime dzis;
        /// <summary>
        /// Result of the last FillData for the shown day. The grid is bound to its first table, and
        /// the same table is passed to adapter.Update on cell clicks and on closing.
        /// </summary>
        DataSet ds;
        SqlDataAdapter adapter;
        /// <summary>
        /// Mechanics loaded by Mechanicy: column 0 is surname plus first name, column 1 is
        /// zlm_termin, the slot number that FillData turns into a grid column. It stays null if the
        /// connection fails, or holds no table if the query fails.
        /// </summary>
        DataSet dsmech;
        /// <summary>
        /// Column and row of the last clicked or double-clicked cell, set by the grid handlers.
        /// </summary>
        int x = 0;
        int y = 0;
        /// <summary>
        /// Hour range of the rows shown, as HH:mm text. These defaults cover the whole day and are
        /// replaced by Godziny on load.
        /// </summary>
        string godz_od = "00:00";
        string godz_do = "23:30";

        public wizyty()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates nex_zl_wizyty and fills it with one row per half hour for 7300 days (365 * 20)
        /// from today, with all twenty slots free. Everything runs on the UI thread, which is why
        /// button1_Click warns that the program may stop responding.
        /// </summary>
        void inserttable()
        {
            //create table
            try
            {
                // One connection is used for the CREATE, and the loop then opens and closes it
                // once per day.
                SqlConnection cnn_create_table = new SqlConnection(polacz);
                // zlw_id is the primary key, which the SqlCommandBuilder in CellClick needs to
                // build the UPDATE for an edited slot. Day and time are stored as text, so every
                // lookup compares strings.
                String create_table = "create table nex_zl_wizyty (zlw_id numeric(18,0),zlw_dzien varchar(50) , zlw_godz varchar(50), zlw_01 varchar(255),zlw_02 varchar(255),zlw_03 varchar(255),zlw_04 varchar(255),zlw_05 varchar(255),zlw_06 varchar(255),zlw_07 varchar(255),zlw_08 varchar(255),zlw_09 varchar(255),zlw_10 varchar(255),zlw_11 varchar(255),zlw_12 varchar(255),zlw_13 varchar(255),zlw_14 varchar(255),zlw_15 varchar(255),zlw_16 varchar(255),zlw_17 varchar(255),zlw_18 varchar(255),zlw_19 varchar(255),zlw_20 varchar(255),  PRIMARY KEY(zlw_id))";
                SqlCommand cmd_create_table = new SqlCommand(create_table, cnn_create_table);
                cnn_create_table.Open();
                cmd_create_table.ExecuteNonQuery();
                cnn_create_table.Close();

                //wstaw daty na 20 lat
                int k = 1;
                // An error during the inserts is shown by the inner catch and ends the loop. Days
                // already sent stay in the table, since each batch runs as its own command, and
                // the outer catch is not reached.
                try
                {
                    progressBar1.Visible = true;
                    progressBar1.Minimum = 0;
                    // One progress step per day: Maximum is 7300 while Value runs from 0 to 7299.
                    progressBar1.Maximum = 365 * 20;
                    for (int i = 0; i < 365 * 20; i++)
                    {
                        progressBar1.Value = i;
                        // i = 0 is today, so the last day filled is today plus 7299 days. The time
                        // of day in Now is dropped by ToShortDateString below.
                        DateTime od = System.DateTime.Now.AddDays(i);
                        // One batch of 48 INSERTs, from 00:00 to 23:30 every 30 minutes, all
                        // sharing @dzien. k starts at 1 and is raised before each use, so day i
                        // gets ids 2 + 48*i to 49 + 48*i; the first day takes 2 to 49. The slots
                        // alternate 'Wolne' and 'WOLNE', and the grid treats both as free.
                        string wstaw_date = "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'00:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'00:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'01:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'01:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'02:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'02:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'03:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'03:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'04:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'04:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'05:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'05:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'06:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'06:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'07:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'07:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'08:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'08:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'09:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'09:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'10:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'10:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'11:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'11:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'12:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'12:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'13:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'13:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'14:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'14:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'15:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'15:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'16:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'16:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'17:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'17:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'18:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'18:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'19:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'19:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'20:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'20:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'21:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'21:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'22:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'22:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'23:00','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') "
                            + "insert into nex_zl_wizyty (zlw_id,zlw_dzien,zlw_godz,zlw_01,zlw_02,zlw_03,zlw_04,zlw_05,zlw_06,zlw_07,zlw_08,zlw_09,zlw_10,zlw_11,zlw_12,zlw_13,zlw_14,zlw_15,zlw_16,zlw_17,zlw_18,zlw_19,zlw_20)"
                            + "values (" + (k = k + 1) + ",@dzien,'23:30','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE','Wolne','WOLNE') ";
                        SqlCommand cmd_wstaw = new SqlCommand(wstaw_date, cnn_create_table);
                        // The day is stored in the current culture's short date format, the same
                        // form FillData sends from textBox1. Both must therefore run under the
                        // same culture for a day's rows to be found.
                        cmd_wstaw.Parameters.AddWithValue("@dzien", od.ToShortDateString());
                        cnn_create_table.Open();
                        cmd_wstaw.ExecuteNonQuery();
                        cnn_create_table.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is shown here. The bar and button stay visible, and
                    // button1_Click then closes the form.
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Reached when the CREATE fails, for instance when the table already exists; no
                // rows are inserted then. The bar and button are hidden so generation cannot be
                // started again from this form.
                progressBar1.Visible = false;
                button1.Visible = false;

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The order matters: FillData needs godz_od and godz_do from Godziny, and the mechanics in
        /// dsmech from Mechanicy.
        /// </summary>
        private void wizyty_Load(object sender, EventArgs e)
        {
            dzis = DateTime.Now.Date;
            // textBox1 is hidden and only carries the shown day, as text, into FillData's @dzien
            // parameter.
            textBox1.Text = dzis.ToShortDateString();
            Godziny();
            Mechanicy();
            FillData();
        }

        /// <summary>
        /// Loads the mechanics that get a grid column. zlm_id 1 and rows with zlm_termin 0 are left
        /// out, and ordering by zlm_termin sets the column order. Any error is swallowed here, and
        /// FillData then fails at its mechanics loop and shows its missing-table message.
        /// </summary>
        void Mechanicy()
        {
            try
            {
                SqlConnection con_mechanik = new SqlConnection(polacz);
                con_mechanik.Open();
                SqlDataAdapter adapter_mechanik = new SqlDataAdapter("select zlm_nazwisko+' '+zlm_imie,zlm_termin from nex_zl_mechanik where zlm_id<>1 and zlm_termin<>0 order by zlm_termin ", con_mechanik);
                dsmech = new DataSet();
                adapter_mechanik.Fill(dsmech);
                con_mechanik.Close();

            }
            catch { }
        }

        /// <summary>
        /// Reads the first and last shown hour from the zlw_1wartosc values of nex_zl_wydruk rows
        /// 102 and 103. The outer query on row 1 only supplies the single result row, so row 1 must
        /// exist or Rows[0] throws. Unlike Mechanicy and FillData, this method catches nothing, so
        /// such an error reaches wizyty_Load.
        /// </summary>
        void Godziny()
        {  
                SqlConnection polac_glos= new SqlConnection(polacz);
                string glos = "select (select zlw_1wartosc from nex_zl_wydruk where zlw_id=102)as godz_od, (select zlw_1wartosc from nex_zl_wydruk where zlw_id=103)as godz_do from nex_zl_wydruk where zlw_id=1 ";
                polac_glos.Open();
                SqlDataAdapter glos_adapter = new SqlDataAdapter(glos,polac_glos);
                DataSet glosy = new DataSet();
                glos_adapter.Fill(glosy);
                polac_glos.Close();
                // The values must use the zero-padded HH:mm form of zlw_godz, because polecenie
                // compares them as strings.
                godz_od = glosy.Tables[0].Rows[0]["godz_od"].ToString();
                godz_do = glosy.Tables[0].Rows[0]["godz_do"].ToString();
            
        }

        /// <summary>
        /// Loads the rows of the day in textBox1 between godz_od and godz_do into a new ds and
        /// adapter, binds them to the grid and shows one column per mechanic. Any failure, such as
        /// a missing table, a missing dsmech or a zlm_termin above 20, ends in the catch that asks
        /// for the table to be generated.
        /// </summary>
        public void FillData()
        {
            SqlConnection cnx = new SqlConnection(polacz);
            try
            {
                cnx.Open();
                // The connection is closed after Fill. The adapter's later Update opens and closes
                // it on its own.
                adapter = new SqlDataAdapter(polecenie(), cnx);
                adapter.SelectCommand.Parameters.AddWithValue("@dzien", textBox1.Text);
                adapter.SelectCommand.Parameters.AddWithValue("@od", godz_od);
                adapter.SelectCommand.Parameters.AddWithValue("@do", godz_do);
                ds = new DataSet();
                adapter.Fill(ds);
                cnx.Close();
              
                // Column indexes below follow select * in CREATE order: 0 is zlw_id, 1 is
                // zlw_dzien, 2 is zlw_godz, and 3 to 22 are zlw_01 to zlw_20.
                dataGridView1.DataSource = ds.Tables[0];
                dataGridView1.Columns[1].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
                dataGridView1.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
                dataGridView1.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
                dataGridView1.Columns[0].Visible = false;
                dataGridView1.Columns[1].Visible = false;
                // The time column stays visible and read-only, so it cannot be typed over.
                dataGridView1.Columns[2].Width = 40;
                dataGridView1.Columns[2].ReadOnly = true;
                dataGridView1.Columns[2].DefaultCellStyle.BackColor = Color.White;
                dataGridView1.Columns[2].HeaderText = "";                
                // All twenty slot columns are hidden first; only those named by a mechanic's
                // zlm_termin are shown again below.
                for (int i = 3; i < 23; i++ )
                {
                    dataGridView1.Columns[i].Visible = false;
                }
                int xx = 3;
                foreach(DataRow r in dsmech.Tables[0].Rows)
                {
                    // Maps a slot number to a column: zlm_termin 1 gives column 3 (zlw_01), and 20
                    // gives column 22 (zlw_20). xx - 3 walks the rows in the same order as the
                    // foreach. A value above 20 points past the last column and throws.
                    int zz = Convert.ToInt16(dsmech.Tables[0].Rows[xx-3][1].ToString())+2;
                    dataGridView1.Columns[zz].Visible = true;
                    // Splits the grid width among the mechanics. With width 960 and 4 mechanics,
                    // (960 - 40 - 4 + 1) / 4 = 229 pixels each, by integer division. With no
                    // mechanics the loop does not run, so there is no division by zero.
                    dataGridView1.Columns[zz].Width = (dataGridView1.Width - 40 - dsmech.Tables[0].Rows.Count+1) / dsmech.Tables[0].Rows.Count;
                    dataGridView1.Columns[zz].SortMode = DataGridViewColumnSortMode.NotSortable;
                    dataGridView1.Columns[zz].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
                    // Red is only the column default; CellFormatting paints each displayed cell
                    // green or red by its value.
                    dataGridView1.Columns[zz].DefaultCellStyle.BackColor = System.Drawing.Color.Red;
                    dataGridView1.Columns[zz].HeaderText = dsmech.Tables[0].Rows[xx-3][0].ToString();
                    xx++;
                }
                                
                DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
                headerStyle.BackColor = System.Drawing.Color.Beige;
                headerStyle.Font = new Font("Verdana", 10, FontStyle.Bold);
                headerStyle.Alignment = DataGridViewContentAlignment.TopCenter;
                dataGridView1.ColumnHeadersDefaultCellStyle = headerStyle;
                // With row headers hidden, the time column is the leftmost visible column.
                dataGridView1.RowHeadersVisible = false;
                // This is reached only on success, so the generate button stays visible only after
                // a failed load.
                progressBar1.Visible = false;
                button1.Visible = false;
                
            }
            catch (Exception) { MessageBox.Show("Brak tebeli Terminy\r\nWygeneruj Tabele"); }
        }
        private string polecenie()
        {
            return "select * from nex_zl_wizyty where zlw_dzien=@dzien and zlw_godz>=@od and zlw_godz<=@do ";
        }

        private void button1_Click(object sender, EventArgs e)
        {
            
            // The warning defaults to No, so pressing Enter does not start the long generation.
            DialogResult czy = MessageBox.Show("Generowanie tabeli może potrwać nawet 20min\r\n" +
                                                "w zależności od szybkości komputera\r\n\r\n" +
                                                "Proszę nie przerywać czynności nawet gdy program NIE Odpowiada\r\n\r\n" +
                                                "Czy kontynuować?", "Tabela terminów", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            // After generating, the form closes, and reopening it loads the new table through
            // Load. The closing save in wizyty_FormClosing stays silent when no table was ever
            // loaded.
            if (czy == DialogResult.Yes) { inserttable(); Close(); }
        }

        private void monthCalendar1_DateChanged(object sender, DateRangeEventArgs e)
        {
            // DayNames starts at Sunday, as DayOfWeek does, so a Monday (1) gives the Polish name
            // for Monday. The label shows that name followed by the date.
            label1.Text = new CultureInfo("pl-PL").DateTimeFormat.DayNames[Convert.ToInt16(monthCalendar1.SelectionRange.Start.Date.DayOfWeek)] + " " + monthCalendar1.SelectionRange.Start.Date.ToShortDateString();
            // FillData reads the day from textBox1, so it must be set before the call below.
            textBox1.Text = monthCalendar1.SelectionRange.Start.Date.ToShortDateString();
            monthCalendar1.Visible = false;
            FillData();
        }

        private void liKalendarz_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The calendar is hidden again when a date is picked or a grid cell is clicked.
            monthCalendar1.Visible = true;
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            
            monthCalendar1.Visible = false;
            // Attaching a SqlCommandBuilder lets Update build UPDATE statements from the adapter's
            // select, keyed on zlw_id. Without one, Update fails on modified rows.
            SqlCommandBuilder cmdupdate = new SqlCommandBuilder(adapter);
            x = e.ColumnIndex;
            y = e.RowIndex;
            // Saves pending changes on every single click. A slot toggled by a double-click is
            // therefore written on the next click or when the form closes. A failed save, such as
            // a slot another user changed meanwhile, is shown and the form stays open.
            try { adapter.Update(ds.Tables[0]); }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Colours each displayed cell outside the time column: 'Wolne' or 'WOLNE' gives green, and
        /// any other value gives red, so 'Zajęty-Zajęty' shows red. Any error is swallowed, and the
        /// cell then keeps its column default.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (e.ColumnIndex != 2)
                {
                      // Renames column 3 to the first mechanic's name on every call. With no
                      // mechanics, Rows[0] throws here, so no cell gets coloured.
                      dataGridView1.Columns[3].Name = dsmech.Tables[0].Rows[0][0].ToString();
                    
                        if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() == "Wolne" || dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() == "WOLNE")
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = Color.LightGreen;

                        }
                        else { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = Color.Red; }
                               
                }
            }catch{}
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Toggles a slot cell: a free value becomes 'Zajęty-Zajęty', and anything else becomes
        /// 'Wolne'. Only columns after the time column change. The change stays in ds until the
        /// next Update, and any error is swallowed.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Under Mono a double-click also starts editing the cell, whose editor would
                // write the old text back over the toggled value.
                dataGridView1.EndEdit();
                x = e.ColumnIndex;
                y = e.RowIndex;
                // An index of -1 means a row or column header was double-clicked, so nothing is
                // toggled.
                if (x > -1 && y > -1)
                    if (dataGridView1.Rows[y].Cells[x].Value.ToString() == "Wolne" || dataGridView1.Rows[y].Cells[x].Value.ToString() == "WOLNE")
                    {
                        if (x > 2)
                        {
                            dataGridView1.Rows[y].Cells[x].Value = "Zajęty-Zajęty";
                        }
                        // EndEdit commits the row edit, so the adapter sees the row as modified on
                        // the next Update. The DataRow is the grid row's own, as the grid may be
                        // sorted.
                        ((DataRowView)dataGridView1.Rows[y].DataBoundItem).Row.EndEdit();
                    }
                    else
                    {
                        if (x > 2)
                        {
                            dataGridView1.Rows[y].Cells[x].Value = "Wolne";
                            ((DataRowView)dataGridView1.Rows[y].DataBoundItem).Row.EndEdit();
                        }

                    }
            }catch{}
        }

        /// <summary>
        /// A final save on close. A failure is shown, except where the grid was never loaded and
        /// adapter or the table is missing.
        /// </summary>
        private void wizyty_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Update uses the UPDATE commands of the SqlCommandBuilder attached in CellClick
                // and sends only rows in the Modified state, so with nothing toggled it writes
                // nothing.
                adapter.Update(ds.Tables[0]);
            }
            catch (Exception ex) { if (ds != null && ds.Tables.Count > 0) MessageBox.Show(ex.Message); }
        }
    }
}
