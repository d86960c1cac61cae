using Npgsql;
using System;
using System.Security.Cryptography;
using System.Text;

namespace y42Tools
{
    public static class Tools
    {
        /// <summary>
        /// Der MD5-Hash eines Textes (UTF-8) als Hex-String.
        /// </summary>
        public static String CreateMD5(String text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// Die Id der Marke "Allgemein", die das System braucht (import_kennung 'System').
        /// Gibt es sie noch nicht, wird sie angelegt.
        /// </summary>
        public static Int64 IdMarkeAllgemein()
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand("insert into std.marken (name, import_kennung) values ('Allgemein', 'System') "
                    + "on conflict (name) where import_kennung = 'System' do nothing; "
                    + "select id from std.marken where name = 'Allgemein' and import_kennung = 'System'", connection))
                {
                    return Convert.ToInt64(command.ExecuteScalar());
                }
            }
        }
    }
}
