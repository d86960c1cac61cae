using Npgsql;
using System;

namespace y42Tools
{
    /// <summary>
    /// Der angemeldete Benutzer als Zeile in y42.benutzer; beim ersten Aufruf wird er angelegt.
    /// </summary>
    public static class AktBenutzer
    {
        public static Int64 Id {
            get { return HoleOderLegeAn("benutzer", "login", Environment.UserName); }
        }

        /// <summary>
        /// Sucht die Zeile mit diesem Namen in der Tabelle (y42.benutzer oder y42.computer) und legt sie an, wenn es sie noch nicht gibt.
        /// </summary>
        internal static Int64 HoleOderLegeAn(String tabelle, String spalte, String wert)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand("insert into y42." + tabelle + " (" + spalte + ") values (@wert) on conflict (" + spalte + ") do nothing; "
                    + "select id from y42." + tabelle + " where " + spalte + " = @wert", connection))
                {
                    command.Parameters.AddWithValue("@wert", wert);
                    return Convert.ToInt64(command.ExecuteScalar());
                }
            }
        }
    }

    /// <summary>
    /// Dieser Computer als Zeile in y42.computer; beim ersten Aufruf wird er angelegt.
    /// </summary>
    public static class AktComputer
    {
        public static Int64 Id {
            get { return AktBenutzer.HoleOderLegeAn("computer", "name", Environment.MachineName); }
        }
    }
}
