using System;
using System.Windows;

namespace y42Tools.MsgDialoge
{
    /// <summary>
    /// Alle lizenzierten Arbeitsplätze des Moduls sind gerade in Verwendung.
    /// </summary>
    public partial class KeineLizenzVorhanden : Window
    {
        public KeineLizenzVorhanden(String programm, Int32 anzahlLizenzen)
        {
            InitializeComponent();
            text.Text = "Für das Modul " + programm + " sind " + anzahlLizenzen + " Arbeitsplätze lizenziert. Sie werden alle gerade verwendet.\n\n"
                + "Sie können eine weitere Lizenz aktivieren.";
        }
    }
}
