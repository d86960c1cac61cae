/*
 * Edits a single Marke record. The constructor loads it by id or starts a new one and fills the
 * name and remark boxes from it. The OK handler copies the boxes back into the same record,
 * rejects a blank or duplicate name, then updates or inserts it and closes.
 */
using System.Windows;
using System.Windows.Controls;
using Npgsql;
using y42Tools;
using y42Tools.Models.Std;
using Dapper;
using System.Data.Common;

namespace StammdatenVerwaltung.Fenster.Marken
{
  /// <summary>
  /// Interaktionslogik für Bearbeiten.xaml
  /// </summary>
  public partial class Bearbeiten : FensterMitHilfe
  {

    /// <summary>
    /// Record shared by both methods; its Id decides in Button_Ok_Click whether to update or
    /// insert.
    /// </summary>
    Marke daten;

    public Bearbeiten(long id)
    {
      Handbuch = "benutzer";
      HilfeDatei = "st-marken#bearbeiten";
      InitializeComponent();
      name.Focus();
      InitGui(id);
    }

    private void InitGui(long id)
    {
      using (var conn = new NpgsqlConnection(y42Tools.DB.ConnectionString))
      {
        conn.Open();
        // Any id of 0 or below opens an empty, unsaved record.
        if (id > 0)
          daten = conn.Get<Marke>(id);
        else
          daten = new Marke();

        name.Text = daten.Name;
        bemerkung.Text = daten.Bemerkung;
      }

    }

    private void Button_Ok_Click(object sender, RoutedEventArgs e)
    {
      using (var conn = new NpgsqlConnection(y42Tools.DB.ConnectionString))
      {
        conn.Open();
        // The edited text is written into daten before validation, so after a rejected attempt the
        // record already holds it.
        daten.Name = name.Text;
        daten.Bemerkung = bemerkung.Text;

        if(string.IsNullOrWhiteSpace(daten.Name))
        {
          MessageBox.Show("Bitte geben Sie einen Namen ein.", "Name benötigt", MessageBoxButton.OK, MessageBoxImage.Hand);
          name.Focus();
          return;
        }
        // The id != @id condition skips the record's own row, so saving an existing brand without
        // renaming it is not reported as a duplicate.
        if (conn.RecordCount<Marke>("Where name = @name and id != @id", new { name = daten.Name, id = daten.Id }) > 0)
        {
          MessageBox.Show("Eine Marke mit diesem Namen existiert bereits.\n\nBitte ändern Sie den Namen entsprechend ab.", "Marke bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Hand);
          name.Focus();
          return;
        }

        if (daten.Id > 0)
          conn.Update(daten);
        else
          conn.Insert(daten);

        this.Close();
      }
    }
  }
}
