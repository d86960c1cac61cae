using Npgsql;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using y42Tools;
using GUI = y42Tools.GUI;
using Tools = y42Tools.Tools;

namespace StammdatenVerwaltung.UserKomponenten.Lieferanten
{
  /// <summary>
  /// Interaktionslogik für Uebersicht.xaml
  /// </summary>
  public partial class Uebersicht : UserControl
  {
    /// <summary>
    /// Loading in the constructor means the table is filled before the control is first shown. No
    /// row is selected at that point, because id 0 is passed.
    /// </summary>
    public Uebersicht()
    {
      InitializeComponent();
      HoleLieferanten();
    }


    /// <summary>
    /// Holt die Daten aus der Datenbank
    /// und stellt sie in der Tabelle dar
    /// </summary>
    /// <param name="id"></param>
    void HoleLieferanten(int id = 0)
    {
      // The connection is opened only for this query and is closed again when the using block
      // ends.
      using (var sqlcon = new NpgsqlConnection(DB.ConnectionString))
      {
        sqlcon.Open();

        // Zustand der Tabelle auslesen
        string sort = "";

        // aktuell gespeicherte Sortierung sichern
        if (dataGrid_Lieferanten.ItemsSource != null)
        {
          // The sort must be read before ItemsSource is replaced. A new DataView starts with an
          // empty Sort, so the user's column order would otherwise be lost.
          sort = (dataGrid_Lieferanten.ItemsSource as DataView).Sort;
        }

        // Abfrage
        DataTable dt = new DataTable();
        using (var cmd = new NpgsqlCommand("select id, kennung, name, bemerkung from std.lieferanten", sqlcon))
        {
          var adapter = new NpgsqlDataAdapter(cmd);
          adapter.Fill(dt);
        }
        // The grid is bound to the DataTable's default view. Deleting works on this same table
        // later, so the binding type must stay DataView.
        dataGrid_Lieferanten.ItemsSource = dt.DefaultView;


        // Zustand der Tabelle wieder herstellen

        // gespeicherte Sortierung wieder herstellen
        GUI.SortDataGrid(dataGrid_Lieferanten, sort);


        // Zeile an Id suchen und auswählen
        foreach (var row in dataGrid_Lieferanten.Items)
        {
          // The match compares text because the id column comes back from the database as a boxed
          // value. With id 0 or -1 no row normally matches, so the selection stays empty.
          if ((row as DataRowView).Row["id"].ToString() == id.ToString())
          {
            dataGrid_Lieferanten.SelectedItem = row;
            dataGrid_Lieferanten.Focus();
            break;
          }
        }

        // This runs after the selection is restored so the button states match the reloaded rows.
        UpdateGUI();
      }
    }


    //**************************************************************************
    // EVENTHANDLER
    //**************************************************************************
    #region Navigations_Button

    // zum Anfang
    private void Nav_anfang_Click(object sender, RoutedEventArgs e)
    {
      dataGrid_Lieferanten.SelectedIndex = 0;
    }


    // eins vor
    private void Nav_vor_Click(object sender, RoutedEventArgs e)
    {
      // This guard stops at the last row. With no selection (-1) it moves to the first row, as
      // long as the grid is not empty.
      if ((dataGrid_Lieferanten.Items.Count - 1) > dataGrid_Lieferanten.SelectedIndex)
      {
        dataGrid_Lieferanten.SelectedIndex++;
      }
    }


    // eins zurück
    private void Nav_zurueck_Click(object sender, RoutedEventArgs e)
    {
      // With no selection (-1) or on the first row, nothing happens.
      if (dataGrid_Lieferanten.SelectedIndex > 0)
      {
        dataGrid_Lieferanten.SelectedIndex--;
      }
    }


    // zum Ende
    private void Nav_ende_Click(object sender, RoutedEventArgs e)
    {
      // On an empty grid this sets -1, which clears the selection.
      dataGrid_Lieferanten.SelectedIndex = dataGrid_Lieferanten.Items.Count - 1;
    }


    // Aktualisieren
    private void Nav_reload_Click(object sender, RoutedEventArgs e)
    {
      // The current id is passed on so the same record is selected again after reloading, if it
      // still exists.
      int id = dataGrid_Lieferanten.SelectedItem == null ? 0 : Convert.ToInt32((dataGrid_Lieferanten.SelectedItem as System.Data.DataRowView).Row["id"]);
      HoleLieferanten(id);
    }


    /// <summary>
    /// Neuen Lieferanten erfassen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Nav_neu_Click(object sender, RoutedEventArgs e)
    {
      BearbeiteLieferanten(true);
    }


    /// <summary>
    /// Lieferanten bearbeiten
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Nav_bearbeiten_Click(object sender, RoutedEventArgs e)
    {
      BearbeiteLieferanten();
    }


    /// <summary>
    /// mit DoppelClick auf Tabellenzeile ebenfalls
    /// Lieferanten bearbeiten 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGrid_Lieferanten_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      BearbeiteLieferanten();
    }


