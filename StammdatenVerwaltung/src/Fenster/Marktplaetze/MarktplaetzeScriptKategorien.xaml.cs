/*
 * Lets an admin edit the category script of a marketplace and checks that it compiles before
 * accepting it. The text becomes the body of BerechneKategorien, which receives the counter,
 * article, brand, price, reference price and stock, and returns the list held in res. The wrapper
 * is compiled with CS-Script's CodeDom evaluator but never run. On errors the window stays open
 * and lists them with line numbers counted from the admin's text. On success it closes with
 * ResultOk true, and the caller reads the text from the script box.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using CSScriptLibrary;
using y42Tools;

namespace StammdatenVerwaltung.Fenster.Marktplaetze
{
  /// <summary>
  /// Interaktionslogik für MarktplaetzeScriptKategorien.xaml
  /// </summary>
  public partial class ScriptKategorien : FensterMitHilfe
  {
    /// <summary>
    /// Set only after a successful compile; Bearbeiten copies script.Text into the marketplace only
    /// when this is true.
    /// </summary>
    public bool ResultOk { get; set; }

    public ScriptKategorien(string skript)
    {
      Handbuch = "admin";
      HilfeDatei = "kategorien-skript";
      InitializeComponent();
      script.Text = skript;
      Loaded += (sender, e) =>
      {
        script.Focus();
      };
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      CSScript.EvaluatorConfig.Engine = EvaluatorEngine.CodeDom;

      try
      {
        // The result starts as null, so a script that never assigns res returns null. Only Log is
        // stubbed here, so calls to any other helper fail to compile in this dialog.
        var code = @"
            using System;
            using System.Runtime;
            using System.Collections.Generic;
            using y42Tools;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {
                public List<string> BerechneKategorien(int zaehler, y42Tools.Models.Std.Artikel artikel, y42Tools.Models.Std.Marke marke, decimal? preis, decimal? referenzPreis, decimal? lagerBestand)
                {
                    List<string> res = null;
" + script.Text + @"
                    return res;
                }

                private void Log(string text)
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                }
            }";
        // Only compilation is checked; BerechneKategorien is never called here.
        CSScript.Evaluator.LoadCode(code);
      }
      catch (csscript.CompilerException ex)
      {
        var errors = (CompilerErrorCollection)ex.Data["Errors"];
        string msg = "";
        foreach (CompilerError err in errors)
        {
          var txt = err.ErrorText;
          // Both model type names are shortened in the message, to Y42Artikel and Y42Marke.
          txt = txt.Replace("y42Tools.Models.Std.Artikel", "Y42Artikel");
          txt = txt.Replace("y42Tools.Models.Std.Marke", "Y42Marke");
          // Error lines refer to the wrapped code, so 11 is subtracted to point into the admin's
          // text.
          msg += $"Zeile: {err.Line - 11} Spalte: {err.Column} Fehler: {err.ErrorNumber}\n{txt}\n\n";
        }
        MessageBox.Show($"In Ihrem Automatik-Skript wurde mindestens ein Fehler gefunden:\n\n{msg}",
          "Skript-Fehler gefunden", MessageBoxButton.OK, MessageBoxImage.Information);
        // Returning keeps the dialog open with ResultOk still false.
        return;
      }
      Close();
      ResultOk = true;
    }

    private void Button_Abbrechen_Click(object sender, RoutedEventArgs e)
    {
      // Cancelling leaves ResultOk false, so Bearbeiten keeps the old script.
      Close();
    }
  }
}
