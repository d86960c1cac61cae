/*
 * Maps one row of std.marken; Tools.IdMarkeAllgemein finds the system brand by Name 'Allgemein'
 * together with ImportKennung 'System'.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace y42Tools.Models.Std
{
    [Table("marken", Schema = "std")]
    public class Marke
    {
        public Int64 Id { get; set; }
        public String Name { get; set; }
        public String Bemerkung { get; set; }
        [Column("import_kennung")]
        public String ImportKennung { get; set; }
    }
}
