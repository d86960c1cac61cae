/// <summary>
/// Konkrete Vorlagen um einen automatischen Lagerzugang auszuwerten
/// </summary>
namespace StammdatenVerwaltung.Skripte
{
    /// <summary>
    /// Holds two source fragments that wrap a user-written stock rule: HEADER opens a public class
    /// named Script and its method BerechneBestand, and FOOTER closes them. Text placed between
    /// them becomes the method body and is expected to assign bestand. Neither string compiles
    /// alone.
    /// </summary>
    internal static class AutomatikLager
    {
        #region Skript-HEADER
        /// <summary>
        /// Gives the rule a counter and the article as inputs and declares bestand as null, so a
        /// rule that assigns nothing yields null, which the header's own comment separates from a
        /// stock of zero.
        /// </summary>
        public const string HEADER = @"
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
";
        #endregion

        #region Skript-FOOTER
        /// <summary>
        /// Returns bestand and closes the method, then appends helpers the rule may call, each with
        /// a fixed result: Preis gives 1, ReferenzPreis null, and Rabatt, LagerBestand and
        /// OffeneBestellungen 0. The one-argument Preis and ReferenzPreis forward with a quantity
        /// of 1, so Preis(5) also yields 1.
        /// </summary>
        public const string FOOTER = @"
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
        #endregion
    }
}
