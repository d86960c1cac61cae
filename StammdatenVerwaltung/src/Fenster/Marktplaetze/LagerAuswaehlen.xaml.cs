/*
 * Lists the warehouses that are not yet linked to a given marketplace in a searchable combo box.
 * The OK handler only closes the window.
 */
using Dapper;
using Npgsql;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.Fenster.Marktplaetze
{
    using Lager = y42Tools.Models.Std.Lager;

    /// <summary>
    /// Interaktionslogik für LagerAuswaehlen.xaml
    /// </summary>
    public partial class LagerAuswaehlen : FensterMitHilfe
    {
        /// <summary>
        /// id is the marketplace whose existing warehouse links are excluded from the list.
        /// </summary>
        public LagerAuswaehlen(long id)
        {
            Handbuch = "benutzer";
            HilfeDatei = "info";
            InitializeComponent();
            InitGui(id);
        }

        private void InitGui(long id)
        {
            // The paths point at the Lager properties filled in FuelleLager, so each item shows
            // its Name and its value is its Id.
            lager.SelectedValuePath = "Id";
            lager.DisplayMemberPath = "Name";
            FuelleLager(id);
            y42Tools.GUI.MakeComboBoxSearchable(lager);
            UpdateGui();
        }

        private void FuelleLager(long id)
        {
            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();

                DataTable dt = new DataTable();

                // The subquery drops warehouses already linked to this marketplace; with
                // warehouses 1, 2 and 3, where 2 is already linked, only 1 and 3 are listed.
                using (NpgsqlCommand comm = new NpgsqlCommand("select id, name from std.lager WHERE id NOT in (select id_lager from std.marktplaetze_lager_r WHERE id_marktplatz = @idm)", c))
                {
                    comm.Parameters.AddWithValue("@idm", id);
                    NpgsqlDataAdapter da = new NpgsqlDataAdapter(comm);
                    da.Fill(dt);
                }
                lager.Items.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    // Only Name and Id are set on each Lager, which is all the display and value
                    // paths use.
                    lager.Items.Add(new Lager() { Name = row["name"].ToString(), Id = Convert.ToInt64(row["id"]) });
                }
            }
        }

        private void UpdateGui()
        {
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
