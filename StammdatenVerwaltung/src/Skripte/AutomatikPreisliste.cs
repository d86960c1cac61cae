/// <summary>
/// Konkrete Vorlagen um eine automatische Preisliste auszuwerten
/// </summary>
namespace StammdatenVerwaltung.Skripte
{
    /// <summary>
    /// Same wrapping scheme as the stock template, but the text placed between HEADER and FOOTER
    /// becomes the body of BerechnePreis.
    /// </summary>
    internal static class AutomatikPreisliste
    {
        #region Skript-HEADER
        /// <summary>
        /// BerechnePreis returns void and hands results back through the out parameters preis and
        /// referenzPreis. The rule body must assign both on every path, or the assembled source
        /// fails to compile, because this header sets no default for them.
        /// </summary>
        public const string HEADER = @"
            using System;
            using System.Runtime;
            using y42Tools;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {
                public void BerechnePreis(int zaehler, decimal anzahl, out decimal? preis, out decimal? referenzPreis, y42Tools.Models.Std.Artikel artikel)
                {
";
        #endregion

        #region Skript-FOOTER
        /// <summary>
        /// Closes BerechnePreis without a return statement and appends the same helper stubs as the
        /// stock template with the same fixed results. A rule can call Preis or Rabatt and compile,
        /// but it only ever sees 1 and 0 from them.
        /// </summary>
        public const string FOOTER = @"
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
        #endregion
    }
}
