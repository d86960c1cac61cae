/*
 * Maps one row of std.lieferanten; only the nullable HauptmarkeId needs an explicit snake_case
 * column name.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace y42Tools.Models.Std
{
    [Table("lieferanten", Schema = "std")]
    public class Lieferant
    {
        public Int64 Id { get; set; }
        public String Name { get; set; }
        public String Kennung { get; set; }
        public String Bemerkung { get; set; }
        [Column("hauptmarke_id")]
        public Int64? HauptmarkeId { get; set; }
    }
}
