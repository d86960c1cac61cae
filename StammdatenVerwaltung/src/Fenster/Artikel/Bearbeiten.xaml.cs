/*
 * Shows a WPF window that edits one article: it loads the article, its master and its variants
 * from PostgreSQL, fills the form tabs and two grids, and writes the form values back on OK.
 * InitGui does all loading and is called again whenever another variant is opened, so it rebuilds
 * every control from the database. The fields daten, master and varianten are shared by all
 * handlers, and Button_Ok_Click saves only daten. UpdateGui recomputes the window title, the tab
 * button highlighting, the grid navigation buttons and the help file, and it runs after every
 * load, selection change, sort and tab switch.
 */
using Dapper;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using y42Tools;
using y42Tools.Models.Std;
using static Dapper.SimpleCRUD;

namespace StammdatenVerwaltung.Fenster.Artikel
{
    using Artikel = y42Tools.Models.Std.Artikel;

    public partial class Bearbeiten : FensterMitHilfe
    {

        /// <summary>
        /// The article being edited; it is inserted when its Id is 0 and updated otherwise.
        /// </summary>
        private Artikel daten;
        /// <summary>
        /// Null unless the edited article is a variant; it is also the first entry of the variant
        /// list when it is set.
        /// </summary>
        private Artikel master;
        /// <summary>
        /// The variants of the master, or of this article when it is a master; their Varianten text
        /// is overwritten for display and never saved.
        /// </summary>
        private IEnumerable<Artikel> varianten;


        public Bearbeiten(long id) : base()
        {
            // Must run first so that the named controls exist before the style and handlers below
            // touch them.
            InitializeComponent();

            // The general help file is replaced by a tab-specific one as soon as UpdateGui runs.
            Handbuch = "benutzer";
            HilfeDatei = "st-artikel-bearbeiten";

            // A container style that collapses every tab header, so the tabs can only be switched
            // through the side buttons, which set SelectedIndex from their Tag.
            Style style = new Style();

            style.Setters.Add(new Setter(VisibilityProperty, Visibility.Collapsed));
            tabControl.ItemContainerStyle = style;


            // Attached before InitGui, so filling the name during loading already triggers
            // UpdateGui and sets the title.
            bezeichnung.TextChanged += Bezeichnung_TextChanged;

            InitGui(id);
        }

        /// <summary>
        /// Loads the article with the given id, or a blank one for id 0, and refills every control;
        /// calling it again discards any unsaved edits in the form.
        /// </summary>
        private void InitGui(long id)
        {

            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();

                // existierenden Artikel laden
                if (id > 0)
                    daten = conn.Get<Artikel>(id);
                else
                    daten = new Artikel();
            }

            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                // Master-Artikel laden
                conn.Open();
                // VarianteVonId points at the master, so master stays null for an article that is
                // not a variant. The variant list is queried with the master's id, which for a
                // master article is its own id.
                master = conn.Get<Artikel>(daten.VarianteVonId);
                // alle Varianten laden
                varianten = conn.GetList<Artikel>("where variante_von_id = @id", new { id = daten.VarianteVonId ?? daten.Id });
            }

            // gibt es einen Master oder eine Variante? dann Hinweis anzeigen
            if (master != null || varianten.AsList().Count > 0)
            {
                // The hint appears when there is a master or at least one variant.
                hinweis_varianten.Visibility = Visibility.Visible;
                // Without a master but with variants, the edited article is itself the master.
                if (master == null)
                {
                    label_varianten.Content = "Dies ist ein Master-Artikel, der verschiedene Varianten besitzt.";
                    label_varianten_2.Content = label_varianten.Content;
                }
                else
                {
                    label_varianten.Content = "Dies ist eine Variante eines Master-Artikels.";
                    label_varianten_2.Content = label_varianten.Content;
                }
                // The variant tab button appears only when there is a master or variant; otherwise
                // it is Hidden rather than Collapsed, so it keeps its place in the layout.
                B_V.Visibility = Visibility.Visible;
            }
            else
            {
                hinweis_varianten.Visibility = Visibility.Collapsed;
                B_V.Visibility = Visibility.Hidden;
            }


