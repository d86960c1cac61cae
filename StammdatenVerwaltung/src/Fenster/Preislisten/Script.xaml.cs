/*
 * Lets the user edit the body of a price automation method and checks that it compiles before
 * accepting it. On OK, the text is wrapped in a class with a BerechnePreis method and stub
 * helpers, then compiled with CS-Script. Compiler errors are listed with line numbers that refer
 * to the user's text. If the code compiles, the window closes and ResultOk becomes true.
 */
using CSScriptLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using y42Tools;

namespace StammdatenVerwaltung.Fenster.Preislisten
{
    /// <summary>
    /// Interaktionslogik für Script.xaml
    /// </summary>
    public partial class Script : FensterMitHilfe
    {
        /// <summary>
        /// Stays false unless the script compiled, so closing by cancelling keeps the caller's old
        /// script.
        /// </summary>
        public bool ResultOk { get; set; }

        public Script(String skript)
        {
            Handbuch = "admin";
            HilfeDatei = "preislisten-skript";
            InitializeComponent();
            script.Text = skript;
            // Focus is set once the window has loaded, when the text box can take it.
            this.Loaded += (object sender, RoutedEventArgs e) =>
            {
                script.Focus();
            };
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The CodeDom engine is used here, and the catch below reads a CodeDom error
            // collection.
            CSScript.EvaluatorConfig.Engine = EvaluatorEngine.CodeDom;

            try
            {
                // The user's text becomes the body of BerechnePreis. The helpers are stubs that
                // return fixed values, so this only compiles and loads the class and never calls
                // BerechnePreis.
                CSScript.Evaluator.LoadCode(@"
            using System;
            using System.Runtime;
            using y42Tools;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {
                public void BerechnePreis(int zaehler, decimal anzahl, out decimal? preis, out decimal? referenzPreis, y42Tools.Models.Std.Artikel artikel)
                {
" + script.Text + @"
                }

                private void Log(string text)
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                }

                private decimal? Preis(long preislistenId)
                {
                    /* Den Preis bei 1 Stück zurück geben */     
                    return Preis(preislistenId, 1);
                }

                private decimal? Preis(long preislistenId, decimal anzahl)
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                    return 1;
                }

                private decimal? ReferenzPreis(long preislistenId)
                {
                    /* Den ReferenzPreis bei 1 Stück zurück geben */     
                    return ReferenzPreis(preislistenId, 1);
                }

                private decimal? ReferenzPreis(long preislistenId, decimal anzahl)
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                    return null;
                }

                private decimal Rabatt(long preislistenId, decimal anzahl)
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                    return 0;
                }

                private decimal? LagerBestand(long lagerId, bool allowNull = true)
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                    return 0;
                }

                private decimal OffeneBestellungen()
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                    return 0;
                }
   
            }");
            }
            catch (csscript.CompilerException ex)
            {
                // The individual compiler errors are read from the exception's Data under
                // "Errors".
                var compilerErrors = (System.CodeDom.Compiler.CompilerErrorCollection)ex.Data["Errors"];

                string fehler = "";
                foreach (System.CodeDom.Compiler.CompilerError err in compilerErrors)
                {
                    // The full type name of the article parameter is shortened in the message to
                    // Y42Artikel.
                    string fehlertext = err.ErrorText.Replace("y42Tools.Models.Std.Artikel", "Y42Artikel");
                    fehler = fehler + "Zeile: " + (err.Line - 9) + " Spalte: " + err.Column + " Fehler: " + err.ErrorNumber + "\n" + fehlertext + "\n\n";
                }

                MessageBox.Show("In Ihrem Automatik-Skript wurde mindestens ein Fehler gefunden:\n\n" + fehler, "Skript-Fehler gefunden", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // ResultOk is set within this handler, so it is already true when the caller's
            // ShowDialog returns.
            Close();
            ResultOk = true;
        }

        /// <summary>
        /// Closes without setting ResultOk.
        /// </summary>
        private void Button_Abbrechen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
