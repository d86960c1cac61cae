using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace y42Tools.Models.Std
{
    /// <summary>
    /// Der Bestand eines Artikels in einem Lager.
    /// </summary>
    [Table("artikel_lager_r", Schema = "std")]
    public class ArtikelLagerR
    {
        [Column("id_artikel")]
        public Int64 IdArtikel { get; set; }
        [Column("id_lager")]
        public Int64 IdLager { get; set; }
        public Decimal? Bestand { get; set; }
    }
}
