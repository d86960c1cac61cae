using System;
using System.IO;

namespace y42Tools
{
    /// <summary>
    /// Das Datenverzeichnis dieser Installation.
    /// </summary>
    public static class Datenverzeichnis
    {
        /// <summary>
        /// Aus der Umgebungsvariable Y42_DATENVERZEICHNIS, sonst der Ordner "y42" in den Anwendungsdaten des Benutzers.
        /// </summary>
        public static String Pfad {
            get {
                String pfad = Environment.GetEnvironmentVariable("Y42_DATENVERZEICHNIS");
                if (String.IsNullOrWhiteSpace(pfad))
                {
                    pfad = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "y42");
                }
                return pfad;
            }
        }
    }
}
