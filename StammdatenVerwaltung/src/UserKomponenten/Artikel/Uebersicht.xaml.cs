/*
 * Lists articles with their brand and summed stock in a data grid, filtered by a warehouse combo
 * box and a free-text search, and lets the user page through, create, edit and delete them. Every
 * reload goes through HoleArtikel. It rebuilds the grid source from a fresh query, restores the
 * previous sort, reselects a given article id and then refreshes the toolbar through UpdateGUI. A
 * timer debounces search input and calls HoleArtikel once typing pauses, while the warehouse combo
 * box reloads directly. Editing happens in modal dialogs, after which the list is reloaded with
 * the edited id selected.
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
using System.Windows.Threading;

namespace StammdatenVerwaltung.UserKomponenten.Artikel
{
    using Lager = y42Tools.Models.Std.Lager;

    /// <summary>
    /// Interaktionslogik für Uebersicht.xaml
    /// </summary>
    public partial class Uebersicht : UserControl
    {
        /// <summary>
        /// One-shot debounce timer: Suche_TextChanged restarts it on each keystroke and its tick
        /// stops it before reloading, so a burst of typing causes a single query.
        /// </summary>
        private DispatcherTimer DispatcherTimerSuche { get; set; }

        public Uebersicht()
        {
            InitializeComponent();

            DispatcherTimerSuche = new DispatcherTimer();
            DispatcherTimerSuche.Tick += DispatcherTimerSuche_Tick;
            // 300 ms is the pause in typing needed before the search runs; the timer is not
            // started here, only by Suche_TextChanged.
            DispatcherTimerSuche.Interval = TimeSpan.FromMilliseconds(300);

            FuelleLagerListe();
            HoleArtikel();
        }


        private void FuelleLagerListe()
        {
            comboBox_Lager.DisplayMemberPath = "Name";
            comboBox_Lager.SelectedValuePath = "Id";
            comboBox_Lager.Items.Clear();

            // Pseudo entry with Id 0 stands for all warehouses; HoleArtikel treats any selected
            // value not above 0 as this case and filters on hat_automatik instead of a warehouse
            // id.
            comboBox_Lager.Items.Add(new Lager() { Name = "Alle Lager", Id = 0 });

            using (var conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                
                // GetList<Lager> with no arguments returns every warehouse row; they follow the
                // pseudo entry in the order the query yields them.
                foreach (Lager lager in conn.GetList<Lager>())
                {
                    comboBox_Lager.Items.Add(lager);
                }
            }

            // Choosing this entry raises SelectionChanged. While the constructor runs,
            // dataGrid_Artikel already exists, so that handler reloads the list once before
            // HoleArtikel is called.
            comboBox_Lager.SelectedValue = 0;
        }

        /// <summary>
        /// id names the article to select after the reload; 0 is the default when nothing should be
        /// selected, and an id without a matching row leaves the new grid with no selection.
        /// </summary>
        private void HoleArtikel(int id = 0)
        {
            var sortierung = "";
            // The current sort string is captured before ItemsSource is replaced, because the new
            // DataView starts unsorted; on the first call ItemsSource is still null and the sort
            // stays empty.
            if (dataGrid_Artikel.ItemsSource != null)
            {
                sortierung = (dataGrid_Artikel.ItemsSource as DataView).Sort;
            }

            using (var conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                DataTable dataGridTable = new DataTable();

                using (NpgsqlCommand command = new NpgsqlCommand("", conn))
                {

                    // Each article appears once: rows are grouped by a.id, bestand is summed over
                    // all joined warehouse rows, and the other columns are wrapped in max so they
                    // may appear next to the group. Example: an article held in two warehouses
                    // with hat_automatik 0 and 3 and 5 units yields one row with bestand 8 when no
                    // single warehouse is chosen.
                    string query = "select a.id, max(a.artikelnummer) as artikelnummer, max(a.bezeichnung) as bezeichnung, max(a.zusatz) as zusatz, " +
                        "max(m.name) as marke, sum(r.bestand) as bestand " +
                        "  from  ( (   (std.artikel a left join std.marken m on a.marke_id = m.id)   left join std.artikel_lager_r r on a.id = r.id_artikel)   left join std.lager l on r.id_lager = l.id ) " +
                        " where ";

                    // A chosen warehouse restricts the joined stock rows to that warehouse, so
                    // bestand is its stock alone; otherwise only warehouses with hat_automatik = 0
                    // contribute to the sum.
                    if (Convert.ToInt32(comboBox_Lager.SelectedValue) > 0)
                    {
                        query += " (r.id_lager = @idl)";
                        command.Parameters.AddWithValue("idl", Convert.ToInt32(comboBox_Lager.SelectedValue));
                    }
                    else
                    {
                        query += " (l.hat_automatik = 0)";
                    }

                    // The trimmed text is wrapped in % so LIKE matches it anywhere in article
                    // number, name or brand; PostgreSQL LIKE is case-sensitive, so the typed case
                    // must match.
                    if (!string.IsNullOrWhiteSpace(suche.Text))
                    {
                        query += " and  (a.artikelnummer like @suche OR a.bezeichnung like @suche OR m.name like @suche) ";
                        command.Parameters.AddWithValue("@suche", "%" + suche.Text.Trim() + "%");
                    }

                    query += "group by a.id";




                    command.CommandText = query;

                    NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);
                    adapter.Fill(dataGridTable);
                }

                // The grid binds to the table's DefaultView; Nav_loeschen relies on this by
                // casting ItemsSource back to DataView to remove rows locally.
                dataGrid_Artikel.ItemsSource = dataGridTable.DefaultView;
            }

            // Reapplying the saved sort string through GUI.SortDataGrid keeps the user's column
            // order across reloads.
            GUI.SortDataGrid(dataGrid_Artikel, sortierung);

            foreach (var item in dataGrid_Artikel.Items)
            {
                // Ids are compared as strings, so the database value and the int parameter match
                // without depending on the column's .NET type.
                if ((item as DataRowView).Row["id"].ToString() == id.ToString())
                {
                    dataGrid_Artikel.SelectedItem = item;
                    dataGrid_Artikel.Focus();
                    break;
                }
            }

            UpdateGUI();
        }

        private void Nav_anfang_Click(object sender, RoutedEventArgs e)
        {
            dataGrid_Artikel.SelectedIndex = 0;
        }

        private void Nav_vor_Click(object sender, RoutedEventArgs e)
        {
            // Moves forward only while the selection is before the last row; with no selection
            // (-1) and at least one row, it selects the first row.
            if ((dataGrid_Artikel.Items.Count - 1) > dataGrid_Artikel.SelectedIndex)
            {
                dataGrid_Artikel.SelectedIndex = dataGrid_Artikel.SelectedIndex + 1;
            }
        }

        private void Nav_zurueck_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the first row; with no selection (-1) nothing happens.
            if (dataGrid_Artikel.SelectedIndex > 0)
            {
                dataGrid_Artikel.SelectedIndex = dataGrid_Artikel.SelectedIndex - 1;
            }
        }

        private void Nav_ende_Click(object sender, RoutedEventArgs e)
        {
            // On an empty grid this sets -1, which clears the selection.
            dataGrid_Artikel.SelectedIndex = dataGrid_Artikel.Items.Count - 1;
        }

        private void Nav_reload_Click(object sender, RoutedEventArgs e)
        {
            // The current article id is kept so the reload reselects it; with no selection, 0 is
            // passed.
            var id = dataGrid_Artikel.SelectedItem == null ? 0
                : Convert.ToInt32((dataGrid_Artikel.SelectedItem as DataRowView).Row["id"]);

            HoleArtikel(id);
        }

        private void Nav_neu_Click(object sender, RoutedEventArgs e)
        {
            this.BearbeiteArtikel(true);
        }

        private void Nav_bearbeiten_Click(object sender, RoutedEventArgs e)
        {
            this.BearbeiteArtikel();
        }

        private void DataGrid_Artikel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dataGrid_Artikel.SelectedItem != null)
            {
                this.BearbeiteArtikel();
            }
        }

        /// <summary>
        /// New articles are first created by the Neu dialog, whose InsertId stays null when nothing
        /// was inserted, and are then opened for full editing under their new id. For existing
        /// articles a selected row is required: UpdateGUI disables the edit button at SelectedIndex
        /// -1, and the double-click handler checks for null.
        /// </summary>
        private void BearbeiteArtikel(bool neuerArtikel = false)
        {
            int id;

            if (neuerArtikel)
            {
                Fenster.Artikel.Neu neu = new Fenster.Artikel.Neu();
                neu.ShowDialog();

                if (neu.InsertId == null)
                {
                    return;
                }

                id = neu.InsertId.Value;
            }
            else
            {
                id = Convert.ToInt32((dataGrid_Artikel.SelectedItem as DataRowView).Row["id"]);
            }

            var dialog = new Fenster.Artikel.Bearbeiten(id);
            dialog.ShowDialog();

            // Reloading with the same id shows the dialog's changes and puts the edited article
            // into the selection.
            HoleArtikel(id);
        }

        private void Nav_loeschen_Click(object sender, RoutedEventArgs e)
        {
            var row = dataGrid_Artikel.SelectedItem as DataRowView;

            if (row == null)
                return;

            if (MessageBox.Show("Der Artikel [" + row["bezeichnung"].ToString() + "] wird gelöscht.\n\nSoll der Vorgang fortgesetzt werden?",
                        "Artikel löschen", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
                {
                    conn.Open();
                    // The database delete runs first, so a throwing delete leaves the row in the
                    // grid; afterwards the row is removed from the bound table instead of
                    // reloading, which keeps the sort and the other rows as they are.
                    conn.Delete<y42Tools.Models.Std.Artikel>(row["id"]);
                }

                (dataGrid_Artikel.ItemsSource as DataView).Table.Rows.Remove(row.Row);
            }
        }

        private void DataGrid_Artikel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateGUI();
        }

        private void UpdateGUI()
        {
            // Buttons follow SelectedIndex: back buttons are off at the first row, forward buttons
            // at the last row, and edit and delete when nothing is selected. Example: with 3 rows
            // and index 2, anfang and zurueck are on and ende and vor are off; with 0 rows and
            // index -1, ende and vor are off because Count - 1 is also -1.
            GUI.AktiviereButton(nav_anfang, dataGrid_Artikel.SelectedIndex != 0);
            GUI.AktiviereButton(nav_zurueck, nav_anfang.IsEnabled);
            GUI.AktiviereButton(nav_ende, dataGrid_Artikel.SelectedIndex != dataGrid_Artikel.Items.Count - 1);
            GUI.AktiviereButton(nav_vor, nav_ende.IsEnabled);
            GUI.AktiviereButton(nav_bearbeiten, dataGrid_Artikel.SelectedIndex != -1);
            GUI.AktiviereButton(nav_loeschen, nav_bearbeiten.IsEnabled);
        }

        private void DataGrid_Artikel_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Sorting is raised before the grid reorders its items, so UpdateGUI is queued on the
            // dispatcher to read the selected index in the new order.
            this.Dispatcher.BeginInvoke(new Action(() => { UpdateGUI(); }));
        }

        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GUI.VersteckeToolbarOverflow(sender as ToolBar);
        }

        private void Zeige_hilfe_Click(object sender, RoutedEventArgs e)
        {
            y42Tools.Hilfe.ZeigeHilfe("st-artikel");
        }

        private void DispatcherTimerSuche_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause in typing rather than every 300
            // ms.
            DispatcherTimerSuche.Stop();

            var id = 0;

            if (dataGrid_Artikel.SelectedItem != null)
            {
                id = Convert.ToInt32((dataGrid_Artikel.SelectedItem as DataRowView).Row["id"]);
            }

            HoleArtikel(id);
        }

        private void Suche_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire during InitializeComponent, before dataGrid_Artikel has been
            // assigned.
            if (dataGrid_Artikel == null)
                return;

            // Stop followed by Start restarts the full 300 ms interval, so each keystroke
            // postpones the reload.
            DispatcherTimerSuche.Stop();
            DispatcherTimerSuche.Start();

        }

        private void ComboBox_Lager_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while the grid field is still unassigned, as Suche_TextChanged does.
            if (dataGrid_Artikel == null)
                return;

            var id = 0;

            if (dataGrid_Artikel.SelectedItem != null)
            {
                id = Convert.ToInt32((dataGrid_Artikel.SelectedItem as DataRowView).Row["id"]);
            }

            // The reload keeps the current article selected if it is still in the filtered result.
            HoleArtikel(id);
        }
    }
}
