/*
 * Asks for an activation key, activates it on the license server together with the installation
 * id, fetches the resulting license data and saves it locally. The window closes only on success
 * and then sets LizenzAktiviert.
 */
using System;
using System.Windows;

namespace y42Tools.MsgDialoge
{
    /// <summary>
    /// Der Benutzer gibt den Aktivierungsschlüssel ein; aktiviert wird nur über den Lizenzserver.
    /// </summary>
    public partial class LizenzAktivieren : Window
    {
        /// <summary>
        /// Kept so that the handler sends the id passed to the constructor, not whatever the text
        /// box shows.
        /// </summary>
        private String kennung;

        public Boolean LizenzAktiviert { get; private set; }

        public LizenzAktivieren(String prefix, String installationskennung, String programm)
        {
            InitializeComponent();
            kennung = installationskennung;
            text.Text = "Für das Modul " + programm + " ist keine gültige Lizenz vorhanden. Bitte geben Sie Ihren Aktivierungsschlüssel ein.";
            textBox_kennung.Text = kennung;
            // The key field starts with the prefix, and the caret is placed after it, so the user
            // only types the rest.
            schluessel.Text = prefix;
            schluessel.Focus();
            schluessel.CaretIndex = schluessel.Text.Length;
        }

        private void Button_Aktivieren_Click(object sender, RoutedEventArgs e)
        {
            // A null or blank result from AktiviereLizenz counts as a failure and skips the server
            // lookup.
            String nummer = Lizenz.AktiviereLizenz(schluessel.Text.Trim(), kennung, false);
            LizenzDaten lic = String.IsNullOrWhiteSpace(nummer) ? null : Lizenz.HoleLizenzDatenVomServer(nummer);
            // On failure the window stays open so the key can be corrected, and LizenzAktiviert
            // stays false.
            if (lic == null || lic.ServerProblem)
            {
                MessageBox.Show("Die Lizenz konnte nicht aktiviert werden.\n\nBitte prüfen Sie den Aktivierungsschlüssel und die Verbindung zum Lizenzserver.",
                    "Aktivierung fehlgeschlagen", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // The data is saved only after the server returned it without ServerProblem set.
            Lizenz.SchreibeLizenz(lic);
            LizenzAktiviert = true;
            Close();
        }
    }
}
