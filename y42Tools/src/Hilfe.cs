using System;
using System.Diagnostics;
using System.IO;

namespace y42Tools
{
    public static class Hilfe
    {
        /// <summary>
        /// Zeigt eine Seite des Benutzerhandbuchs.
        /// </summary>
        public static void ZeigeHilfe(String datei)
        {
            ZeigeHilfe(datei, null);
        }

        /// <summary>
        /// Öffnet Hilfe/&lt;handbuch&gt;/&lt;seite&gt;.html#&lt;anker&gt; aus dem Programmordner im Browser.
        /// Ohne Handbuch wird das Benutzerhandbuch ("benutzer") verwendet; datei darf einen Anker (#...) tragen.
        /// </summary>
        public static void ZeigeHilfe(String datei, String handbuch)
        {
            String[] teile = datei.Split('#', 2);
            String pfad = Path.Combine(AppContext.BaseDirectory, "Hilfe", String.IsNullOrWhiteSpace(handbuch) ? "benutzer" : handbuch, teile[0] + ".html");
            String uri = new Uri(pfad).AbsoluteUri + (teile.Length > 1 ? "#" + teile[1] : "");
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
