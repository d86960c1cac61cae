/*
 * Tests the y42Tools license code against the test database and checks the results with direct SQL
 * through Db, which binds at most one value per statement.
 */
using System;
using Npgsql;
using Xunit;
using y42Tools;

namespace StammdatenVerwaltung.Tests
{
    /// <summary>
    /// Der Lizenzserver ist von hier aus nicht erreichbar; keine dieser Prüfungen schreibt eine gültige Lizenz.
    /// </summary>
    public class LizenzTests
    {
        [Fact]
        public void Installationskennung_wird_einmal_erzeugt_und_bleibt()
        {
            String kennung = Lizenz.Installationskennung;

            Assert.True(Guid.TryParse(kennung, out _));
            Assert.Equal(kennung, Lizenz.Installationskennung);
        }

        [Fact]
        public void Unerreichbarer_Server_gibt_ServerProblem_und_keine_Aktivierung()
        {
            Assert.True(Lizenz.HoleLizenzDatenVomServer("SV-TEST").ServerProblem);
            Assert.Equal("", Lizenz.AktiviereLizenz("SV-TEST", Lizenz.Installationskennung, true));
        }

        [Theory]
        [InlineData(false, "wurde in einem anderen yanis42-System aktiviert")]
        [InlineData(true, "ist abgelaufen")]
        public void SchreibeLizenz_entfernt_fremde_und_abgelaufene_Lizenz_und_meldet_es(Boolean abgelaufen, String grund)
        {
            String nummer = "SV-" + Guid.NewGuid().ToString("N");
            // The license row must exist beforehand, so the count below can show that
            // SchreibeLizenz deleted it.
            Db.Ausfuehren("insert into y42.lizenzen (programm, nummer, anz_benutzer, lic) values ('Test', @nummer, 5, '')", nummer);

            Lizenz.SchreibeLizenz(new LizenzDaten()
            {
                Nummer = nummer,
                Anz_benutzer = 5,
                Programm = "Test",
                Aktiviert_am = DateTime.Now,
                Installationskennung = abgelaufen ? Lizenz.Installationskennung : Guid.NewGuid().ToString(),
                LizenzAbgelaufen = abgelaufen
            });

            Assert.Equal(0L, Db.Wert("select count(*) from y42.lizenzen where nummer = @nummer", nummer));
            // The message must be in group 'ad' and contain the number followed later by the
            // reason text, as the LIKE pattern '%number%reason%' requires.
            Assert.Equal(1L, Db.Wert("select count(*) from y42.nachrichten where gruppe = 'ad' and text like '%' || @nummer || '%" + grund + "%'", nummer));
        }
    }

    /// <summary>
    /// Kurze SQL-Aufrufe gegen die Testdatenbank (DB.ConnectionString).
    /// </summary>
    internal static class Db
    {
        public static Object Wert(String sql, Object wert = null)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    if (wert != null)
                    {
                        command.Parameters.AddWithValue("@nummer", wert);
                    }
                    return command.ExecuteScalar();
                }
            }
        }

        public static void Ausfuehren(String sql, Object wert = null)
        {
            // Runs the statement through Wert and discards the scalar it returns.
            Wert(sql, wert);
        }
    }
}
