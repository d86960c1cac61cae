/// <summary>
/// Konkrete Vorlagen um eine automatische Kategorie-Sortierung auszuwerten
/// </summary>
namespace StammdatenVerwaltung.Skripte
{
    /// <summary>
    /// Wrapping fragments for a category rule whose text becomes the body of BerechneKategorien.
    /// </summary>
    internal static class MarktplatzKategorien
    {
        #region Skript-HEADER
        /// <summary>
        /// The rule receives article, brand, prices and stock as arguments and fills res. Left
        /// unassigned, the method returns null rather than an empty list.
        /// </summary>
        public const string HEADER = @"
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
";
        #endregion

        #region Skript-FOOTER
        /// <summary>
        /// Returns res and closes the method. Only a no-op Log is added, so a rule calling Preis or
        /// LagerBestand does not compile and must use the passed-in values.
        /// </summary>
        public const string FOOTER = @"
                    return res;
                }

                private void Log(string text)
                {
                    /* Das ist nur der Stub, damit der Aufruf keine Fehlermeldung erzeugt */     
                }
            }";
        #endregion
    }
}
