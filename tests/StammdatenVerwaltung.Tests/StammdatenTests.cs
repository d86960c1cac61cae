/*
 * Database tests of the master data models through the Dapper CRUD extensions. Each model makes a
 * round trip of insert, read, change, read and delete. Further tests cover the reference counts
 * checked before deleting, the duplicate-name check, the one-time creation of the Allgemein brand,
 * and the rows that go away with an article or price list. Names get a Guid suffix so that rows
 * from other tests or runs never match.
 */
using System;
using Dapper;
using Npgsql;
using Xunit;
using y42Tools;
using y42Tools.Models.Std;

namespace StammdatenVerwaltung.Tests
{
    /// <summary>
    /// Die Stammdaten gehen wie in ihren Fenstern durch Insert, Get, Update und Delete.
    /// </summary>
    public class StammdatenTests
    {
        private static String Name()
        {
            return "Test " + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Legt den Datensatz an, liest ihn, ändert ihn wie das Bearbeiten-Fenster, liest ihn wieder und löscht ihn.
        /// </summary>
        private static T Durchlauf<T>(T neu, Func<T, Int64> id, Action<T> aendern, Func<T, Object> wert) where T : class
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                // Insert returns a nullable int; Value takes it, and it widens to Int64 for Get,
                // Delete and the id comparison.
                Int64 neueId = conn.Insert(neu).Value;

                T gelesen = conn.Get<T>(neueId);
                // The id read back must equal the one Insert returned, which shows that the Id
                // property is mapped.
                Assert.Equal(neueId, id(gelesen));
                aendern(gelesen);
                conn.Update(gelesen);

                T geaendert = conn.Get<T>(neueId);
                // The changed property on the updated object must equal the one read after Update,
                // which proves that the column was written.
                Assert.Equal(wert(gelesen), wert(geaendert));

                conn.Delete<T>(neueId);
                // After Delete, Get finds no row and yields the default for a class, which is
                // null.
                Assert.Null(conn.Get<T>(neueId));
                // The re-read record is returned so that a test can check columns it did not
                // change.
                return geaendert;
            }
        }

        [Fact]
        public void Artikel()
        {
            var neu = new Artikel() { Artikelnummer = Name(), Bezeichnung = "Schraube", GrundpreisBezugMenge = 100, Gewicht = 0.5M };
            // GeaendertAm is set to a year-2000 date before Update, so the year check below can
            // tell whether the stored value replaced it.
            var geaendert = Durchlauf(neu, a => a.Id, a => { a.Bezeichnung = "Mutter"; a.GeaendertAm = new DateTime(2000, 1, 1); }, a => a.Bezeichnung);

            // MarkeId was never set on the new article, yet the stored row carries the id of the
            // Allgemein brand.
            Assert.Equal(Tools.IdMarkeAllgemein(), geaendert.MarkeId);
            Assert.Equal(neu.Artikelnummer, geaendert.Artikelnummer);
            Assert.Equal(0.5M, geaendert.Gewicht);
            // geaendert_am folgt jeder Änderung, was auch immer das Modell mitbringt.
            Assert.True(geaendert.GeaendertAm.Year > 2000);
        }

        [Fact]
        public void Lager()
        {
            Durchlauf(new Lager() { Name = Name(), HatAutomatik = 1, Script = "bestand = 1;" }, l => l.Id, l => l.Bemerkung = "geändert", l => l.Bemerkung);
        }

        [Fact]
        public void Lieferant()
        {
            Durchlauf(new Lieferant() { Name = Name(), HauptmarkeId = Tools.IdMarkeAllgemein() }, l => l.Id, l => l.Kennung = "K1", l => l.Kennung);
        }

        [Fact]
        public void Marke()
        {
            Durchlauf(new Marke() { Name = Name() }, m => m.Id, m => m.Bemerkung = "geändert", m => m.Bemerkung);
        }

        [Fact]
        public void Marktplatz()
        {
            Durchlauf(new Marktplatz() { Name = Name(), PreislisteBezeichnung = "Shop" }, m => m.Id, m => m.Lager3Id = 7, m => m.Lager3Id);
        }

        [Fact]
        public void Preisliste()
        {
            Durchlauf(new Preisliste() { Name = Name(), IstBrutto = 1 }, p => p.Id, p => p.Script = "preis = 1; referenzPreis = null;", p => p.Script);
        }

