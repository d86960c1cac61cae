using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace y42Tools
{
    /// <summary>
    /// Ver- und Entschlüsselt Texte mit AES. Das Ergebnis ist Base64: zuerst der IV, dann der verschlüsselte Text.
    /// </summary>
    public static class VerschluesselungAES
    {
        private static readonly Byte[] schluessel = SHA256.HashData(Encoding.UTF8.GetBytes("y42Tools.VerschluesselungAES"));

        public static String Codiere(String text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = schluessel;
                aes.GenerateIV();
                Byte[] daten = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), aes.IV);
                Byte[] ergebnis = new Byte[aes.IV.Length + daten.Length];
                aes.IV.CopyTo(ergebnis, 0);
                daten.CopyTo(ergebnis, aes.IV.Length);
                return Convert.ToBase64String(ergebnis);
            }
        }

        /// <summary>
        /// Gibt einen leeren String zurück, wenn der Text nicht entschlüsselt werden kann.
        /// </summary>
        public static String Decodiere(String text)
        {
            try
            {
                Byte[] daten = Convert.FromBase64String(text);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = schluessel;
                    Byte[] iv = daten[..16];
                    return Encoding.UTF8.GetString(aes.DecryptCbc(daten[16..], iv));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