            // Tab "Allgemein" initialisieren
            hinzugefuegt.Content = daten.ErstelltAm.ToString("dd.MM.yyyy - HH:mm:ss");
            // Both timestamps are read-only labels and are never copied back on save.
            letzteAenderung.Content = daten.GeaendertAm.ToString("dd.MM.yyyy - HH:mm:ss");

            // The display and value paths are set before filling, and SelectedValue is set
            // afterwards, so that a matching Marke item exists to select.
            marke.DisplayMemberPath = "Name";
            marke.SelectedValuePath = "Id";
            FuelleMarken();
            marke.SelectedValue = daten.MarkeId;
            GUI.MakeComboBoxSearchable(marke);

            artikelnummer.Text = daten.Artikelnummer;
            artikelnummer_hersteller.Text = daten.ArtikelnummerHersteller;
            gtin.Text = daten.Gtin;
            bezeichnung.Text = daten.Bezeichnung;
            zusatz.Text = daten.Zusatz;
            langtext.Text = daten.Langtext;
            warnhinweis.Text = daten.Warnhinweis;
            // A null weight is shown as 0.
            gewicht.Value = daten.Gewicht ?? default(decimal);
            artikelgruppe.Text = daten.ArtikelgruppeKennung;

            // This editable field holds the article's own variant value, while the label below
            // shows the master's value.
            text_varianten_wert.Text = daten.Varianten;

            if (master != null)
            {
                label_varianten_wert.Visibility = Visibility.Visible;
                // Read here, before the list below overwrites master.Varianten with
                // "Master-Artikel".
                label_varianten_wert.Content = master.Varianten;
            }
            else
                label_varianten_wert.Visibility = Visibility.Collapsed;

            info1.Text = daten.Info_1;
            info2.Text = daten.Info_2;
            info3.Text = daten.Info_3;
            info4.Text = daten.Info_4;
            info5.Text = daten.Info_5;
            info6.Text = daten.Info_6;
            info7.Text = daten.Info_7;
            info8.Text = daten.Info_8;
            info9.Text = daten.Info_9;
            info10.Text = daten.Info_10;


            // Bestellung/Verkauf
            mindestbestand.Value = daten.Mindestbestand;
            verkaufseinheit.Value = daten.Verkaufseinheit;
            verpackungseinheit.Value = daten.Verpackungseinheit;
            // Only the stored value 1 gives a ticked box; any other number shows unticked.
            rabattfaehig.IsChecked = (daten.Rabattfaehig == 1);
            bonusfaehig.IsChecked = (daten.Bonusfaehig == 1);

            // Buchhaltung
            preiseinheit.Value = daten.Preiseinheit;
            steuersatz.Value = daten.SteuersatzKennung;

            // Grundpreise
            artikelmenge.Value = daten.GrundpreisMenge ?? default(decimal);
            // A null reference quantity is shown as 0, and on save 0 is written back as null.
            bezugsmenge.Value = daten.GrundpreisBezugMenge ?? default(long);
            bezugseinheit.Text = daten.GrundpreisBezugEinheit;

            // Lager und Preislsiten initialisieren
            HoleLagerbestaende();
            HolePreislisten();


            // Masterartikel / Varianten
            if (master != null)
                label_varianten_wert_2.Content = master.Varianten;
            else
                label_varianten_wert_2.Content = daten.Varianten;

            // Cleared because InitGui also runs when switching variants, which would otherwise
            // append the list twice.
            listBox_varianten.Items.Clear();
            // The list shows the Varianten property, which the loop below rewrites into display
            // text, for example "Variante: rot (aktuell angezeigt)" for the entry whose Id equals
            // daten.Id.
            listBox_varianten.DisplayMemberPath = "Varianten";
            listBox_varianten.SelectedValuePath = "Id";
            if (master != null)
            {
                // Safe to overwrite only because master.Varianten was already copied into the
                // labels above.
                master.Varianten = "Master-Artikel";
                listBox_varianten.Items.Add(master);
            }
            foreach (Artikel v in varianten)
            {
                v.Varianten = $"Variante: {v.Varianten}";
                // Marks the entry that is open; for a master article no entry matches, because the
                // query returns only its variants.
                if (v.Id == daten.Id)
                    v.Varianten += " (aktuell angezeigt)";

                listBox_varianten.Items.Add(v);
            }

