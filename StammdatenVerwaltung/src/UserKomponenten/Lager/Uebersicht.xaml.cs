using Npgsql;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using y42Tools;
using GUI = y42Tools.GUI;
using Tools = y42Tools.Tools;

namespace StammdatenVerwaltung.UserKomponenten.Lager
{
  /// <summary>
  /// Interaktionslogik für Uebersicht.xaml
  /// </summary>
  public partial class Uebersicht : UserControl
  {
    /// <summary>
    /// The table is filled in the constructor, so the grid already holds data when the control is
    /// first shown. No row is selected because id 0 is passed.
    /// </summary>
    public Uebersicht()
    {
      InitializeComponent();
      HoleLager();
    }


    /// <summary>
    /// Holt die Daten aus der Datenbank
    /// und stellt sie in der Tabelle dar
    /// </summary>
    /// <param name="id">gibt an welche Zeile ausgewählt wird</param>
    void HoleLager(long id = 0)
    {
      // A connection is opened for each load and released at the end of the using block.
      using (var sqlcon = new NpgsqlConnection(DB.ConnectionString))
      {
        sqlcon.Open();

        // Zustand der Tabelle auslesen
        string sort = "";

        // aktuell gespeicherte Sortierung sichern
        if (dataGrid_Lager.ItemsSource != null)
        {
          // The existing view's sort is captured before the new DataView replaces it. The new
          // view's Sort is empty and would lose the column order.
          sort = (dataGrid_Lager.ItemsSource as System.Data.DataView).Sort;
        }

        // Abfrage
        System.Data.DataTable dt = new System.Data.DataTable();
        using (var cmd = new NpgsqlCommand("select id, name, bemerkung from std.lager"
                                     , sqlcon))
        {
          var adapter = new NpgsqlDataAdapter(cmd);
          adapter.Fill(dt);
        }
        // Binding to DefaultView keeps the DataView and DataTable that the delete handler later
        // casts to and removes rows from.
        dataGrid_Lager.ItemsSource = dt.DefaultView;


        // Zustand der Tabelle wieder herstellen

        // gespeicherte Sortierung wieder herstellen
        GUI.SortDataGrid(dataGrid_Lager, sort);


        // Zeile an Id suchen und auswählen
        foreach (var row in dataGrid_Lager.Items)
        {
          // Ids are compared as text because the cell holds a boxed database value of unknown
          // numeric type. An id of 0 or -1 normally selects nothing.
          if ((row as System.Data.DataRowView).Row["id"].ToString() == id.ToString())
          {
            dataGrid_Lager.SelectedItem = row;
            dataGrid_Lager.Focus();
            break;
          }
        }

        // Button states are computed after the selection is restored, so they match the reloaded
        // rows.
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
      dataGrid_Lager.SelectedIndex = 0;
    }


    // eins vor
    private void Nav_vor_Click(object sender, RoutedEventArgs e)
    {
      // This moves forward only while a later row exists. With no selection (-1) on a non-empty
      // grid it selects the first row.
      if ((dataGrid_Lager.Items.Count - 1) > dataGrid_Lager.SelectedIndex)
        dataGrid_Lager.SelectedIndex++;
    }


    // eins zurück
    private void Nav_zurueck_Click(object sender, RoutedEventArgs e)
    {
      if (dataGrid_Lager.SelectedIndex > 0)
        dataGrid_Lager.SelectedIndex--;
    }


    // zum Ende
    private void Nav_ende_Click(object sender, RoutedEventArgs e)
    {
      // On an empty grid this sets -1, which leaves no row selected.
      dataGrid_Lager.SelectedIndex = dataGrid_Lager.Items.Count - 1;
    }


    // Aktualisieren
    private void Nav_reload_Click(object sender, RoutedEventArgs e)
    {
      // The selected id is kept so the same warehouse is selected again after reloading.
      int id = dataGrid_Lager.SelectedItem == null ? 0 : Convert.ToInt32((dataGrid_Lager.SelectedItem as System.Data.DataRowView).Row["id"]);
      HoleLager(id);
    }


    /// <summary>
    /// neues Lager erfassen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Nav_neu_Click(object sender, RoutedEventArgs e)
    {
      BearbeiteLager(true);
    }


    /// <summary>
    /// Lager bearbeiten
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Nav_bearbeiten_Click(object sender, RoutedEventArgs e)
    {
      BearbeiteLager();
    }


    /// <summary>
    /// mit DoppelClick auf Tabellenzeile ebenfalls
    /// Lager bearbeiten 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGrid_Lager_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      BearbeiteLager();
    }


    void BearbeiteLager(bool neuesLager = false)
    {
      // Editing an existing warehouse requires a selected row. New entries skip this check.
      if (!neuesLager && dataGrid_Lager.SelectedItem == null) return;

      // An id of -1 signals the dialog to create a new warehouse.
      int id = neuesLager
        ? -1
        : Convert.ToInt32((dataGrid_Lager.SelectedItem as System.Data.DataRowView).Row["id"]);

      var diag = new Fenster.Lager.Bearbeiten(id);
      diag.ShowDialog();

      // The reload runs after the modal dialog closes in every case. After a new entry (-1) no row
      // is selected.
      HoleLager(id);
    }


