using System;
using System.IO;

namespace y42Tools
{
    public static class DB
    {
        /// <summary>
        /// Der Npgsql-ConnectionString dieser Installation aus der Datei "datenbank.txt" im Datenverzeichnis.
        /// </summary>
        public static String ConnectionString {
            get { return File.ReadAllText(Path.Combine(Datenverzeichnis.Pfad, "datenbank.txt")).Trim(); }
        }
    }
}