    void BearbeiteLieferanten(bool neuerLieferant = false)
    {
      Tools.IdMarkeAllgemein();

      // Editing needs a selected row. Only a new supplier may proceed without one.
      if (!neuerLieferant && dataGrid_Lieferanten.SelectedItem == null) return;

      // -1 tells the dialog to create a new record instead of loading one.
      int id = neuerLieferant
        ? -1
        : Convert.ToInt32((dataGrid_Lieferanten.SelectedItem as System.Data.DataRowView).Row["id"]);

      var diag = new Fenster.Lieferanten.Bearbeiten(id);
      diag.ShowDialog();

      // The reload runs after the modal dialog closes, whether or not anything was saved. For a
      // new record (-1) no row gets selected afterwards.
      HoleLieferanten(id);
    }


    /// <summary>
    /// Einen Lieferanten löschen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Nav_loeschen_Click(object sender, RoutedEventArgs e)
    {
      using (var dbcon = new Npgsql.NpgsqlConnection(DB.ConnectionString))
      {
        dbcon.Open();

        // Prüfen ob die Zeile existiert
        var dvrow = dataGrid_Lieferanten.SelectedItem as DataRowView;
        // Without a selected row there is nothing to check or delete. The early return inside
        // using still closes the connection.
        if (dvrow == null) return;

        // prüfen ob der Lieferant mit irgendeinem Artikel
        // verknüpft ist
        var countArtikel = Dapper.SimpleCRUD
                .RecordCount<y42Tools.Models.Std.Artikel>(dbcon
                  , new { HauptlieferantId = dvrow["id"] });

        // Mindestens ein Artikel gefunden
        if (countArtikel > 0)
        {
          // Meldung
          MessageBox.Show("Dieser Lieferant ist noch Hauptlieferant" +
                          " mindestens eines Artikels.\n\n" +
                          "Es kann deshalb nicht gelöscht werden."
                          , "Löschen nicht möglich"
                          , MessageBoxButton.OK, MessageBoxImage.Hand);

          return;
        }

        // Confirmation is asked only after the reference check passed, so the user is never asked
        // about a deletion that would be refused.
        var r = MessageBox.Show("Der Lieferant" +
                                $" [{dvrow["name"]}] wird gelöscht." +
                                "\n\nSoll der Vorgang fortgesetzt werden?", "Lieferant löschen",
                           MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (r == MessageBoxResult.Yes)
        {
          // The database row is deleted first. The grid row is then removed from the bound table,
          // so the current sort and the other rows stay as they are without a reload.
          Dapper.SimpleCRUD.Delete<y42Tools.Models.Std.Lieferant>
            (
              dbcon
              , dvrow["id"]
            );

          // Zeile aus Tabelle dataGrid entfernen
          (dataGrid_Lieferanten.ItemsSource as DataView).Table.Rows.Remove(dvrow.Row);
        }

      }
    }


    /// <summary>
    /// Zeilenauswahl geändert
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGrid_Lieferanten_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UpdateGUI();
    }


    /// <summary>
    /// Ermittelt welche Bedienelemente nun aktiviert oder deaktiviert werden.
    /// </summary>
    void UpdateGUI()
    {
      // erste Zeile
      GUI.AktiviereButton(nav_anfang, dataGrid_Lieferanten.SelectedIndex != 0);

      // eine Zeile nach vorn
      GUI.AktiviereButton(nav_zurueck, nav_anfang.IsEnabled);

      // letzte Zeile
      GUI.AktiviereButton(nav_ende, dataGrid_Lieferanten.SelectedIndex != dataGrid_Lieferanten.Items.Count - 1);

      // eine Zeile nach hinten
      GUI.AktiviereButton(nav_vor, nav_ende.IsEnabled);

      // Bearbeiten/Löschen
      GUI.AktiviereButton(nav_bearbeiten, dataGrid_Lieferanten.SelectedIndex != -1);
      // Delete follows the Edit state, so both need a selected row.
      GUI.AktiviereButton(nav_loeschen, nav_bearbeiten.IsEnabled);
    }


    /// <summary>
    /// nach der Sortierung auslösen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGrid_Lieferanten_Sorting(object sender, DataGridSortingEventArgs e)
    {
      // Ausführen im Haupttthread der Anwendung
      // (ist notwendig, da die Ausführungsreihenfolge nicht sichergestellt werden kann wenn
      // die Funktion einfach nur im Konstruktor aufgerufen wird.
      this.Dispatcher.BeginInvoke(new Action(() =>
      {
        // WPF raises Sorting before the rows are reordered. Deferring UpdateGUI through the
        // dispatcher lets it see the new SelectedIndex after the sort, which affects whether first
        // and last are enabled.
        UpdateGUI();
      }), null);
    }


    /// <summary>
    /// Wenn die Anzeige verkleinert wird, die Überlaufmenü-Buttons
    /// aller vorhandenen Toolbars verstecken, sonst anzeigen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      GUI.VersteckeToolbarOverflow(sender as ToolBar);
    }


    /// <summary>
    /// Die Hilfe aufrufen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Zeige_hilfe_Click(object sender, RoutedEventArgs e)
    {
      Hilfe.ZeigeHilfe("st-lieferanten");
    }
    #endregion
  }
}
