using System;

namespace y42Tools
{
    /// <summary>
    /// Die Daten einer Lizenz, wie sie der Lizenzserver liefert und Lizenz.cs sie speichert.
    /// </summary>
    public class LizenzDaten
    {
        public String Nummer { get; set; }
        public Int32 Anz_benutzer { get; set; }
        public String Programm { get; set; }
        public String Text { get; set; }
        public DateTime? Aktiviert_am { get; set; }
        public String Dauer { get; set; }
        public DateTime? Gueltig_bis { get; set; }
        public String Installationskennung { get; set; }
        public String Daten { get; set; }
        public Boolean LizenzAbgelaufen { get; set; }
        public Boolean ServerProblem { get; set; }
    }

    /// <summary>
    /// Die Antwort des Lizenzservers.
    /// </summary>
    public class ResLizenzServer
    {
        public LizenzDaten Lizenz { get; set; }
        public String Status { get; set; }
        public String Check { get; set; }
    }
}