    /// <summary>
    /// Ein Lager löschen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Nav_loeschen_Click(object sender, RoutedEventArgs e)
    {
      using (var dbcon = new Npgsql.NpgsqlConnection(DB.ConnectionString))
      {
        dbcon.Open();

        // Prüfen ob die Zeile existiert
        var dvrow = dataGrid_Lager.SelectedItem as System.Data.DataRowView;
        // With no selection the handler returns before any query runs. The using block still
        // releases the connection.
        if (dvrow == null) return;

        // prüfen ob noch Artikel auf dem Lager gelistet sind
        var countArtikel = Dapper.SimpleCRUD
                .RecordCount<y42Tools.Models.Std.ArtikelLagerR>(dbcon
                  , new { IdLager = dvrow["id"] });
       
        // Mindestens ein Artikel gefunden
        if (countArtikel > 0)
        {
          // Meldung
          MessageBox.Show("In diesem Lager befinden sich noch Artikel.\n\n" +
                          "Es kann deshalb nicht gelöscht werden."
                          , "Löschen nicht möglich"
                          , MessageBoxButton.OK, MessageBoxImage.Hand);
         
          return;
        }


        // prüfen ob das Lager als Marktplatzlager
        // verwendet wird.
        var countMarktplatz = Dapper.SimpleCRUD
                .RecordCount<y42Tools.Models.Std.Marktplatz>(dbcon
                , "where lager_id = @id" +
                  " or lager_2_id = @id" +
                  " or lager_3_id = @id" +
                  " or lager_4_id = @id" +
                  " or lager_5_id = @id"
                  , new { id = dvrow["id"] });

        // Mindestens ein Marktplatz gefunden
        if (countMarktplatz > 0)
        {
          // Meldung
          MessageBox.Show("Dieses Lager ist noch mindestens einem" +
                          " Marktplatz zugeordnet.\n\n" +
                          "Es kann deshalb nicht gelöscht werden."
                          , "Löschen nicht möglich"
                          , MessageBoxButton.OK, MessageBoxImage.Hand);

          return;
        }

        // Confirmation comes only after both checks passed, so the user is not asked about a
        // deletion that would then be refused.
        var r = MessageBox.Show("Das Lager" +
                                $" [{dvrow["name"]}] wird gelöscht." +
                                "\n\nSoll der Vorgang fortgesetzt werden?", "Lager löschen",
                           MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (r == MessageBoxResult.Yes)
        {
          // The database delete comes first. The grid row is then removed from the bound table,
          // which keeps the sort and avoids a reload.
          Dapper.SimpleCRUD.Delete<y42Tools.Models.Std.Lager>
            (
              dbcon
              , dvrow["id"]
            );

          // Zeile aus Tabelle dataGrid entfernen
          (dataGrid_Lager.ItemsSource as System.Data.DataView).Table.Rows.Remove(dvrow.Row);
        }

      }
    }


    /// <summary>
    /// Zeilenauswahl geändert
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGrid_Lager_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UpdateGUI();
    }


    /// <summary>
    /// Ermittelt welche Bedienelemente nun aktiviert oder deaktiviert werden.
    /// </summary>
    void UpdateGUI()
    {
      // erste Zeile
      GUI.AktiviereButton(nav_anfang, dataGrid_Lager.SelectedIndex != 0);

      // eine Zeile nach vorn
      GUI.AktiviereButton(nav_zurueck, nav_anfang.IsEnabled);

      // letzte Zeile
      GUI.AktiviereButton(nav_ende, dataGrid_Lager.SelectedIndex != dataGrid_Lager.Items.Count - 1);

      // eine Zeile nach hinten
      GUI.AktiviereButton(nav_vor, nav_ende.IsEnabled);

      // Bearbeiten/Löschen
      GUI.AktiviereButton(nav_bearbeiten, dataGrid_Lager.SelectedIndex != -1);
      // Delete is enabled exactly when Edit is, which means only while a row is selected.
      GUI.AktiviereButton(nav_loeschen, nav_bearbeiten.IsEnabled);
    }


    /// <summary>
    /// nach der Sortierung auslösen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGrid_Lager_Sorting(object sender, DataGridSortingEventArgs e)
    {
      // Ausführen im Haupttthread der Anwendung
      // (ist notwendig, da die Ausführungsreihenfolge nicht sichergestellt werden kann wenn
      // die Funktion einfach nur im Konstruktor aufgerufen wird.
      this.Dispatcher.BeginInvoke(new Action(() =>
      {
        // The Sorting event fires before the rows are reordered. Queuing UpdateGUI on the
        // dispatcher lets it read the selection position after the sort.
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
      Hilfe.ZeigeHilfe("st-lager");
    }
    #endregion
  }
}
