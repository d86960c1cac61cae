using System;
using System.Windows;
using System.Windows.Input;

namespace y42Tools
{
    /// <summary>
    /// Basis aller Fenster: F1 zeigt die Hilfeseite HilfeDatei aus dem Handbuch.
    /// </summary>
    public class FensterMitHilfe : Window
    {
        public String Handbuch { get; set; }

        public String HilfeDatei { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                Hilfe.ZeigeHilfe(HilfeDatei, Handbuch);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }
    }
}
