/*
 * Lists the price lists from std.preislisten in a grid and drives a toolbar for moving through,
 * creating, editing and deleting them. HolePreislisten reloads the whole table after each change,
 * keeps the user's sort order, reselects a given id and then calls UpdateGUI, which enables the
 * toolbar buttons from the selected index. Creating and editing open a modal dialog and reload
 * afterwards. Deleting is refused while any marketplace still refers to the list.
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

namespace StammdatenVerwaltung.UserKomponenten.Preislisten {
    public partial class Uebersicht : UserControl {

        public Uebersicht() {
            InitializeComponent(); HolePreislisten();
        }

        /// <summary>
        /// Reloads all rows and selects the row whose id equals id; the default 0 or the -1 passed
        /// after creating matches no loaded row, so nothing is selected.
        /// </summary>
        private void HolePreislisten(int id = 0)
        {
            using (var connApp = new NpgsqlConnection(DB.ConnectionString)) {
                connApp.Open(); string sort = ""; 
                // The sort string is read from the old view before ItemsSource is replaced,
                // because the new DataView starts unsorted and the user's order would otherwise be
                // lost.
                if (dataGrid_Preislisten.ItemsSource != null) { sort = (dataGrid_Preislisten.ItemsSource as DataView).Sort; }
                var dt = new DataTable(); string sql = "select id, name, bemerkung from std.preislisten";
                using (var cmd = new NpgsqlCommand(sql, connApp) ) {
                    var adapter = new NpgsqlDataAdapter(cmd); adapter.Fill(dt);
                } 
                dataGrid_Preislisten.ItemsSource = dt.DefaultView;
                GUI.SortDataGrid(dataGrid_Preislisten, sort);
                foreach (var item in dataGrid_Preislisten.Items) {
                    // Ids are compared as strings, so the database id type does not need to match
                    // int.
                    DataRowView drv = item as DataRowView; if (drv.Row["id"].ToString() == id.ToString()) {
                        dataGrid_Preislisten.SelectedItem = item; dataGrid_Preislisten.Focus(); break;
                    }
                }
                // Called last so the button states reflect the new rows and the new selection.
                UpdateGUI();
            }
        }

        #region Navigation
        private void Nav_anfang_Click(object sender, RoutedEventArgs e) {
            dataGrid_Preislisten.SelectedIndex = 0;
        }
        private void Nav_vor_Click(object sender, RoutedEventArgs e) {
            // Only moves forward while a later row exists; with 3 rows and index 2 the test 2 > 2
            // fails and the index stays.
            if (dataGrid_Preislisten.Items.Count - 1 > dataGrid_Preislisten.SelectedIndex) {
                dataGrid_Preislisten.SelectedIndex++;
            }
        }
        private void Nav_zurueck_Click(object sender, RoutedEventArgs e) {
            if (dataGrid_Preislisten.SelectedIndex > 0) {
                dataGrid_Preislisten.SelectedIndex--;
            }
        }
        private void Nav_ende_Click(object sender, RoutedEventArgs e) {
            // On an empty grid this sets -1, meaning no selection.
            dataGrid_Preislisten.SelectedIndex = dataGrid_Preislisten.Items.Count -1;
        }
        private void Nav_reload_Click(object sender, RoutedEventArgs e) {
            // Remembers the selected id so the same row is selected again after the reload; 0 when
            // nothing is selected.
            int id = dataGrid_Preislisten.SelectedItem == null ? 0 : Convert.ToInt32((dataGrid_Preislisten.SelectedItem as DataRowView).Row["id"]);
            HolePreislisten(id);
        }
        private void Nav_neu_Click(object sender, RoutedEventArgs e) {
            BearbeitePreisliste(true);
        }
        private void Nav_bearbeiten_Click(object sender, RoutedEventArgs e) {
            BearbeitePreisliste();
        }
        private void DataGrid_Preislisten_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            BearbeitePreisliste();
        }
        private void BearbeitePreisliste(bool neuePreisliste = false) {
            // Editing needs a selected row; creating does not.
            if (!neuePreisliste && !(dataGrid_Preislisten.SelectedItem is DataRowView)) { return; }
            int id = neuePreisliste ? -1 : Convert.ToInt32((dataGrid_Preislisten.SelectedItem as DataRowView).Row["id"]);
            // ShowDialog blocks until the dialog closes, so the reload below sees what the dialog
            // saved.
            var f = new Fenster.Preislisten.Bearbeiten(id); f.ShowDialog();
            HolePreislisten(id);
        }
        private void Nav_loeschen_Click(object sender, RoutedEventArgs e) {
            using (var connApp = new NpgsqlConnection(DB.ConnectionString)) {
                connApp.Open(); DataRowView drv = dataGrid_Preislisten.SelectedItem as DataRowView; if (drv == null) { return; }
                var id = new { id = drv["id"] };
                // A price list can be referenced from five columns of a marketplace, so all five
                // are checked for this id.
                int gefunden = connApp.RecordCount<Marktplatz>("where preisliste_id = @id " +
                                                                     "or preisliste_2_id = @id " +
                                                                     "or preisliste_3_id = @id " +
                                                                     "or preisliste_4_id = @id " +
                                                                     "or preisliste_5_id = @id", id);
                if (gefunden > 0) {
                    MessageBox.Show("Es gibt noch mindestens einen Marktplatz, der diese Preisliste verwendet.." +
                                    "\n\nSie kann deshalb nicht gelöscht werden.", "Löschen nicht möglich",
                                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                if (MessageBox.Show("Die Preisliste [" + drv["name"].ToString() + "] inklusive ALLER darin enthaltener Preise wird gelöscht." +
                                    "\n\nSoll der Vorgang fortgesetzt werden?", "Preisliste löschen",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    // The row is removed from the DataTable as well, so the grid updates without a
                    // database reload.
                    connApp.Delete<Preisliste>(drv["id"]);
                    (dataGrid_Preislisten.ItemsSource as DataView).Table.Rows.Remove(drv.Row);
                }
            }
        }
        #endregion Navigation
        private void DataGrid_Preislisten_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            UpdateGUI();
        }
        private void UpdateGUI() {
            // When nothing is selected the index is -1, so the first-row and back buttons stay
            // enabled.
            GUI.AktiviereButton(nav_anfang, dataGrid_Preislisten.SelectedIndex != 0 );
            // Back follows first-row, forward follows last-row and delete follows edit, so each
            // pair is enabled under the same condition.
            GUI.AktiviereButton(nav_zurueck, nav_anfang.IsEnabled);
            GUI.AktiviereButton(nav_ende, dataGrid_Preislisten.SelectedIndex != dataGrid_Preislisten.Items.Count -1 );
            GUI.AktiviereButton(nav_vor, nav_ende.IsEnabled);
            GUI.AktiviereButton(nav_bearbeiten, dataGrid_Preislisten.SelectedIndex != -1);
            GUI.AktiviereButton(nav_loeschen, nav_bearbeiten.IsEnabled);
        }
        private void DataGrid_Preislisten_Sorting(object sender, DataGridSortingEventArgs e) {
            // The Sorting event fires before the grid reorders, so UpdateGUI is queued on the
            // dispatcher to run after the selected index has moved to its new position.
            this.Dispatcher.BeginInvoke(new Action(() => {
                UpdateGUI();
            }));
        }
        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e) {
            GUI.VersteckeToolbarOverflow(sender as ToolBar);
        }
        private void Zeige_hilfe_Click(object sender, RoutedEventArgs e) {
            Hilfe.ZeigeHilfe("st-preislisten");
        }
    }
}
