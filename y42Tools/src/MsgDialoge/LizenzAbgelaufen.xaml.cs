/*
 * Shows the expired-license message for a module and records in ReadOnlyModus which of the two
 * buttons closed the window, so the caller can read the choice after the dialog returns.
 */
using System;
using System.Windows;

namespace y42Tools.MsgDialoge
{
    /// <summary>
    /// Die Lizenz des Moduls ist abgelaufen: nur lesend weiterarbeiten oder neu aktivieren.
    /// </summary>
    public partial class LizenzAbgelaufen : Window
    {
        /// <summary>
        /// Stays false when the window is closed any other way than by a button, which the caller
        /// cannot tell apart from choosing to activate.
        /// </summary>
        public Boolean ReadOnlyModus { get; private set; }

        public LizenzAbgelaufen(String programm)
        {
            InitializeComponent();
            text.Text = "Die Lizenz des Moduls " + programm + " ist abgelaufen.\n\n"
                + "Sie können das Modul nur lesend verwenden oder eine Lizenz neu aktivieren.";
        }

        private void Button_NurLesen_Click(object sender, RoutedEventArgs e)
        {
            ReadOnlyModus = true;
            Close();
        }

        private void Button_Aktivieren_Click(object sender, RoutedEventArgs e)
        {
            ReadOnlyModus = false;
            Close();
        }
    }
}
