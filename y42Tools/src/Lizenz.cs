/*
 * Decides at program start whether a module may be used with full rights, by combining the license
 * rows stored in the PostgreSQL table y42.lizenzen with answers from a remote license server
 * reached over REST. TesteLizenz refreshes each stored license of the module through
 * HoleLizenzDatenVomServer. When the server gives no usable answer, it decrypts the locally stored
 * copy with DecodiereLizenzDaten instead, and rewrites every row through SchreibeLizenz. It then
 * compares the summed licensed user count with the other active workplaces, shows dialogs when
 * seats are exhausted or missing, and may end the process. The static fields ReadOnly and edition
 * hold the outcome; until TesteLizenz runs they keep their defaults, read-only and 90000.
 */
using Newtonsoft.Json;
using Npgsql;
using RestSharp;
using System;
using System.IO;
using System.Net;

namespace y42Tools
{
    public static class Lizenz
    {
        /// <summary>
        /// Base address of the license server; license numbers and activation keys are appended as
        /// the relative resource path of each REST request.
        /// </summary>
        private const string SERVERURL = "https://lic.lizenzdienst.example/v1.0.0/";

        /// <summary>
        /// Starts true, so the module stays read-only until TesteLizenz finds a free seat or a
        /// completed activation. It is set back to true when the user picks read-only in the expiry
        /// dialog.
        /// </summary>
        private static Boolean ReadOnly = true;

        /// <summary>
        /// 90000 stands for no recognised edition letter; lower values come from the letter mapping
        /// in TesteLizenz. When a free seat is found early, TesteLizenz returns before this is
        /// recalculated, so it keeps its previous value.
        /// </summary>
        private static Int32 edition = 90000;

        public static String Installationskennung {
            get {
                // The ID is created lazily on first access and then lives in the options store, so
                // every later call returns the same value.
                String kennung = Option.LeseOption("yanis42System.Kennung", null);
                if (String.IsNullOrWhiteSpace(kennung))
                {
                    // The value is read back after the write-if-absent call instead of returning
                    // the new GUID directly, so the result is whatever the options store actually
                    // holds.
                    Option.SchreibeOptionWennSieNichtExistiert("yanis42System.Kennung", 0, 0, "", System.Guid.NewGuid().ToString());
                    kennung = Option.LeseOption("yanis42System.Kennung", null);
                }
                return kennung;
            }
        }

        public static Boolean ReadOnlyModus {
            get { return ReadOnly; }
        }

        public static Int32 Edition {
            get { return edition; }
        }

