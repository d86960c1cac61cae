/*
 * Maps one row of std.artikel for a mapper that reads the data annotations; properties with a
 * Column attribute take a snake_case column name, and the rest carry no explicit one. Constructing
 * an instance is not free: the constructor sets both timestamps and fetches the brand id from the
 * database through Tools.IdMarkeAllgemein, which inserts the 'Allgemein' brand on first use and
 * returns its id.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace y42Tools.Models.Std
{
    [Table("artikel", Schema = "std")]
    public class Artikel
    {
        /// <summary>
        /// Ein neuer Artikel bekommt die Marke "Allgemein" und als Datum jetzt.
        /// </summary>
        public Artikel()
        {
            // Local time of the machine running the code.
            ErstelltAm = DateTime.Now;
            // Copies ErstelltAm instead of reading the clock again, so a new article has identical
            // creation and change times.
            GeaendertAm = ErstelltAm;
            // Every construction opens a database connection, so DB.ConnectionString must be
            // usable at that point. Assigning MarkeId later overrides this default.
            MarkeId = Tools.IdMarkeAllgemein();
        }

        public Int64 Id { get; set; }
        /// <summary>
        /// Nullable, so an article can be stored without this reference.
        /// </summary>
        [Column("variante_von_id")]
        public Int64? VarianteVonId { get; set; }
        [Column("erstellt_am")]
        public DateTime ErstelltAm { get; set; }
        [Column("geaendert_am")]
        public DateTime GeaendertAm { get; set; }
        [Column("marke_id")]
        public Int64? MarkeId { get; set; }
        public String Artikelnummer { get; set; }
        [Column("artikelnummer_hersteller")]
        public String ArtikelnummerHersteller { get; set; }
        public String Gtin { get; set; }
        public String Bezeichnung { get; set; }
        public String Zusatz { get; set; }
        public String Langtext { get; set; }
        public String Warnhinweis { get; set; }
        [Column("artikelgruppe_kennung")]
        public String ArtikelgruppeKennung { get; set; }
        public String Varianten { get; set; }
        public Decimal? Gewicht { get; set; }
        public String Info_1 { get; set; }
        public String Info_2 { get; set; }
        public String Info_3 { get; set; }
        public String Info_4 { get; set; }
        public String Info_5 { get; set; }
        public String Info_6 { get; set; }
        public String Info_7 { get; set; }
        public String Info_8 { get; set; }
        public String Info_9 { get; set; }
        public String Info_10 { get; set; }
        public Decimal Mindestbestand { get; set; }
        public Decimal Verkaufseinheit { get; set; }
        public Decimal Verpackungseinheit { get; set; }
        public Decimal Preiseinheit { get; set; }
        /// <summary>
        /// Rabattfaehig and Bonusfaehig are stored as integers, not as Boolean.
        /// </summary>
        public Int32 Rabattfaehig { get; set; }
        public Int32 Bonusfaehig { get; set; }
        [Column("steuersatz_kennung")]
        public Int32 SteuersatzKennung { get; set; }
        /// <summary>
        /// The three Grundpreis properties are all nullable and can be left empty independently of
        /// each other.
        /// </summary>
        [Column("grundpreis_menge")]
        public Decimal? GrundpreisMenge { get; set; }
        [Column("grundpreis_bezug_menge")]
        public Int32? GrundpreisBezugMenge { get; set; }
        [Column("grundpreis_bezug_einheit")]
        public String GrundpreisBezugEinheit { get; set; }
        [Column("hauptlieferant_id")]
        public Int64? HauptlieferantId { get; set; }
    }
}
