/*
 * Edits or creates a price list with a name, a note, a gross or net flag and an optional
 * automation script. InitGui loads or creates the record and shows the automation checkbox only
 * for new lists. UpdateGui shows the script button only while automation is checked. The script is
 * edited in the Script window and kept in daten until OK saves it.
 */
using Dapper;
using Npgsql;
using System.Windows;
using System.Windows.Controls;
using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.Fenster.Preislisten
{
    /// <summary>
    /// Interaktionslogik für Bearbeiten.xaml
    /// </summary>
    public partial class Bearbeiten : FensterMitHilfe
    {
        /// <summary>
        /// The price list shared by InitGui, Button_Ok_Click and ButtonScript_Click.
        /// </summary>
        Preisliste daten;

        public Bearbeiten(long id)
        {
            Handbuch = "benutzer";
            HilfeDatei = "st-preislisten#bearbeiten";
            InitializeComponent();
            name.Focus();
            InitGui(id);
        }

        private void InitGui(long id)
        {

            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();


                if (id > 0)
                {
                    daten = c.Get<Preisliste>(id);
                }
                else
                {
                    daten = new Preisliste();
                }
                name.Text = daten.Name;
                bemerkung.Text = daten.Bemerkung;
                // The flags are stored as integers, where 1 means set. Net is checked exactly when
                // gross is not, so one of the two radio buttons is always checked.
                hat_automatik.IsChecked = daten.HatAutomatik == 1;
                radioButton_brutto.IsChecked = daten.IstBrutto == 1;
                radioButton_netto.IsChecked = radioButton_brutto.IsChecked != true;

                if (id > 0)
                {
                    id_preisliste.Content = "Preislisten-Id: " + id;
                }
                // For an existing list the automation checkbox is hidden, so it can no longer be
                // changed. UpdateGui then sets the script button from its current state.
                if (id > 0)
                {
                    hat_automatik.Visibility = Visibility.Hidden;
                    if (hat_automatik.IsChecked==false)
                    {
                        button_script.Visibility = Visibility.Hidden;
                    }
                }
                UpdateGui();
            }
        }

        /// <summary>
        /// The script button is visible only while the automation checkbox is checked.
        /// </summary>
        private void UpdateGui()
        {
            if (hat_automatik.IsChecked == true)
            {
                button_script.Visibility = Visibility.Visible;
            }
            else
            {
                button_script.Visibility = Visibility.Hidden;
            }
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            using (NpgsqlConnection c = new NpgsqlConnection(DB.ConnectionString))
            {
                c.Open();

                daten.Name = name.Text;
                daten.Bemerkung = bemerkung.Text;
                // The checkbox and radio button states are turned back into 1 or 0.
                daten.HatAutomatik = hat_automatik.IsChecked == true ? 1 : 0;
                daten.IstBrutto = radioButton_brutto.IsChecked == true ? 1 : 0;

                // A list whose import identifier is "master" may not have automation. The checkbox
                // is cleared and the button refreshed, and nothing is saved.
                if (daten.HatAutomatik == 1 && daten.ImportKennung == "master")
                {
                    MessageBox.Show("Vom System verwaltete Preislisten können nicht gleichzeitig eine Automatik besitzen.\n\nBitte erstellen Sie eine neue Preisliste und leiten diese von dieser Preisliste ab.", "Automatik nicht möglich", MessageBoxButton.OK, MessageBoxImage.Hand);
                    hat_automatik.IsChecked = false;
                    UpdateGui();
                    return;
                }


                if (string.IsNullOrWhiteSpace(daten.Name))
                {
                    MessageBox.Show("Bitte geben Sie einen Namen ein.", "Name benötigt", MessageBoxButton.OK, MessageBoxImage.Hand);
                    name.Focus();
                    return;
                }

                // Name must be unique among other lists.
                if (c.RecordCount<Preisliste>("Where name = @name and id != @id", new { name = daten.Name, id = daten.Id }) > 0)
                {
                    MessageBox.Show("Eine Preisliste mit diesem Namen existiert bereits.\n\nBitte ändern Sie den Namen entsprechend ab.", "Preisliste bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Hand);
                    name.Focus();
                    return;
                }

                // Without automation the script is emptied before saving, so a script edited
                // earlier in this window is dropped.
                if(daten.HatAutomatik!=1)
                {
                    daten.Script = "";
                }

                if (daten.Id > 0)
                {
                    c.Update<Preisliste>(daten);
                }
                else
                {
                    c.Insert<Preisliste>(daten);
                }
                Close();
            }
        }

        /// <summary>
        /// Refreshes the script button each time this control is clicked.
        /// </summary>
        private void Virtuell_Click(object sender, RoutedEventArgs e)
        {
            UpdateGui();
        }

        /// <summary>
        /// The editor gets the current script. Its text replaces daten.Script only when the editor
        /// reports ResultOk, and it reaches the database only on a later OK.
        /// </summary>
        private void ButtonScript_Click(object sender, RoutedEventArgs e)
        {

            Script script = new Script(daten.Script);
            script.ShowDialog();

            if (script.ResultOk)
            {
                daten.Script = script.script.Text;
            }

        }
    }
}
