/*
 * Dialog that creates one article. On construction it fills the brand combo box from the database
 * and copies the blank model's fields into the text boxes. On OK it copies the inputs back into
 * the same model, rejects an empty or whitespace designation, inserts the row and closes. InsertId
 * is set only by a successful insert, so a caller can read it after the window closes and treat
 * null as no article created.
 */
using System.Windows;
using System.Windows.Controls;

using Npgsql;

using Dapper;

using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.Fenster.Artikel
{
    public partial class Neu : y42Tools.FensterMitHilfe
    {
        /// <summary>
        /// Model instance created blank in InitGui and filled from the controls only in
        /// Button_Ok_Click; this same object is what gets inserted.
        /// </summary>
        private y42Tools.Models.Std.Artikel daten;

        /// <summary>
        /// Stays null unless Button_Ok_Click reaches the insert, for example when the window is
        /// closed some other way.
        /// </summary>
        public int? InsertId { get; private set; }

        public Neu()
        {
            Handbuch = "benutzer";
            HilfeDatei = "st-artikel-anlegen";

            InitializeComponent();

            marke.Focus();

            InitGui();
        }

        private void InitGui()
        {
            daten = new y42Tools.Models.Std.Artikel();

            artikelnummer.Text = daten.Artikelnummer;
            bezeichnung.Text = daten.Bezeichnung;

            // Items are Marke objects, so the box shows each Name while SelectedValue yields its
            // Id, which Button_Ok_Click casts to long.
            marke.DisplayMemberPath = "Name";
            marke.SelectedValuePath = "Id";

            FuelleMarken();

            // Must follow FuelleMarken, since SelectedValue can only match an item already in the
            // list.
            marke.SelectedValue = daten.MarkeId;

            y42Tools.GUI.MakeComboBoxSearchable(marke);

            UpdateGui();
        }

        
        private void FuelleMarken()
        {
            using (NpgsqlConnection con = new NpgsqlConnection(y42Tools.DB.ConnectionString))
            {
                con.Open();

                // Loads every brand row with no filter or sort, so the list keeps the order the
                // query returns.
                var datenBank = con.GetList<Marke>();

                // Clearing first means a repeated call replaces the entries instead of duplicating
                // them.
                marke.Items.Clear();

                foreach (var eintrag in datenBank)
                {
                    marke.Items.Add(eintrag);
                }
            }
        }

        private void UpdateGui()
        {
        }
       
        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            using (NpgsqlConnection con = new NpgsqlConnection(y42Tools.DB.ConnectionString))
            {
                con.Open();

                // With no brand selected, a null MarkeId is stored instead of casting.
                if (marke.SelectedValue != null)
                {
                    daten.MarkeId = (long)marke.SelectedValue;
                }
                else
                {
                    daten.MarkeId = null;
                }

                daten.Artikelnummer = artikelnummer.Text;
                daten.Bezeichnung = bezeichnung.Text;
                daten.SteuersatzKennung = 1; // Volle USt 

                // The check runs after the model is filled but before the insert, so a blank
                // designation writes nothing and the window stays open with focus on the field.
                if(string.IsNullOrWhiteSpace(daten.Bezeichnung)) 
                {
                    MessageBox.Show("Bitte geben Sie eine Artikel-Bezeichnung ein.", "Bezeichnung benötigt", MessageBoxButton.OK, MessageBoxImage.Error);
                    bezeichnung.Focus();
                    return;
                }

                // The key returned by the insert is kept in InsertId before the window closes.
                InsertId = con.Insert<y42Tools.Models.Std.Artikel>(daten);

                Close();
            }
        }
    }
}