            // Preselects the first entry, which is the master when there is one.
            if (listBox_varianten.Items.Count > 0)
                listBox_varianten.SelectedIndex = 0;


            // erste Seite zur Anzeige bringen
            tabControl.SelectedIndex = 0;

            // Runs last so the title and buttons reflect the newly selected tab and grids.
            UpdateGui();
        }


        /// <summary>
        /// Replaces the brand list with all brands from the database.
        /// </summary>
        private void FuelleMarken()
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();

                IEnumerable<Marke> marken = conn.GetList<Marke>();
                marke.Items.Clear();
                foreach (var m in marken)
                    marke.Items.Add(m);
            }
        }

        /// <summary>
        /// Reloads the stock grid while keeping the user's sort order, and then selects the row
        /// whose warehouse id equals id; with the default of 0 it selects a row only if one has id
        /// 0.
        /// </summary>
        private void HoleLagerbestaende(int id = 0)
        {
            string sortierung = "";
            if (dataGrid_Lager.ItemsSource != null)
            {
                // ItemsSource is only ever set to a DataView by this method, so the cast holds
                // after the first load.
                sortierung = (dataGrid_Lager.ItemsSource as DataView).Sort;
            }

            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();

                DataTable dtbResult = new DataTable();
                // The filter on id_artikel sits in the join, so warehouses with no row for this
                // article stay in the list with an empty stock.
                string query = "select l.id, l.name, l.hat_automatik," +
                        " '' as automatikicon_source, " +
                        " r.bestand " +
                        "  from " +
                        "   (std.lager l left join std.artikel_lager_r r on l.id = r.id_lager and r.id_artikel = @ida) ";
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    // The same article id is used for every warehouse row in the join.
                    cmd.Parameters.AddWithValue("ida", daten.Id);

                    NpgsqlDataAdapter dta = new NpgsqlDataAdapter(cmd);
                    dta.Fill(dtbResult);
                }

                foreach (DataRow row in dtbResult.Rows)
                {
                    // Each row gets an icon path in the placeholder column: 0 selects the delete
                    // icon and any other value selects the checkmark.
                    if (Convert.ToInt32(row["hat_automatik"]) == 0)
                        row["automatikicon_source"] = "/Stammdatenverwaltung;component/Resources/icons8_Delete_16px.png";
                    else
                        row["automatikicon_source"] = "/Stammdatenverwaltung;component/Resources/icons8_Checkmark_16px.png";

                }

                dataGrid_Lager.ItemsSource = dtbResult.DefaultView;
            }

            // Reapplies the sort that was read before ItemsSource was replaced.
            GUI.SortDataGrid(dataGrid_Lager, sortierung);

            foreach (object current in dataGrid_Lager.Items)
            {
                // Ids are compared as strings, because the column value is an object from the
                // DataTable.
                if ((current as DataRowView).Row["id"].ToString() == id.ToString())
                {
                    dataGrid_Lager.SelectedItem = current;
                    dataGrid_Lager.Focus();
                    break;
                }
            }

            // Refreshes the navigation buttons for the new selection.
            UpdateGui();
        }

        /// <summary>
        /// Works like HoleLagerbestaende for price lists, but the query can return several rows per
        /// list, one per quantity tier, sorted by name and quantity.
        /// </summary>
        private void HolePreislisten(int id = 0)
        {
            string sortierung = "";
            if (dataGrid_Preislisten.ItemsSource != null)
            {
                sortierung = (dataGrid_Preislisten.ItemsSource as DataView).Sort;
            }

            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();

                DataTable dtbResult = new DataTable();
                // A price list without a price for this article still appears once, with empty
                // quantity and prices.
                string query = "select p.id, p.name, p.hat_automatik," +
                        " '' as automatikicon_source, " +
                        " r.anzahl, r.preis, r.referenzpreis " +
                        "  from " +
                        "   (std.preislisten p left join std.artikel_preislisten_r r on p.id = r.id_preisliste and r.id_artikel = @ida) " +
                        "order by p.name, r.anzahl";
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("ida", daten.Id);

                    NpgsqlDataAdapter dta = new NpgsqlDataAdapter(cmd);
                    dta.Fill(dtbResult);
                }

                foreach (DataRow row in dtbResult.Rows)
                {
                    if (Convert.ToInt32(row["hat_automatik"]) == 0)
                        row["automatikicon_source"] = "/Stammdatenverwaltung;component/Resources/icons8_Delete_16px.png";
                    else
                        row["automatikicon_source"] = "/Stammdatenverwaltung;component/Resources/icons8_Checkmark_16px.png";

                }

                dataGrid_Preislisten.ItemsSource = dtbResult.DefaultView;
            }

            GUI.SortDataGrid(dataGrid_Preislisten, sortierung);

            foreach (object current in dataGrid_Preislisten.Items)
            {
                // Because a price list id can repeat across its quantity rows, the first row with
                // that id is selected.
                if ((current as DataRowView).Row["id"].ToString() == id.ToString())
                {
                    dataGrid_Preislisten.SelectedItem = current;
                    dataGrid_Preislisten.Focus();
                    break;
                }
            }

            UpdateGui();
        }

        /// <summary>
        /// Has no side effects beyond the UI, so the many callers can run it as often as they like.
        /// </summary>
        private void UpdateGui()
        {

            if (String.IsNullOrWhiteSpace(bezeichnung.Text))
                Title = "Artikel bearbeiten";
            else
                Title = bezeichnung.Text;

            // Each button's bold state mirrors the selected tab index, and B_V stands for index 7.
            B_0.FontWeight = (tabControl.SelectedIndex == 0 ? FontWeights.Bold : FontWeights.Normal);
            B_1.FontWeight = (tabControl.SelectedIndex == 1 ? FontWeights.Bold : FontWeights.Normal);
            B_2.FontWeight = (tabControl.SelectedIndex == 2 ? FontWeights.Bold : FontWeights.Normal);
            B_3.FontWeight = (tabControl.SelectedIndex == 3 ? FontWeights.Bold : FontWeights.Normal);
            B_4.FontWeight = (tabControl.SelectedIndex == 4 ? FontWeights.Bold : FontWeights.Normal);
            B_5.FontWeight = (tabControl.SelectedIndex == 5 ? FontWeights.Bold : FontWeights.Normal);
            B_6.FontWeight = (tabControl.SelectedIndex == 6 ? FontWeights.Bold : FontWeights.Normal);
            B_V.FontWeight = (tabControl.SelectedIndex == 7 ? FontWeights.Bold : FontWeights.Normal);

            // With no selection SelectedIndex is -1, so "first" stays enabled; for an empty grid,
            // Count - 1 is -1 and equals SelectedIndex, so "last" is disabled.
            GUI.AktiviereButton(nav_lg_anfang, (dataGrid_Lager.SelectedIndex != 0));
            // Back follows first and forward follows last: with 5 rows and index 4 selected, last
            // and forward are off, and with index 0 selected, first and back are off.
            GUI.AktiviereButton(nav_lg_zurueck, (nav_lg_anfang.IsEnabled));
            GUI.AktiviereButton(nav_lg_ende, dataGrid_Lager.SelectedIndex != dataGrid_Lager.Items.Count - 1);
            GUI.AktiviereButton(nav_lg_vor, (nav_lg_ende.IsEnabled));

            GUI.AktiviereButton(nav_pl_anfang, (dataGrid_Preislisten.SelectedIndex != 0));
            GUI.AktiviereButton(nav_pl_zurueck, (nav_pl_anfang.IsEnabled));
            GUI.AktiviereButton(nav_pl_ende, dataGrid_Preislisten.SelectedIndex != dataGrid_Preislisten.Items.Count - 1);
            GUI.AktiviereButton(nav_pl_vor, (nav_pl_ende.IsEnabled));

            // Hilfedatei
            switch (tabControl.SelectedIndex)
            {
                // Each tab index has its own help file, and any other index falls back to the
                // general one.
                case 0: HilfeDatei = "st-artikel-bearbeiten-a"; break;
                case 1: HilfeDatei = "st-artikel-bearbeiten-z"; break;
                case 2: HilfeDatei = "st-artikel-bearbeiten-i"; break;
                case 3: HilfeDatei = "st-artikel-bearbeiten-b"; break;
                case 4: HilfeDatei = "st-artikel-bearbeiten-p"; break;
                case 5: HilfeDatei = "st-artikel-bearbeiten-l"; break;
                case 6: HilfeDatei = "st-artikel-bearbeiten-pl"; break;
                case 7: HilfeDatei = "st-artikel-bearbeiten-v"; break;
                default: HilfeDatei = "st-artikel-bearbeiten"; break;
            }
        }

        #region Events

        /// <summary>
        /// The duplicate check runs before the form values are copied, so it tests the article
        /// number as typed.
        /// </summary>
        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            // The query excludes the article's own id, so saving an existing article unchanged
            // does not count itself as a duplicate.
            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                if (conn.RecordCount<Artikel>("Where artikelnummer = @nummer and id != @id",
                                        new { nummer = artikelnummer.Text, id = daten.Id }) > 0)
                {
                    MessageBox.Show("Es existiert bereits ein Artikel mit dieser Artikelnummer." +
                                     "\n\nBitte ändern Sie die Artikelnummer entsprechend ab.",
                                     "Artikelnummer bereits vorhanden",
                                     MessageBoxButton.OK, MessageBoxImage.Error);

                    artikelnummer.Focus();
                    // Returns before any form values are copied, so daten stays unchanged when the
                    // check fails.
                    return;
                }
            }


            // SelectedValue is the brand Id, and an empty selection clears the brand.
            if (marke.SelectedValue != null)
                daten.MarkeId = (long)marke.SelectedValue;
            else
                daten.MarkeId = null;

            daten.Artikelnummer = artikelnummer.Text;
            daten.ArtikelnummerHersteller = artikelnummer_hersteller.Text;
            daten.Gtin = gtin.Text;
            daten.Bezeichnung = bezeichnung.Text;
            daten.Zusatz = zusatz.Text;
            daten.Langtext = langtext.Text;
            daten.Warnhinweis = warnhinweis.Text;
            daten.Gewicht = gewicht.Value;
            daten.ArtikelgruppeKennung = artikelgruppe.Text;

            // Varianten
            daten.Varianten = text_varianten_wert.Text;

            // Freies Infofeld
            daten.Info_1 = info1.Text;
            daten.Info_2 = info2.Text;
            daten.Info_3 = info3.Text;
            daten.Info_4 = info4.Text;
            daten.Info_5 = info5.Text;
            daten.Info_6 = info6.Text;
            daten.Info_7 = info7.Text;
            daten.Info_8 = info8.Text;
            daten.Info_9 = info9.Text;
            daten.Info_10 = info10.Text;

            //Bestellung/Verkauf
            daten.Mindestbestand = mindestbestand.Value;
            daten.Verkaufseinheit = verkaufseinheit.Value;
            daten.Verpackungseinheit = verpackungseinheit.Value;
            daten.Rabattfaehig = rabattfaehig.IsChecked.Value ? 1 : 0;
            daten.Bonusfaehig = bonusfaehig.IsChecked.Value ? 1 : 0;

            // Finanzen
            daten.Preiseinheit = preiseinheit.Value;
            // The tax rate key is stored as an int.
            daten.SteuersatzKennung = (int)steuersatz.Value;

            // Grundpreise
            daten.GrundpreisMenge = artikelmenge.Value;
            // Reset to null first, so a reference quantity of 0 is stored as null, while 100 would
            // be stored as 100.
            daten.GrundpreisBezugMenge = null;
            if (bezugsmenge.Value != 0)
                daten.GrundpreisBezugMenge = Convert.ToInt32(bezugsmenge.Value);
            daten.GrundpreisBezugEinheit = bezugseinheit.Text;

            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                // An article opened with id 0 is new and is inserted; a loaded one is updated.
                if (daten.Id > 0)
                    conn.Update(daten);
                else
                    conn.Insert(daten);
            }

            // Only the article row is written; stock and price list rows are not changed here.
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag holds the tab index it opens.
            tabControl.SelectedIndex = Convert.ToInt16((sender as Button).Tag);
            UpdateGui();
        }


        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Delegates hiding the toolbar overflow to the shared GUI helper whenever the toolbar
            // is resized.
            GUI.VersteckeToolbarOverflow(sender as ToolBar);
        }

        /* Lager */

        private void DataGrid_Lager_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the navigation buttons in step with the selected stock row.
            UpdateGui();
        }

        private void DataGrid_Lager_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The Sorting event fires before the rows are reordered, so UpdateGui is deferred
            // until afterwards to see the new index of the selected row.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateGui();
            }));
        }



        private void Nav_lg_anfang_Click(object sender, RoutedEventArgs e)
        {
            // Changing SelectedIndex raises SelectionChanged, which refreshes the buttons.
            dataGrid_Lager.SelectedIndex = 0;
        }

        private void Nav_lg_vor_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the last row.
            if (dataGrid_Lager.Items.Count - 1 > dataGrid_Lager.SelectedIndex)
                dataGrid_Lager.SelectedIndex++;
        }

        private void Nav_lg_zurueck_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the first row.
            if (dataGrid_Lager.SelectedIndex > 0)
                dataGrid_Lager.SelectedIndex--;
        }

        private void Nav_lg_ende_Click(object sender, RoutedEventArgs e)
        {
            // On an empty grid this sets -1, which means no selection.
            dataGrid_Lager.SelectedIndex = dataGrid_Lager.Items.Count - 1;
        }

        private void Nav_lg_reload_Click(object sender, RoutedEventArgs e)
        {
            // Remembers the selected warehouse id, or 0 when nothing is selected, so the reload
            // can select the same row again.
            int id = (dataGrid_Lager.SelectedItem == null) ? 0 : Convert.ToInt32((dataGrid_Lager.SelectedItem as DataRowView).Row["id"]);
            HoleLagerbestaende(id);
        }


        /* Preislisten */
        private void DataGrid_Preislisten_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the navigation buttons in step with the selected price row.
            UpdateGui();
        }

        private void DataGrid_Preislisten_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Deferred for the same reason as the stock grid sort.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateGui();
            }));
        }

        private void Nav_pl_anfang_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the buttons through SelectionChanged.
            dataGrid_Preislisten.SelectedIndex = 0;
        }

        private void Nav_pl_vor_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the last row.
            if (dataGrid_Preislisten.Items.Count - 1 > dataGrid_Preislisten.SelectedIndex)
                dataGrid_Preislisten.SelectedIndex++;
        }

        private void Nav_pl_zurueck_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the first row.
            if (dataGrid_Preislisten.SelectedIndex > 0)
                dataGrid_Preislisten.SelectedIndex--;
        }

        private void Nav_pl_ende_Click(object sender, RoutedEventArgs e)
        {
            // On an empty grid this sets -1, which means no selection.
            dataGrid_Preislisten.SelectedIndex = dataGrid_Preislisten.Items.Count - 1;
        }

        private void Nav_pl_reload_Click(object sender, RoutedEventArgs e)
        {
            // Remembers the selected price list id so the reload can select its first row again.
            int id = (dataGrid_Preislisten.SelectedItem == null) ? 0 : Convert.ToInt32((dataGrid_Preislisten.SelectedItem as DataRowView).Row["id"]);
            HolePreislisten(id);
        }

        private void Button_Varianten_Click(object sender, RoutedEventArgs e)
        {
            // Opens the chosen master or variant in this same window and discards unsaved edits.
            if (listBox_varianten.SelectedValue != null)
                InitGui((long)listBox_varianten.SelectedValue);
        }

        private void ListBox_varianten_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking works the same way as the button.
            if (listBox_varianten.SelectedValue != null)
                InitGui((long)listBox_varianten.SelectedValue);
        }

        private void Bezeichnung_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Updates the window title as the name is typed.
            UpdateGui();
        }

        #endregion

    }
}
