/*
 * Checks an inventory script written by an admin by compiling it before the dialog accepts it. The
 * edited text is wrapped as the body of BerechneBestand inside a generated public class. That
 * class is compiled through CS-Script's CodeDom evaluator and is never run. If compilation fails,
 * the errors are listed with line numbers counted from the admin's text and the window stays open.
 * If it succeeds, the window closes with ResultOk true and the text stays in the script box.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using CSScriptLibrary;
using y42Tools;

namespace StammdatenVerwaltung.Fenster.Lager
{
  /// <summary>
  /// Interaktionslogik für Script.xaml
  /// </summary>
  public partial class Script : FensterMitHilfe
  {
    /// <summary>
    /// Stays false unless Button_Click compiled the script without errors, so a caller can test it
    /// after the dialog closes before taking the text.
    /// </summary>
    public bool ResultOk { get; set; }

    public Script(string skript)
    {
      Handbuch = "admin";
      HilfeDatei = "lager-skript";
      InitializeComponent();
      // The given skript is shown for editing, and the edited version is read back from this same
      // box.
      script.Text = skript;

      // Focus is set once the window has loaded, so the admin can type into the script box
      // straight away.
      Loaded += (sender, e) =>
      {
        script.Focus();
      };
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      // The engine is set on the static configuration before CSScript.Evaluator is used, because
      // the catch below expects a csscript.CompilerException carrying the error list in ex.Data.
      CSScript.EvaluatorConfig.Engine = EvaluatorEngine.CodeDom;

      try
      {
        // The admin's text sits between the null start value of bestand and return bestand, so
        // whatever it leaves in bestand is the result, and null if it assigns nothing. The private
        // methods are stubs that only let calls to Log, Preis, ReferenzPreis, Rabatt, LagerBestand
        // and OffeneBestellungen compile.
        var code = @"
            using System;
            using System.Runtime;
            using y42Tools;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {
                public decimal? BerechneBestand(int zaehler, y42Tools.Models.Std.Artikel artikel)
                {
                    // Noch ist der Artikel nicht im Lager vorhanden - auch nicht mit Bestand = 0
                    decimal? bestand = null;
" + script.Text + @"
                    return bestand;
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
    
            }";
        // Only compilation is checked: the loaded class is never called, so a script that compiles
        // is accepted even if it would fail at run time.
        CSScript.Evaluator.LoadCode(code);
      }
      catch (csscript.CompilerException ex)
      {
        var errors = (CompilerErrorCollection)ex.Data["Errors"];
        string msg = "";
        foreach (CompilerError err in errors)
        {
          var txt = err.ErrorText.Replace("y42Tools.Models.Std.Artikel", "Y42Artikel");
          // The 11 subtracted maps the line back to the admin's text rather than the wrapper.
          msg += $"Zeile: {err.Line - 11} Spalte: {err.Column} Fehler: {err.ErrorNumber}\n{txt}\n\n";
        }
        MessageBox.Show($"In Ihrem Automatik-Skript wurde mindestens ein Fehler gefunden:\n\n{msg}",
          "Skript-Fehler gefunden", MessageBoxButton.OK, MessageBoxImage.Information);
        // Returning here keeps the window open with the text unchanged, so the admin can correct
        // it, and ResultOk stays false.
        return;
      }
      // Only a successful compile reaches this point, where the dialog is closed and ResultOk set
      // to true.
      Close();
      ResultOk = true;
    }

    private void Button_Abbrechen_Click(object sender, RoutedEventArgs e)
    {
      // Cancelling leaves ResultOk false, so the caller discards the edit.
      Close();
    }
  }

}
