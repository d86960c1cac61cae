/*
 * Maps one row of std.steuersaetze; the property Satz maps to column steuersatz, and Kennung is
 * Int16, whereas Artikel.SteuersatzKennung is Int32.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace y42Tools.Models.Std
{
    [Table("steuersaetze", Schema = "std")]
    public class Steuersatz
    {
        public Int64 Id { get; set; }
        public Int16 Kennung { get; set; }
        [Column("gueltig_ab")]
        public DateTime GueltigAb { get; set; }
        [Column("steuersatz")]
        public Decimal Satz { get; set; }
    }
}
