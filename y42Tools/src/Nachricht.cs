/*
 * Stores a message for a user group as one row in y42.nachrichten, opening and disposing its own
 * connection for each call.
 */
using Npgsql;
using System;

namespace y42Tools
{
    public static class Nachricht
    {
        /// <summary>
        /// Legt eine Nachricht für eine Benutzergruppe in y42.nachrichten ab.
        /// </summary>
        public static void SendeNachrichtAnGruppe(Int64? absender, String absenderName, String gruppe, String betreff, String text, Boolean wichtig)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                // The creation time comes from the database function y42.utc_now(), not from the
                // client clock.
                using (NpgsqlCommand command = new NpgsqlCommand("insert into y42.nachrichten (id_absender, absender_name, gruppe, betreff, text, wichtig, erstellt_am) "
                    + "values (@absender, @absenderName, @gruppe, @betreff, @text, @wichtig, y42.utc_now())", connection))
                {
                    // The cast to Object gives ?? a common type with DBNull, so a missing sender
                    // id is written as SQL NULL.
                    command.Parameters.AddWithValue("@absender", (Object)absender ?? DBNull.Value);
                    command.Parameters.AddWithValue("@absenderName", absenderName);
                    command.Parameters.AddWithValue("@gruppe", gruppe);
                    command.Parameters.AddWithValue("@betreff", betreff);
                    command.Parameters.AddWithValue("@text", text);
                    command.Parameters.AddWithValue("@wichtig", wichtig);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
