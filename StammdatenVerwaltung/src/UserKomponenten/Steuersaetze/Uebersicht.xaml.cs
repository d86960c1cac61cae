/*
 * Lists the tax rates from std.steuersaetze with their code, start date and rate in a grid and
 * drives a toolbar for moving through, creating, editing and deleting them. HoleSteuersaetze
 * reloads the whole table after each change, keeps the current sort order and reselects a given
 * id, and UpdateGUI then sets the toolbar buttons from the selected index. Creating and editing go
 * through a modal dialog followed by a reload. Deletion asks for confirmation and has no reference
 * check.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Npgsql;
using Dapper;
using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.UserKomponenten.Steuersaetze {
    public partial class Uebersicht : UserControl {

        public Uebersicht() {
            InitializeComponent(); HoleSteuersaetze();
        }

        /// <summary>
        /// Reloads all rows and selects the row whose id equals id; 0 or the -1 used for a new
        /// entry selects nothing.
        /// </summary>
        private void HoleSteuersaetze(int id = 0) {
            using (var connApp = new NpgsqlConnection(DB.ConnectionString)) {
                connApp.Open(); string sort = ""; 
                // The current sort is saved before ItemsSource is replaced, so the fresh DataView
                // can be sorted the same way.
                if (dataGrid_Steuersaetze.ItemsSource != null) { sort = (dataGrid_Steuersaetze.ItemsSource as DataView).Sort; }
                var dt = new DataTable(); string sql = "select id, kennung, gueltig_ab, steuersatz from std.steuersaetze";
                using (var cmd = new NpgsqlCommand(sql, connApp) ) {
                    var adapter = new NpgsqlDataAdapter(cmd); adapter.Fill(dt);
                } 
                dataGrid_Steuersaetze.ItemsSource = dt.DefaultView;
                GUI.SortDataGrid(dataGrid_Steuersaetze, sort);
                foreach (var item in dataGrid_Steuersaetze.Items) {
                    // Comparing string forms avoids casting the id column to int.
                    DataRowView drv = item as DataRowView; if (drv.Row["id"].ToString() == id.ToString()) {
                        dataGrid_Steuersaetze.SelectedItem = item; dataGrid_Steuersaetze.Focus(); break;
                    }
                }
                UpdateGUI();
            }
        }

        #region Navigation
        private void Nav_anfang_Click(object sender, RoutedEventArgs e) {
            dataGrid_Steuersaetze.SelectedIndex = 0;
        }
        private void Nav_vor_Click(object sender, RoutedEventArgs e) {
            // Stops at the last row: with 4 rows the index can rise to 3 but no further.
            if (dataGrid_Steuersaetze.Items.Count - 1 > dataGrid_Steuersaetze.SelectedIndex) {
                dataGrid_Steuersaetze.SelectedIndex++;
            }
        }
        private void Nav_zurueck_Click(object sender, RoutedEventArgs e) {
            if (dataGrid_Steuersaetze.SelectedIndex > 0) {
                dataGrid_Steuersaetze.SelectedIndex--;
            }
        }
        private void Nav_ende_Click(object sender, RoutedEventArgs e) {
            // With no rows this yields -1, which clears the selection.
            dataGrid_Steuersaetze.SelectedIndex = dataGrid_Steuersaetze.Items.Count -1;
        }
        private void Nav_reload_Click(object sender, RoutedEventArgs e) {
            // Keeps the selected id across the reload; 0 when nothing is selected.
            int id = dataGrid_Steuersaetze.SelectedItem == null ? 0 : Convert.ToInt32((dataGrid_Steuersaetze.SelectedItem as DataRowView).Row["id"]);
            HoleSteuersaetze(id);
        }
        private void Nav_neu_Click(object sender, RoutedEventArgs e) {
            BearbeiteSteuersatz(true);
        }
        private void Nav_bearbeiten_Click(object sender, RoutedEventArgs e) {
            BearbeiteSteuersatz();
        }
        private void DataGrid_Steuersaetze_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            BearbeiteSteuersatz();
        }
        private void BearbeiteSteuersatz(bool neuerSteuersatz = false) {
            // Editing needs a selected row; creating does not.
            if (!neuerSteuersatz && !(dataGrid_Steuersaetze.SelectedItem is DataRowView)) { return; }
            int id = neuerSteuersatz ? -1 : Convert.ToInt32((dataGrid_Steuersaetze.SelectedItem as DataRowView).Row["id"]);
            // The dialog gets -1 for a new tax rate, otherwise the selected id; ShowDialog returns
            // only after it closes, so the reload sees its changes.
            var f = new Fenster.Steuersaetze.Bearbeiten(id); f.ShowDialog();
            HoleSteuersaetze(id);
        }
        private void Nav_loeschen_Click(object sender, RoutedEventArgs e) {
            using (var connApp = new NpgsqlConnection(DB.ConnectionString)) {
                connApp.Open(); DataRowView drv = dataGrid_Steuersaetze.SelectedItem as DataRowView; if (drv == null) { return; }

                if (MessageBox.Show("Der Steuersatz mit der Kennung [" + drv["kennung"].ToString() + "] wird gelöscht." +
                                    "\n\nSoll der Vorgang fortgesetzt werden?", "Steuersatz löschen",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    // The row is deleted by id through a parameter, then removed from the local
                    // DataTable so the grid drops it without reloading.
                    connApp.Execute("delete from std.steuersaetze where id = @id", new { id = drv["id"] });
                    (dataGrid_Steuersaetze.ItemsSource as DataView).Table.Rows.Remove(drv.Row);
                }
            }
        }
        #endregion Navigation
        private void DataGrid_Steuersaetze_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            UpdateGUI();
        }
        private void UpdateGUI() {
            // SelectedIndex is -1 with no selection, which counts as not at the first row and
            // keeps first-row and back enabled.
            GUI.AktiviereButton(nav_anfang, dataGrid_Steuersaetze.SelectedIndex != 0 );
            GUI.AktiviereButton(nav_zurueck, nav_anfang.IsEnabled);
            // With 5 rows and index 4 this disables last-row and, through the next line, forward.
            GUI.AktiviereButton(nav_ende, dataGrid_Steuersaetze.SelectedIndex != dataGrid_Steuersaetze.Items.Count -1 );
            GUI.AktiviereButton(nav_vor, nav_ende.IsEnabled);
            // Edit and delete need a selected row; -1 means none.
            GUI.AktiviereButton(nav_bearbeiten, dataGrid_Steuersaetze.SelectedIndex != -1);
            GUI.AktiviereButton(nav_loeschen, nav_bearbeiten.IsEnabled);
        }
        private void DataGrid_Steuersaetze_Sorting(object sender, DataGridSortingEventArgs e) {
            // Deferred because the grid has not yet reordered when Sorting fires, so the selected
            // index is only correct after the sort.
            this.Dispatcher.BeginInvoke(new Action(() => {
                UpdateGUI();
            }));
        }
        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e) {
            GUI.VersteckeToolbarOverflow(sender as ToolBar);
        }
        private void Zeige_hilfe_Click(object sender, RoutedEventArgs e) {
            Hilfe.ZeigeHilfe("st-steuersaetze");
        }
    }
}
