/*
 * Creates a new marketplace starting from an empty Marktplatz. Its first price list and first
 * storage are preset to the first rows marked hat_automatik = 1. OK checks that a name is given
 * and not already used, inserts the record and exposes its new key through InsertId.
 */
using Npgsql;
using y42Tools;
using y42Tools.Models.Std;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dapper;

namespace StammdatenVerwaltung.Fenster.Marktplaetze
{
  /// <summary>
  /// Interaktionslogik für Neu.xaml
  /// </summary>
  public partial class Neu : FensterMitHilfe
  {
    private Marktplatz daten;

    /// <summary>
    /// Null until an insert succeeds, so the caller can read it after the dialog closes to find the
    /// new row.
    /// </summary>
    public int? InsertId { get; private set; }

    public Neu()
    {
      Handbuch = "benutzer";
      HilfeDatei = "st-marktplaetze#neu";
      InitializeComponent();
      name.Focus();

      InitGui();
    }

    private void InitGui()
    {
      using (var conn = new NpgsqlConnection(DB.ConnectionString))
      {
        conn.Open();
        daten = new Marktplatz();

        name.Text = daten.Name;

        // Alpha braucht einen Wert
        var pl = conn.GetList<Preisliste>("where hat_automatik = 1");
        // First throws InvalidOperationException when no price list has hat_automatik = 1, so
        // opening the window needs at least one such list; the same holds for storages below.
        daten.PreislisteId = pl.First().Id;

        // Alpha braucht einen Wert
        var lager = conn.GetList<y42Tools.Models.Std.Lager>("where hat_automatik = 1");
        daten.LagerId = lager.First().Id;
      }
    }

    private void Button_Ok_Click(object sender, RoutedEventArgs e)
    {
      using (var conn = new NpgsqlConnection(DB.ConnectionString))
      {
        conn.Open();

        // Only the name is taken from the form; both preset ids are inserted as chosen in InitGui.
        daten.Name = name.Text;

        if (string.IsNullOrWhiteSpace(daten.Name))
        {
          MessageBox.Show("Bitte geben Sie einen Namen ein.",
            "Name benötigt", MessageBoxButton.OK, MessageBoxImage.Error);
          name.Focus();
          return;
        }

        // The id filter excludes the record itself, which matters when the same check is used for
        // editing.
        int count = conn.RecordCount<Marktplatz>("Where name = @name and id != @id", new { name = daten.Name, id = daten.Id });
        if (count > 0)
        {
          MessageBox.Show("Ein Marktplatz mit diesem Namen existiert bereits.\n\nBitte ändern Sie den Namen entsprechend ab.",
            "Marktplatz bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Error);
          name.Focus();
          return;
        }

        // Insert returns the new key, which is kept in InsertId before the window closes.
        InsertId = conn.Insert<Marktplatz>(daten);

        Close();
      }
    }
  }
}
