/*
 * Builds full script sources by putting a script between a template's HEADER and FOOTER and
 * compiles them. Valid scripts must yield an instance, and an unknown name must fail with an error
 * that points at the script's own line and column.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using CSScriptLibrary;
using StammdatenVerwaltung.Skripte;
using Xunit;

namespace StammdatenVerwaltung.Tests
{
    /// <summary>
    /// Die Prüfung der Admin-Skripte: jede Vorlage um ein Skript, übersetzt wie in den Skript-Fenstern.
    /// </summary>
    public class SkripteTests
    {
        private static String Vorlage(String name, String skript)
        {
            switch (name)
            {
                case "Lager": return AutomatikLager.HEADER + skript + AutomatikLager.FOOTER;
                case "Preisliste": return AutomatikPreisliste.HEADER + skript + AutomatikPreisliste.FOOTER;
                // Any name other than Lager or Preisliste, here Kategorien, uses the marketplace
                // category template.
                default: return MarktplatzKategorien.HEADER + skript + MarktplatzKategorien.FOOTER;
            }
        }

        [Theory]
        [InlineData("Lager", "bestand = artikel.Mindestbestand + LagerBestand(1) + OffeneBestellungen();")]
        [InlineData("Preisliste", "preis = Preis(2, anzahl) - Rabatt(2, anzahl); referenzPreis = ReferenzPreis(2); Log(artikel.Bezeichnung);")]
        [InlineData("Kategorien", "res = new List<string>() { marke.Name, artikel.Bezeichnung }; Log(\"ok\");")]
        public void Richtiges_Skript_wird_uebersetzt(String vorlage, String skript)
        {
            CSScript.EvaluatorConfig.Engine = EvaluatorEngine.CodeDom;

            Assert.NotNull(CSScript.Evaluator.LoadCode(Vorlage(vorlage, skript)));
        }

        [Theory]
        [InlineData("Lager", 11)]
        [InlineData("Preisliste", 9)]
        [InlineData("Kategorien", 11)]
        public void Fehlerhaftes_Skript_meldet_Zeile_Spalte_Nummer_und_Text(String vorlage, Int32 zeilenDerVorlage)
        {
            var ex = Assert.Throws<csscript.CompilerException>(() => CSScript.Evaluator.LoadCode(Vorlage(vorlage, "  unbekannt = 1;\n")));

            // The collection can hold several errors, so the test picks the one with number
            // CS0103, the compiler's error for an undefined name.
            var fehler = ((CompilerErrorCollection)ex.Data["Errors"]).Cast<CompilerError>().First(e => e.ErrorNumber == "CS0103");
            Assert.Equal(zeilenDerVorlage + 1, fehler.Line);
            Assert.Equal(3, fehler.Column);
            Assert.Contains("unbekannt", fehler.ErrorText);
        }
    }
}
