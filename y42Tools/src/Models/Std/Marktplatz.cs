/*
 * Maps one row of std.marktplaetze, which keeps up to five price lists and five warehouses as flat
 * numbered columns rather than as related rows. Each id has a matching label column with the same
 * slot number. The id properties are non-nullable Int64, so an unused slot must hold a number,
 * never null.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace y42Tools.Models.Std
{
    /// <summary>
    /// Ein Marktplatz mit bis zu fünf Preislisten und fünf Lagern; Id 0 heißt: keine(s).
    /// </summary>
    [Table("marktplaetze", Schema = "std")]
    public class Marktplatz
    {
        public Int64 Id { get; set; }
        public String Name { get; set; }
        public String Bemerkung { get; set; }
        [Column("info_beim_bearbeiten")]
        public String InfoBeimBearbeiten { get; set; }
        /// <summary>
        /// Slot 1 has no number in its column name (preisliste_id), while slots 2 to 5 do
        /// (preisliste_2_id and so on); code that builds column names from a slot number must treat
        /// slot 1 separately.
        /// </summary>
        [Column("preisliste_id")]
        public Int64 PreislisteId { get; set; }
        [Column("preisliste_2_id")]
        public Int64 Preisliste2Id { get; set; }
        [Column("preisliste_3_id")]
        public Int64 Preisliste3Id { get; set; }
        [Column("preisliste_4_id")]
        public Int64 Preisliste4Id { get; set; }
        [Column("preisliste_5_id")]
        public Int64 Preisliste5Id { get; set; }
        /// <summary>
        /// Each label belongs to the id with the same slot number; for example,
        /// Preisliste3Bezeichnung names the list referenced by Preisliste3Id.
        /// </summary>
        [Column("preisliste_bezeichnung")]
        public String PreislisteBezeichnung { get; set; }
        [Column("preisliste_2_bezeichnung")]
        public String Preisliste2Bezeichnung { get; set; }
        [Column("preisliste_3_bezeichnung")]
        public String Preisliste3Bezeichnung { get; set; }
        [Column("preisliste_4_bezeichnung")]
        public String Preisliste4Bezeichnung { get; set; }
        [Column("preisliste_5_bezeichnung")]
        public String Preisliste5Bezeichnung { get; set; }
        /// <summary>
        /// The warehouse slots follow the same naming as the price lists: lager_id for slot 1, then
        /// lager_2_id to lager_5_id.
        /// </summary>
        [Column("lager_id")]
        public Int64 LagerId { get; set; }
        [Column("lager_2_id")]
        public Int64 Lager2Id { get; set; }
        [Column("lager_3_id")]
        public Int64 Lager3Id { get; set; }
        [Column("lager_4_id")]
        public Int64 Lager4Id { get; set; }
        [Column("lager_5_id")]
        public Int64 Lager5Id { get; set; }
        [Column("lager_bezeichnung")]
        public String LagerBezeichnung { get; set; }
        [Column("lager_2_bezeichnung")]
        public String Lager2Bezeichnung { get; set; }
        [Column("lager_3_bezeichnung")]
        public String Lager3Bezeichnung { get; set; }
        [Column("lager_4_bezeichnung")]
        public String Lager4Bezeichnung { get; set; }
        [Column("lager_5_bezeichnung")]
        public String Lager5Bezeichnung { get; set; }
        [Column("script_kategorien")]
        public String ScriptKategorien { get; set; }
    }
}
