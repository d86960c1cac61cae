/*
 * Editing window for one warehouse record. The constructor loads the record by id or creates a new
 * one, then fills the name, remark and automatic checkbox, and UpdateGui shows the script button
 * only while that checkbox is checked. The OK handler copies the fields back into daten. It stops
 * on automatic combined with import marker "master", on a blank name, or on a name another id
 * already uses; otherwise it updates or inserts and closes. The script dialog changes daten.Script
 * in memory only, so a new script is stored only by a later OK.
 */
using System.Windows;

using Dapper;
using Npgsql;

using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.Fenster.Lager
{
    public partial class Bearbeiten : FensterMitHilfe
    {
        /// <summary>
        /// Record shared by all handlers: ButtonScript_Click writes its Script and Button_Ok_Click
        /// saves it.
        /// </summary>
        private y42Tools.Models.Std.Lager daten { get; set; }

        public Bearbeiten(long id) : base()
        {
            Handbuch = "benutzer";
            HilfeDatei = "st-lager#bearbeiten";
            InitializeComponent();

            name.Focus();
            InitGui(id);
        }

        private void InitGui(long id)
        {
            
            // An id above zero loads an existing row; zero or less starts a new Lager whose Id
            // stays 0 until Insert.
            if (id > 0)
            {
                using (var cn = new NpgsqlConnection(DB.ConnectionString))
                {
                    cn.Open();
                    daten = cn.Get<y42Tools.Models.Std.Lager>(id);
                }
            }
            else
            {
                daten = new y42Tools.Models.Std.Lager();
            }       

            name.Text = daten.Name;
            bemerkung.Text = daten.Bemerkung;
            hat_automatik.IsChecked = daten.HatAutomatik == 1;

            if (id > 0) id_lager.Content = "Lager-Id: " + id.ToString();

            // Nicht bei neuem Lager..
            if (id > 0)
            {
                // For existing records the flag cannot be changed here; its loaded value still
                // decides the script button.
                hat_automatik.Visibility = Visibility.Hidden;
                // Wenn das Lager NICHT virtuell ist
                // dann blendet er das Script aus.
                if (hat_automatik.IsChecked==false)
                {
                    button_script.Visibility = Visibility.Hidden;
                }
            }

            // For a new record HatAutomatik defaults to 0, so the button starts hidden until the
            // box is ticked.
            UpdateGui();
        }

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
            using (var cn = new NpgsqlConnection(DB.ConnectionString))
            {
                cn.Open();
                // ans Objekt übermitteln.
                daten.Name = name.Text;
                daten.Bemerkung = bemerkung.Text;
                // A null IsChecked counts as unchecked and gives 0.
                daten.HatAutomatik = hat_automatik.IsChecked == true ? 1 : 0;
                
                if (daten.HatAutomatik==1 && daten.ImportKennung=="master")
                {
                    MessageBox.Show("Vom System verwaltete Lager können nicht gleichzeitig eine Automatik besitzen.\n\nBitte erstellen Sie ein neues Lager und leiten dieses von diesem Lager ab.",
                        "Automatik nicht möglich",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Only the checkbox is reset; daten.HatAutomatik stays 1 until the next OK
                    // recomputes it.
                    hat_automatik.IsChecked = false;
                    UpdateGui();
                    return;
                }

                if (string.IsNullOrWhiteSpace(daten.Name))
                {
                    MessageBox.Show("Bitte geben Sie einen Namen ein.",
                                    "Name benötigt", MessageBoxButton.OK, MessageBoxImage.Hand);
                    name.Focus();
                    return;
                }

                // Nur den Datensatz mit dieser Id kann es bereits geben!
                var ct = cn.RecordCount<y42Tools.Models.Std.Lager>("Where name = @name and id != @id", new { name=daten.Name, id=daten.Id });

                // Own id is excluded so an unchanged name passes; renaming record 5 to a name held
                // by record 3 gives ct 1 and blocks saving.
                if (ct > 0)
                {
                    MessageBox.Show("Ein Lager mit diesem Namen existiert bereits.\n\nBitte ändern Sie den Namen entsprechend ab.",
                                "Lager bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Hand);
                    name.Focus();
                    return;
                }             
                
                // A positive Id means the row came from the database and is updated; otherwise a
                // new row is inserted.
                if (daten.Id>0)
                {
                    cn.Update(daten);
                }
                else
                {
                    cn.Insert(daten);
                }

                this.Close();
            }
        }       

        private void Virtuell_Click(object sender, RoutedEventArgs e)
        {
            UpdateGui();
        }

        /// <summary>
        /// Gibt die Befehle (Script ) wieder.
        /// </summary>
        private void ButtonScript_Click(object sender, RoutedEventArgs e)
        {
            var fs = new Script(daten.Script);
            fs.ShowDialog();

            // Cancelling the dialog keeps the previous script.
            if (fs.ResultOk)
            {
                daten.Script = fs.script.Text;
            }
        }
    }
}