        [Fact]
        public void Steuersatz()
        {
            Durchlauf(new Steuersatz() { Kennung = 2, GueltigAb = new DateTime(2020, 1, 1), Satz = 0.07M }, s => s.Id, s => s.Satz = 0.19M, s => s.Satz);
        }

        [Fact]
        public void Loeschpruefung_mit_Objekt_zaehlt_nur_die_verweisenden_Zeilen()
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                Int64 marke = conn.Insert(new Marke() { Name = Name() }).Value;
                Int64 andereMarke = conn.Insert(new Marke() { Name = Name() }).Value;
                conn.Insert(new Artikel() { Bezeichnung = "A", MarkeId = marke });
                conn.Insert(new Lieferant() { Name = Name(), HauptmarkeId = marke });

                // Each anonymous property is matched case-insensitively to a model property and
                // compared with that property's mapped column. An article and a supplier point
                // only at the first brand, so its count is 1 and the second brand's count is 0.
                Assert.Equal(1, conn.RecordCount<Artikel>(new { MarkeId = marke }));
                Assert.Equal(0, conn.RecordCount<Artikel>(new { MarkeId = andereMarke }));
                Assert.Equal(1, SimpleCRUD.RecordCount<Lieferant>(conn, new { HauptmarkeId = marke }));
                Assert.Equal(0, SimpleCRUD.RecordCount<Lieferant>(conn, new { HauptmarkeId = andereMarke }));
            }
        }

        [Fact]
        public void Namenspruefung_laesst_den_Datensatz_selbst_aus()
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                var marke = new Marke() { Name = Name() };
                // The new id is stored on the object so that the check below can exclude the
                // record itself.
                marke.Id = conn.Insert(marke).Value;

                Assert.Equal(0, conn.RecordCount<Marke>("Where name = @name and id != @id", new { name = marke.Name, id = marke.Id }));
                // With id 0 the record's own row is not excluded, so its name counts once, giving
                // 1.
                Assert.Equal(1, conn.RecordCount<Marke>("Where name = @name and id != @id", new { name = marke.Name, id = 0L }));
            }
        }

        [Fact]
        public void IdMarkeAllgemein_legt_die_Marke_einmal_an()
        {
            Int64 id = Tools.IdMarkeAllgemein();

            // A second call must return the same id and leave a single row named Allgemein with
            // import_kennung System.
            Assert.Equal(id, Tools.IdMarkeAllgemein());
            Assert.Equal(1L, Db.Wert("select count(*) from std.marken where name = 'Allgemein' and import_kennung = 'System'"));
        }

        [Fact]
        public void Loeschen_entfernt_Bestaende_und_Preise()
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(DB.ConnectionString))
            {
                conn.Open();
                Int64 artikel = conn.Insert(new Artikel() { Bezeichnung = "A" }).Value;
                Int64 lager = conn.Insert(new Lager() { Name = Name() }).Value;
                Int64 preisliste = conn.Insert(new Preisliste() { Name = Name() }).Value;
                Int64 zweiterArtikel = conn.Insert(new Artikel() { Bezeichnung = "B" }).Value;
                conn.Execute("insert into std.artikel_lager_r (id_artikel, id_lager, bestand) values (@a, @l, 3)", new { a = artikel, l = lager });
                // The price list gets rows for both articles, so deleting the first article can be
                // shown to remove only its own price row.
                conn.Execute("insert into std.artikel_preislisten_r (id_artikel, id_preisliste, anzahl, preis) values (@a, @p, 1, 9.99), (@b, @p, 1, 5)",
                    new { a = artikel, b = zweiterArtikel, p = preisliste });

                // Delete issues only a delete on the article table, so the stock row and the
                // article's price row are removed by the database itself. The second article's
                // price row stays, hence the count of 1.
                conn.Delete<Artikel>(artikel);
                Assert.Equal(0, conn.RecordCount<ArtikelLagerR>(new { IdLager = lager }));
                Assert.Equal(1, conn.ExecuteScalar<Int32>("select count(*) from std.artikel_preislisten_r where id_preisliste = @p", new { p = preisliste }));

                conn.Delete<Preisliste>(preisliste);
                // Deleting the price list removes the remaining price row of the second article.
                Assert.Equal(0, conn.ExecuteScalar<Int32>("select count(*) from std.artikel_preislisten_r where id_artikel = @b", new { b = zweiterArtikel }));
            }
        }
    }
}
