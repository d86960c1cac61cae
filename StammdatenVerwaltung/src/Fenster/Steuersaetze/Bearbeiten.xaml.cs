/*
 * Edits or creates a tax rate with an integer identifier, a valid-from date and a rate. InitGui
 * loads the rate or creates one with defaults, and Button_Ok_Click writes the control values back,
 * then updates or inserts without further checks.
 */
using Dapper;
using Npgsql;
using System;
using System.Windows;
using System.Windows.Controls;
using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.Fenster.Steuersaetze
{
    /// <summary>
    /// Interaktionslogik für Bearbeiten.xaml
    /// </summary>
    public partial class Bearbeiten : FensterMitHilfe
    {
        /// <summary>
        /// The rate loaded or created in InitGui; its Id decides between update and insert.
        /// </summary>
        Steuersatz daten;

        public Bearbeiten(long id)
        {
            Handbuch = "benutzer";
            HilfeDatei = "st-steuersaetze#bearbeiten";
            InitializeComponent();
            kennung.Focus();
            InitGui(id);
        }

        private void InitGui(long id)
        {

            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();


                if (id > 0)
                {
                    daten = c.Get<Steuersatz>(id);
                }
                else
                {
                    // A new rate starts valid from now, with identifier 0 and rate 0.1.
                    daten = new Steuersatz() { GueltigAb = DateTime.Now, Kennung = 0, Satz = 0.1M};
                }

                kennung.Value = daten.Kennung;
                gueltigAb.SelectedDate = daten.GueltigAb;
                steuersatz.Value = daten.Satz;
            }
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();

                // Convert.ToInt16 throws an OverflowException if the value is outside the short
                // range.
                daten.Kennung = Convert.ToInt16(kennung.Value);
                // An emptied date picker keeps the date that was loaded.
                daten.GueltigAb = gueltigAb.SelectedDate ?? daten.GueltigAb;
                daten.Satz = steuersatz.Value;

                // A positive Id updates the stored rate; otherwise the rate is inserted.
                if (daten.Id > 0)
                {
                    c.Update<Steuersatz>(daten);
                }
                else
                {
                    c.Insert<Steuersatz>(daten);
                }
                Close();
            }
        }
    }
}
