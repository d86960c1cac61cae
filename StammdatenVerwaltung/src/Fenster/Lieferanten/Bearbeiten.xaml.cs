/*
 * Lets the user create or edit one supplier record with a name, an optional identifier, a note and
 * a required main brand. InitGui either loads the record by id or creates a new one, then fills
 * the controls and the brand list. Button_Ok_Click copies the control values back into that same
 * record and validates them in a fixed order. The first failing check shows a message and leaves
 * the window open. Once every check passes, the record is updated or inserted and the window
 * closes.
 */
using Dapper;
using Npgsql;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.Fenster.Lieferanten
{
    /// <summary>
    /// Interaktionslogik für Bearbeiten.xaml
    /// </summary>
    public partial class Bearbeiten : FensterMitHilfe
    {

        /// <summary>
        /// The record shared by InitGui and Button_Ok_Click; its Id decides whether saving updates
        /// or inserts.
        /// </summary>
        Lieferant daten;

        public Bearbeiten(long id)
        {
            Handbuch = "benutzer";
            HilfeDatei = "st-lieferanten#bearbeiten";
            InitializeComponent();
            name.Focus();
            InitGui(id);
        }

        private void InitGui(long id)
        {

            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();

                // A positive id loads the stored supplier; any other value starts a new, unsaved
                // record.
                if (id > 0)
                {
                    daten = c.Get<Lieferant>(id);
                }
                else
                {
                    daten = new Lieferant();
                }
                name.Text = daten.Name;
                kennung.Text = daten.Kennung;
                bemerkung.Text = daten.Bemerkung;
                hauptmarke.DisplayMemberPath = "Name";
                hauptmarke.SelectedValuePath = "Id";
                // The brands must be in the list before SelectedValue is set, because WPF can only
                // select a value that matches an item's Id; a null HauptmarkeId selects nothing.
                FuelleMarken();
                hauptmarke.SelectedValue = daten.HauptmarkeId;
                y42Tools.GUI.MakeComboBoxSearchable(hauptmarke);
            }
        }

        /// <summary>
        /// Opens its own connection, separate from the one InitGui holds, and clears the items
        /// first so that repeated calls do not add brands twice.
        /// </summary>
        void FuelleMarken()
        {
            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();

                IEnumerable<Marke> list = c.GetList<Marke>();
                hauptmarke.Items.Clear();
                foreach (Marke zeile in list)
                {
                    hauptmarke.Items.Add(zeile);
                }
                return;
            }
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();

                daten.Name = name.Text;
                daten.Kennung = kennung.Text;
                daten.Bemerkung = bemerkung.Text;
                // SelectedIndex -1 means no brand was chosen; otherwise SelectedValue is the Id of
                // the chosen brand, through SelectedValuePath.
                if (hauptmarke.SelectedIndex == -1)
                {
                    daten.HauptmarkeId = null;
                }
                else
                {
                    daten.HauptmarkeId = (long)hauptmarke.SelectedValue;
                }

                // The checks run in order: name, brand, unique name, unique identifier. The
                // control values are already in daten, so they stay there even when a check fails.
                if (string.IsNullOrWhiteSpace(daten.Name))
                {
                    MessageBox.Show("Bitte geben Sie einen Namen ein.", "Name benötigt", MessageBoxButton.OK, MessageBoxImage.Hand);
                    name.Focus();
                    return;
                }
                if (daten.HauptmarkeId == null)
                {
                    MessageBox.Show("Bitte wählen Sie die vom Lieferanten gelieferte Hauptmarke aus.", "Hauptmarke benötigt", MessageBoxButton.OK, MessageBoxImage.Hand);
                    hauptmarke.Focus();
                    return;
                }

                // Name must be unique among other suppliers.
                if (c.RecordCount<Lieferant>("Where name = @name and id != @id", new { name = daten.Name, id = daten.Id }) > 0)
                {
                    MessageBox.Show("Ein Lieferant mit diesem Namen existiert bereits.\n\nBitte ändern Sie den Namen entsprechend ab.", "Lieferant bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Hand);
                    name.Focus();
                    return;
                }
                // The identifier is optional, so it is only checked for uniqueness when it is
                // filled; any number of suppliers may leave it blank.
                if (!string.IsNullOrWhiteSpace(daten.Kennung))
                {

                    if (c.RecordCount<Lieferant>("Where kennung = @kennung and id != @id", new { kennung = daten.Kennung, id = daten.Id }) > 0)
                    {
                        MessageBox.Show("Ein Lieferant mit dieser Kennung existiert bereits.\n\nBitte ändern Sie die Kennung entsprechend ab.", "Lieferant bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Hand);
                        kennung.Focus();
                        return;
                    }
                }

                // A record loaded with a positive id is updated; a new one is inserted.
                if (daten.Id > 0)
                {
                    c.Update<Lieferant>(daten);
                }
                else
                {
                    c.Insert<Lieferant>(daten);
                }
                Close();
            }
        }
    }
}
