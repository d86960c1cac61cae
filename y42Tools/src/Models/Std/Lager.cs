/*
 * Maps one row of table lager in schema std; the two Column attributes bind properties to
 * snake_case column names.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace y42Tools.Models.Std
{
    [Table("lager", Schema = "std")]
    public class Lager
    {
        public Int64 Id { get; set; }
        public String Name { get; set; }
        public String Bemerkung { get; set; }
        [Column("hat_automatik")]
        public Int32 HatAutomatik { get; set; }
        public String Script { get; set; }
        [Column("import_kennung")]
        public String ImportKennung { get; set; }
    }
}
