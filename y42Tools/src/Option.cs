/*
 * Reads and writes named settings in y42.optionen, keyed by name, user id, computer id and
 * program. Reads see only the global row with user and computer id 0. The two public writers share
 * one private insert and differ only in the ON CONFLICT action appended to it: overwrite the value
 * or keep the existing row. Every call opens its own connection.
 */
using Npgsql;
using System;

namespace y42Tools
{
    /// <summary>
    /// Optionen in der Tabelle y42.optionen. Eine globale Option hat id_benutzer = 0 und id_computer = 0.
    /// </summary>
    public static class Option
    {
        public static String LeseOption(String name, String standard)
        {
            // Passes an empty program name, so this finds only options stored with programm = ''
            // and not those of a specific program.
            return LeseOption(name, "", standard);
        }

        public static String LeseOption(String name, String programm, String standard)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand("select wert from y42.optionen where name = @name and programm = @programm "
                    + "and id_benutzer = 0 and id_computer = 0", connection))
                {
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@programm", programm);
                    Object result = command.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches and DBNull.Value when the row's
                    // wert is NULL; both cases return standard.
                    if (result == null || DBNull.Value.Equals(result))
                    {
                        return standard;
                    }
                    return result.ToString();
                }
            }
        }

        public static void SchreibeOption(String name, String programm, String wert)
        {
            // Always writes the global row (user 0, computer 0) and replaces an existing value.
            SchreibeOption(name, 0, 0, programm, wert, "do update set wert = excluded.wert");
        }

        public static void SchreibeOptionWennSieNichtExistiert(String name, Int64 idBenutzer, Int64 idComputer, String programm, String wert)
        {
            // Keeps an existing row's value, so repeated calls only ever set the initial value.
            SchreibeOption(name, idBenutzer, idComputer, programm, wert, "do nothing");
        }

        private static void SchreibeOption(String name, Int64 idBenutzer, Int64 idComputer, String programm, String wert, String wennVorhanden)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                // PostgreSQL needs a unique constraint or index on exactly these four columns for
                // this conflict target. wennVorhanden is appended as raw SQL, and only the two
                // fixed strings of this class are passed in.
                using (NpgsqlCommand command = new NpgsqlCommand("insert into y42.optionen (name, id_benutzer, id_computer, programm, wert) "
                    + "values (@name, @idb, @idc, @programm, @wert) on conflict (name, id_benutzer, id_computer, programm) " + wennVorhanden, connection))
                {
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@idb", idBenutzer);
                    command.Parameters.AddWithValue("@idc", idComputer);
                    command.Parameters.AddWithValue("@programm", programm);
                    // A null wert is stored as SQL NULL, which LeseOption then reads back as its
                    // standard value.
                    command.Parameters.AddWithValue("@wert", (Object)wert ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