        /// <summary>
        /// Testet die Lizenz eines Moduls sowohl lokal, wie auch auf dem Lizenzserver.
        /// </summary>
        ///
        /// <param name="programmKennung">Die Kennung des zu prüfenden Moduls.</param>
        public static void TesteLizenz(String programmKennung, String prefix)
        {
            // Wurde schon einmal von der lokalen DB eine Lizenz aktiviert?
            // Wenn nicht, wird keine Prüfung durchgeführt.
            String lizenzVorhanden = Option.LeseOption("yanis42System.LizenzVorhanden", programmKennung, "0");

            // Zuerst "Pingen" wir den Server
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                // First pass: every stored license row of the module is checked against the server
                // and then rewritten.
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand("select nummer, lic from y42.lizenzen where programm = @prog", connection))
                {
                    command.Parameters.AddWithValue("@prog", programmKennung);

                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // nummer identifies the license on the server; lic is the encrypted
                            // copy written earlier by SchreibeLizenz through CodiereLizenzDaten.
                            String nummer = reader["nummer"].ToString();
                            String lic = reader["lic"].ToString();

                            // Macht AuthPing
                            LizenzDaten licD = HoleLizenzDatenVomServer(nummer);

                            // Konnte Server nicht abgefragt werden, wird offline versucht Lizenzdaten zu dekodieren
                            if (licD.ServerProblem)
                            {
                                // DecodiereLizenzDaten leaves Nummer null when decryption yields a
                                // blank string, so a null Nummer means the stored copy cannot be
                                // used here.
                                licD = DecodiereLizenzDaten(lic);
                                // Stammen diese dekodierten Lizenzdaten nicht vom aktuellen System, dann Eintrag löschen.
                                // Die dekodierten Lizenzdaten sind dann offline erzeugt. Die Kennung stammte also scheinbar
                                // von einem anderen System.
                                if (licD.Nummer == null)
                                {
                                    // A second connection is opened because the reader still holds
                                    // the first one. It deletes every row of this module, and
                                    // continue moves on to the next row read.
                                    using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
                                    {
                                        conn.Open();
                                        using (NpgsqlCommand cmd = new NpgsqlCommand("delete from y42.lizenzen where programm = @prog", conn))
                                        {
                                            cmd.Parameters.AddWithValue("@prog", programmKennung);
                                            cmd.ExecuteNonQuery();
                                        }

                                        conn.Close();
                                    }
                                    continue;
                                }
                                // Die dekodierten Lizenzdaten sind offline erzeugt und auf dem aktuellen System.
                                // Die Lizenz kann also hier lokal verwendet werden, bis der Lizenzserver wieder da ist ...
                                else
                                {
                                    // SchreibeLizenz keeps the row only when its installation ID
                                    // matches this system and the license is not expired;
                                    // otherwise the row is removed and a message is sent.
                                    SchreibeLizenz(licD);
                                }
                            }
                            // Macht AuthPing. Server war online, aber hat möglicherweise nur noch null
                            // gesendet, weil die Lizenz auf dem Server abgelaufen ist.
                            else
                            {
                                // Hier sollte es also egal sein, ob die Lizenz zurückkam.
                                // Das ist am Server so geregelt.
                                SchreibeLizenz(licD);
                            }
                        }
                    }
                }
            }

            // Wie viele lokale Lizenzen sind auf diesem System vorhanden?
            Int32 anzL = 0;
            // sum() returns NULL when the module has no rows, which the DBNull check below turns
            // into anzL staying 0.
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand("select sum(anz_benutzer) from y42.lizenzen where programm = @prog", connection))
                {
                    command.Parameters.AddWithValue("@prog", programmKennung);

                    Object result = command.ExecuteScalar();
                    if (result != null && !DBNull.Value.Equals(result))
                    {
                        anzL = Convert.ToInt32(command.ExecuteScalar());
                    }
                }
            }

            // Wie viele Benutzer (Arbeitsplätze) verwenden gerade das Programm
            // Es wird jeweils die Anzahl der Computer festgestellt.
            // Ein Computer kann natürlich von vielen Benutzern verwendet werden ...
            String dir = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetEntryAssembly().GetName().CodeBase).LocalPath);
            // dir, the entry assembly's folder, together with the current user and computer IDs,
            // identifies this workplace so it can be excluded from the count.
            Int32 arb = 0;
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                // Counts module rows pinged within the last two minutes for this module. A row is
                // excluded only when user, program folder and computer all match this workplace,
                // so the same user on another computer still counts.
                using (NpgsqlCommand command = new NpgsqlCommand("select count(id_benutzer) as anz "
                    + "from y42.module where (ping >= (y42.utc_now() + interval '-2 minutes')) and (name_modul = @prog)"
                    + "and (  (id_benutzer != @idb) or  (pfad_exe != @pfad) or (id_computer != @idc))", connection))
                {
                    command.Parameters.AddWithValue("@prog", programmKennung);
                    command.Parameters.AddWithValue("@idb", AktBenutzer.Id);
                    command.Parameters.AddWithValue("@pfad", dir);
                    command.Parameters.AddWithValue("@idc", AktComputer.Id);

                    arb = Convert.ToInt32(command.ExecuteScalar());
                }
            }
            // The +1 is this workplace. With anzL 3, arb 2 gives 3 <= 3 and full access; arb 3
            // falls through to the dialogs below.
            if ((arb + 1) <= anzL)
            {
                ReadOnly = false;
                return;
            }

            // Wenn Anzahl der aktuellen Nutzer (+ diesem hier) höher ist als Anzahl der lizenzierten Nutzer
            // dann wird ReadOnly aktiviert.
            if (anzL > 0)
            {
                // Seats exist but all are in use; after this dialog the code still continues to
                // the activation dialog.
                y42Tools.MsgDialoge.KeineLizenzVorhanden lnw = new y42Tools.MsgDialoge.KeineLizenzVorhanden(programmKennung, anzL);
                lnw.ShowDialog();
            }
            else if (lizenzVorhanden == "1")
            {
                // No seats remain, but the module was licensed before; choosing read-only returns
                // with ReadOnly true, otherwise activation follows.
                y42Tools.MsgDialoge.LizenzAbgelaufen lnw = new y42Tools.MsgDialoge.LizenzAbgelaufen(programmKennung);
                lnw.ShowDialog();
                if (lnw.ReadOnlyModus)
                {
                    ReadOnly = true;
                    return;
                }
            }

            // Reached when seats are exhausted, no license exists, or read-only was declined. If
            // activation does not succeed, the process ends with exit code 0.
            y42Tools.MsgDialoge.LizenzAktivieren lizAk = new y42Tools.MsgDialoge.LizenzAktivieren(prefix, Installationskennung, programmKennung);
            lizAk.ShowDialog();
            if (!lizAk.LizenzAktiviert)
            {
                Environment.Exit(0);
            }

            // Maximale Editionsstufe setzen!
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand("select nummer, lic from y42.lizenzen where programm = @prog", connection))
                {
                    command.Parameters.AddWithValue("@prog", programmKennung);
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        // Keeps the lowest edition value over all rows. For example, numbers
                        // carrying 'S' and 'U' at that position give 100.
                        Int32 editL = 90000;

                        while (reader.Read())
                        {
                            // The edition letter is the seventh character (index 6) of the license
                            // number column, not of the encrypted column. Shorter numbers and
                            // unknown letters leave 90000.
                            String lic = reader["nummer"].ToString();
                            if (lic.Length >= 7)
                            {
                                Int32 culww = 90000;
                                switch (lic[6])
                                {
                                    case 'U':
                                        culww = 100;
                                        break;
                                    case 'L':
                                        culww = 200;
                                        break;
                                    case 'S':
                                        culww = 300;
                                        break;
                                    case 'P':
                                        culww = 400;
                                        break;
                                    default:
                                        culww = 90000;
                                        break;
                                }
                                if (editL > culww)
                                {
                                    editL = culww;
                                }
                            }
                        }
                        edition = editL;
                    }
                }
            }

            // After a successful activation, the first run stores LizenzVorhanden as "1". Later
            // runs without seats then show the expiry dialog before asking for activation.
            ReadOnly = false;
            if (lizenzVorhanden == "0")
            {
                Option.SchreibeOption("yanis42System.LizenzVorhanden", programmKennung, "1");
            }
        }

        /// <summary>
        /// Decodiert einen LizenzDaten-String in ein LizenzDaten-Objekt.
        /// </summary>
        ///
        /// <param name="lizenzDatenStr">Ein verschlüsselter LizenzDaten-String.</param>
        private static LizenzDaten DecodiereLizenzDaten(String lizenzDatenStr)
        {
            // A blank decryption result skips all parsing and returns an empty object whose Nummer
            // is null, which TesteLizenz uses as its signal to delete the rows.
            lizenzDatenStr = VerschluesselungAES.Decodiere(lizenzDatenStr);
            var lizenz = new LizenzDaten();

            if(!String.IsNullOrWhiteSpace(lizenzDatenStr)){
                // Fields are read by position, in the order written by CodiereLizenzDaten: number,
                // user count, program, text, activation date, duration, valid-until, installation
                // ID, data, text again.
                String[] arr = lizenzDatenStr.Split('|');
                lizenz.Nummer = arr[0];
                try
                {
                    // A user count that cannot be converted becomes 0, so that row contributes no
                    // seats.
                    lizenz.Anz_benutzer = Convert.ToInt32(arr[1]);
                }
                catch
                {
                    lizenz.Anz_benutzer = 0;
                }
                lizenz.Programm = arr[2];
                lizenz.Text = arr[3];
                String temp = arr[4];
                DateTime dt;
                // The activation date is set only when it parses; otherwise it keeps the object's
                // default.
                if (!String.IsNullOrWhiteSpace(temp) && DateTime.TryParse(temp, out dt))
                {
                    lizenz.Aktiviert_am = dt;
                }
                lizenz.Dauer = arr[5];
                String temp2 = arr[6];
                // A blank valid-until means no expiry. A date before today marks the license
                // expired, and so does a non-blank value that does not parse.
                if (!String.IsNullOrWhiteSpace(temp2))
                {
                    if (DateTime.TryParse(temp2, out dt))
                    {
                        lizenz.Gueltig_bis = dt;
                        if (lizenz.Gueltig_bis.Value.Date < DateTime.Now.Date)
                        {
                            lizenz.LizenzAbgelaufen = true;
                        }
                    }
                    else
                    {
                        lizenz.LizenzAbgelaufen = true;
                    }
                }
                lizenz.Installationskennung = arr[7];
                if (String.IsNullOrWhiteSpace(arr[8]))
                    lizenz.Daten = null;
                else
                    lizenz.Daten = arr[8];
                // The tenth field overrides Text taken from the fourth. A blank value or the
                // control character U+0001 yields null.
                if (String.IsNullOrWhiteSpace(arr[9]) || arr[9]=="\u0001")
                    lizenz.Text = null;
                else
                    lizenz.Text = arr[9];
            }
            return lizenz;
        }

        /// <summary>
        /// Codiert ein LizenzDaten-Objekt zur Übertragung auf den Lizenzserver.
        /// </summary>
        ///
        /// <param name="lic">Ein LizenzDaten-Objekt.</param>
        private static String CodiereLizenzDaten(LizenzDaten lic)
        {
            // Pipes inside free-text fields become spaces so that splitting on '|' keeps each
            // field at its position. Dates use default DateTime formatting, which
            // DecodiereLizenzDaten reads back with DateTime.TryParse under the same culture; null
            // dates become empty fields.
            String s = lic.Nummer + "|" + lic.Anz_benutzer + "|" + (lic.Programm?.Replace("|", " ") ?? "") + "|" + (lic.Text?.Replace("|", " ") ?? "") + "|"
                + lic.Aktiviert_am + "|" + lic.Dauer + "|" + lic.Gueltig_bis + "|" + lic.Installationskennung + "|" + (lic.Daten?.Replace("|", " ") ?? "") + "|" + (lic.Text?.Replace("|", " ") ?? "") + "|";
            // The encrypted result is stored in the lic column and is the input
            // DecodiereLizenzDaten expects.
            return VerschluesselungAES.Codiere(s);
        }

        /// <summary>
        /// Holt ein LizenzDaten-Objekt vom Lizenzserver.
        /// </summary>
        ///
        /// <param name="lizenzNummer">Eine Lizenznummer.</param>
        public static LizenzDaten HoleLizenzDatenVomServer(String lizenzNummer)
        {
            LizenzDaten r;
            Guid ping;
            // Any exception in the request, the deserialisation or the signature check lands in
            // the catch and is reported as ServerProblem, the same as a refused answer.
            try
            {
                // A fresh GUID per request is sent as ping and included in the signature, so a
                // response computed for another ping fails the check.
                ping = Guid.NewGuid();
                var ww = new RestClient(SERVERURL);
                RestRequest verb = new RestRequest(lizenzNummer, Method.GET);
                verb.AddParameter("ping", ping);

                IRestResponse resp = ww.Execute(verb);

                // The response body is expected as JSON holding the license object, a status word
                // and a signature in Check.
                var o = JsonConvert.DeserializeObject<ResLizenzServer>(resp.Content);

                r = o.Lizenz;
                String status = o.Status;
                String sign = o.Check;

                // A missing license or any status other than "erfolg" is reported as
                // ServerProblem, which makes TesteLizenz fall back to the local encrypted copy.
                if (r == null || status != "erfolg")
                {
                    return new LizenzDaten() { ServerProblem=true };
                }
                else
                {
                    String signKey = "<SIGN_KEY>";

                    // The MD5 is computed over the fields in a fixed order with dates formatted as
                    // "yyyy-MM-dd HH:mm:ss", plus ping and key. Both sides are uppercased, so hex
                    // case does not matter.
                    if (Tools.CreateMD5(r.Aktiviert_am?.ToString("yyyy-MM-dd HH:mm:ss") + "|" + r.Text + "|"
                        + r.Daten + "|" + r.Installationskennung + "|" + r.Dauer + "|" + r.Nummer + "|" + r.Anz_benutzer + "|" + r.Programm + "|"
                        + r.Gueltig_bis?.ToString("yyyy-MM-dd HH:mm:ss") + "|" + ping.ToString() + "|" + signKey).ToUpper()
                        != sign.ToUpper())
                    {
                        return new LizenzDaten() { ServerProblem = true };
                    }
                    else
                    {
                        if (r.Gueltig_bis != null)
                        {
                            // The license counts as expired only when its valid-until date lies
                            // more than ten days before now. A date nine days ago is still
                            // accepted; one eleven days ago marks it expired.
                            if (r.Gueltig_bis.Value.Date < DateTime.Now.Subtract(new TimeSpan(10, 0, 0, 0)))
                            {
                                r.LizenzAbgelaufen = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Server nicht Online!
                return new LizenzDaten() { ServerProblem = true };
            }

            return r;
        }

        /// <summary>
        /// Sends the activation key as the resource path with a PUT, passes the installation ID,
        /// and adds test=1 only when requested. Returns the "nummer" from the JSON answer, or an
        /// empty string when anything throws.
        /// </summary>
        public static String AktiviereLizenz(String aktivierungsSchluessel, String installatonsKennung, Boolean test)
        {
            try
            {
                var ww = new RestClient(SERVERURL);
                RestRequest verb = new RestRequest(aktivierungsSchluessel, Method.PUT);
                verb.AddParameter("kennung", installatonsKennung);
                if (test)
                {
                    verb.AddParameter("test", 1);
                }

                IRestResponse resp = ww.Execute(verb);

                var ak = JsonConvert.DeserializeAnonymousType(resp.Content, new { nummer = "" });
                return ak.nummer;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Replaces the rows for this license number inside one transaction: the delete always
        /// runs, and the insert only for a valid license. This way a rejected license is removed
        /// together with its old row.
        /// </summary>
        public static void SchreibeLizenz(LizenzDaten lic)
        {
            String lizenzDatenSring = CodiereLizenzDaten(lic);
            String kennung = Installationskennung;

            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                using (NpgsqlTransaction trans = connection.BeginTransaction())
                {
                    // One command is reused for both statements, so the @nummer parameter added
                    // for the delete also serves the insert.
                    using (NpgsqlCommand command = new NpgsqlCommand("", connection, trans))
                    {
                        command.CommandText = "delete from y42.lizenzen where nummer = @nummer";
                        command.Parameters.AddWithValue("@nummer", lic.Nummer);
                        command.ExecuteNonQuery();

                        // LizenzAbgelaufen comes from DecodiereLizenzDaten or from the server
                        // check in HoleLizenzDatenVomServer.
                        if(lic.Installationskennung == kennung && !lic.LizenzAbgelaufen)
                        {
                            command.CommandText = "insert into y42.lizenzen (programm, nummer, anz_benutzer, aktiviert_am, gueltig_bis, lizenz_text, daten, lic) "
                            + "values (@programm, @nummer, @anz_benutzer, @aktiviert_am, @gueltig_bis, @lizenz_text, @daten, @lic)";

                            command.Parameters.AddWithValue("@programm", lic.Programm);
                            command.Parameters.AddWithValue("@anz_benutzer", lic.Anz_benutzer);
                            command.Parameters.AddWithValue("@aktiviert_am", lic.Aktiviert_am);
                            // Nullable fields are passed as DBNull so the columns receive SQL NULL
                            // rather than a parameter without a value.
                            if (lic.Gueltig_bis==null)
                            {
                                command.Parameters.AddWithValue("@gueltig_bis", DBNull.Value);
                            }
                            else
                            {
                                command.Parameters.AddWithValue("@gueltig_bis", lic.Gueltig_bis);
                            }
                            if (lic.Text == null)
                            {
                                command.Parameters.AddWithValue("@lizenz_text", DBNull.Value);
                            }
                            else
                            {
                                command.Parameters.AddWithValue("@lizenz_text", lic.Text);
                            }
                            if (lic.Daten == null)
                            {
                                command.Parameters.AddWithValue("@daten", DBNull.Value);
                            }
                            else
                            {
                                command.Parameters.AddWithValue("@daten", lic.Daten);
                            }
                            // The encrypted copy lets TesteLizenz rebuild this license when the
                            // server cannot be reached.
                            command.Parameters.AddWithValue("@lic", lizenzDatenSring);
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            // Hier war Lizenz → "nicht gültig"
                            // Mögliche Gründe:
                            // Kennung hat einen anderen Wert als das aktuelle System
                            // Lizenz ist abgelaufen
                            // → LizenzDaten bereinigen und den Rest muss Edition richten ...
                            String txt = "";
                            // The message text names the reason. A mismatching installation ID
                            // takes precedence even when the license is also expired.
                            if (lic.Installationskennung != kennung)
                            {
                                txt = "Die Lizenz:\n\n" + lic.Nummer + "\n\ndes yanis42-Moduls: " + lic.Programm + "\n\nwurde in einem anderen yanis42-System aktiviert. Sie wird deshalb aus diesem System entfernt.";
                            }
                            else
                            {
                                txt = "Die Lizenz:\n\n" + lic.Nummer + "\n\ndes yanis42-Moduls: " + lic.Programm + "\n\nist abgelaufen. Sie wird deshalb aus diesem System entfernt.";
                            }
                            // The message goes to the group "ad" before the commit, so it is sent
                            // as part of the same run that removes the row.
                            Nachricht.SendeNachrichtAnGruppe(null, "yanis42-System", "ad", "Lizenz vom System entfernt", txt, false);
                        }
                        trans.Commit();
                    }
                }
            }
        }
    }
}
