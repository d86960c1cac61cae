/*
 * Shows all brands in a data grid and lets the user page through, create, edit and delete them.
 * HoleMarken is the single reload path: it queries every brand, restores the previous grid sort,
 * reselects a requested id and refreshes the toolbar through UpdateGUI. Creating and editing both
 * open the same modal dialog and then reload. Deletion is refused for system brands and for brands
 * still used by articles or as a supplier's main brand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using Npgsql;
using y42Tools;
using y42Tools.Models.Std;
using Dapper;

namespace StammdatenVerwaltung.UserKomponenten.Marken
{
    /// <summary>
    /// Interaktionslogik für Uebersicht.xaml
    /// </summary>
    public partial class Uebersicht : UserControl
    {
        public Uebersicht()
        {
            InitializeComponent();
            HoleMarken();
        }

        /// <summary>
        /// id selects a row after the reload; 0, or an id not in the result, leaves nothing
        /// selected. The sort string is read from the old DataView before ItemsSource is replaced,
        /// since the new view starts unsorted.
        /// </summary>
        private void HoleMarken(int id = 0)
        {
            using (var conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();

                var sortierung = "";
                if (dataGrid_Marken.ItemsSource != null)
                {
                    sortierung = (dataGrid_Marken.ItemsSource as DataView).Sort;
                }

                DataTable dataGridTable = new DataTable();
                // No filter is applied, so every brand is listed; import_kennung is loaded for the
                // system check in Nav_loeschen.
                using (NpgsqlCommand command = new NpgsqlCommand("select id, name, bemerkung, import_kennung from std.marken", conn))
                {
                    NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);
                    adapter.Fill(dataGridTable);
                }
                dataGrid_Marken.ItemsSource = dataGridTable.DefaultView;

                GUI.SortDataGrid(dataGrid_Marken, sortierung);

                foreach (var item in dataGrid_Marken.Items)
                {
                    // String comparison matches the database id against the int without depending
                    // on the column's .NET type.
                    if ((item as DataRowView).Row["id"].ToString() == id.ToString())
                    {
                        dataGrid_Marken.SelectedItem = item;
                        dataGrid_Marken.Focus();
                        break;
                    }
                }

                UpdateGUI();
            }
        }

        private void Nav_anfang_Click(object sender, RoutedEventArgs e)
        {
            dataGrid_Marken.SelectedIndex = 0;
        }

        private void Nav_vor_Click(object sender, RoutedEventArgs e)
        {
            // With no selection (-1) and at least one row, this moves to the first row; at the
            // last row it does nothing.
            if ((dataGrid_Marken.Items.Count - 1) > dataGrid_Marken.SelectedIndex)
            {
                dataGrid_Marken.SelectedIndex = dataGrid_Marken.SelectedIndex + 1;
            }
        }

        private void Nav_zurueck_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid_Marken.SelectedIndex > 0)
            {
                dataGrid_Marken.SelectedIndex = dataGrid_Marken.SelectedIndex - 1;
            }
        }

        private void Nav_ende_Click(object sender, RoutedEventArgs e)
        {
            // On an empty grid this sets -1 and clears the selection.
            dataGrid_Marken.SelectedIndex = dataGrid_Marken.Items.Count - 1;
        }

        private void Nav_reload_Click(object sender, RoutedEventArgs e)
        {
            var id = dataGrid_Marken.SelectedItem == null ? 0 
                : Convert.ToInt32((dataGrid_Marken.SelectedItem as DataRowView).Row["id"]);

            HoleMarken(id);
        }

        private void Nav_neu_Click(object sender, RoutedEventArgs e)
        {
            this.BearbeiteMarke(true);
        }

        private void Nav_bearbeiten_Click(object sender, RoutedEventArgs e)
        {
            this.BearbeiteMarke();
        }

        private void DataGrid_Marken_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dataGrid_Marken.SelectedItem != null)
            {
                this.BearbeiteMarke();
            }
        }

        /// <summary>
        /// Both modes use the Bearbeiten dialog, with -1 passed for a new brand. The created
        /// brand's id is not returned here, so after a create the reload looks for id -1. Editing
        /// needs a selected row, which UpdateGUI and the double-click null check ensure.
        /// </summary>
        private void BearbeiteMarke(bool neueMarke = false)
        {
            int id;

            if (neueMarke)
            {
                id = -1;
            }
            else
            {
                id = Convert.ToInt32((dataGrid_Marken.SelectedItem as DataRowView).Row["id"]);
            }

            var dialog = new Fenster.Marken.Bearbeiten(id);
            dialog.ShowDialog();

            HoleMarken(id);
        }

        private void Nav_loeschen_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order on one open connection, and each early return leaves the
            // using block and disposes it. They are: no selection, a brand marked System in
            // import_kennung, a brand still used as MarkeId by any article, one still used as
            // HauptmarkeId by any supplier, and finally the user's confirmation.
            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                var row = dataGrid_Marken.SelectedItem as DataRowView;

                if (row == null)
                    return;

                if (row["import_kennung"].ToString() == "System")
                {
                    MessageBox.Show("Diese Marke wird vom System benötigt.\n\nSie kann deshalb nicht gelöscht werden.", "Löschen nicht möglich", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                if (conn.RecordCount<y42Tools.Models.Std.Artikel>(new { MarkeId = row["id"] }) > 0)
                {
                    MessageBox.Show("Es gibt noch mindestens einen Artikel mit dieser Marke.\n\nSie kann deshalb nicht gelöscht werden.", "Löschen nicht möglich", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                if (conn.RecordCount<Lieferant>(new { HauptmarkeId = row["id"] }) > 0)
                {
                    MessageBox.Show("Es gibt noch mindestens einen Lieferanten, der diese Marke als Hauptmarke besitzt.\n\nSie kann deshalb nicht gelöscht werden.", "Löschen nicht möglich", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                if (MessageBox.Show("Die Marke [" + row["name"].ToString() + "] wird gelöscht.\n\nSoll der Vorgang fortgesetzt werden?",
                        "Marke löschen", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Deleted in the database first, then removed from the bound table so the grid
                    // updates without a reload; if Delete throws, the row stays.
                    conn.Delete<Marke>(row["id"]);
                    (dataGrid_Marken.ItemsSource as DataView).Table.Rows.Remove(row.Row);
                }

            }

        }

        private void DataGrid_Marken_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateGUI();
        }

        private void UpdateGUI()
        {
            // Same rule as the article list: back buttons are off at index 0, forward buttons at
            // the last index, and edit and delete at -1. With 0 rows the index is -1, so ende and
            // vor are off while anfang and zurueck stay on.
            GUI.AktiviereButton(nav_anfang, dataGrid_Marken.SelectedIndex != 0);
            GUI.AktiviereButton(nav_zurueck, nav_anfang.IsEnabled);
            GUI.AktiviereButton(nav_ende, dataGrid_Marken.SelectedIndex != dataGrid_Marken.Items.Count - 1);
            GUI.AktiviereButton(nav_vor, nav_ende.IsEnabled);
            GUI.AktiviereButton(nav_bearbeiten, dataGrid_Marken.SelectedIndex != -1);
            GUI.AktiviereButton(nav_loeschen, nav_bearbeiten.IsEnabled);
        }

        private void DataGrid_Marken_Sorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e)
        {
            // Sorting fires before the items are reordered, so UpdateGUI is queued to run after
            // the sort and see the selection's new index.
            this.Dispatcher.BeginInvoke(new Action(() => { UpdateGUI(); }));
        }

        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GUI.VersteckeToolbarOverflow(sender as ToolBar);
        }

        private void Zeige_hilfe_Click(object sender, RoutedEventArgs e)
        {
            y42Tools.Hilfe.ZeigeHilfe("st-marken");
        }
    }
}
