/*
 * Lists the rows of std.marktplaetze in a DataGrid, with toolbar buttons to navigate, create,
 * edit, delete, reload and open help. HoleMarktplaetze rebuilds the whole table each time, keeps
 * the current sort and reselects a row by id. The create and edit paths open dialogs and then
 * reload with the affected id, so that row stays selected. UpdateGUI enables the buttons from the
 * selected index and runs after each load, selection change and sort.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Npgsql;
using y42Tools;
using y42Tools.Models.Std;
using System.Data.Common;
using Dapper;

namespace StammdatenVerwaltung.UserKomponenten.Marktplaetze
{
  using Lager = y42Tools.Models.Std.Lager;

  /// <summary>
  /// Interaktionslogik für Uebersicht.xaml
  /// </summary>
  
 
  public partial class Uebersicht : UserControl
  {
    public Uebersicht()
    {
      InitializeComponent();
      HoleMarktplaetze();
    }
   
    /// <summary>
    /// After loading, the row whose id equals id is selected and focused. The constructor passes
    /// the default 0.
    /// </summary>
    private void HoleMarktplaetze(int id = 0)
    {
      using (var conn = new NpgsqlConnection(y42Tools.DB.ConnectionString))
      {
        conn.Open();

        string sortString = "";

        // On the first load ItemsSource is still null, so no sort is carried over. Later loads
        // read the sort before the view is replaced.
        if (dataGrid_Marktplaetze.ItemsSource != null)
        {
          sortString = (dataGrid_Marktplaetze.ItemsSource as DataView).Sort;
        }
        DataTable dt = new DataTable();
        using (var query = new NpgsqlCommand(@"select id, name, bemerkung from std.marktplaetze", conn))
        {
          var da = new NpgsqlDataAdapter(query);
          da.Fill(dt);
          // Each load creates a new DataTable and view, which would drop the user's sort without
          // the saved string.
          dataGrid_Marktplaetze.ItemsSource = dt.DefaultView;
        }
        y42Tools.GUI.SortDataGrid(dataGrid_Marktplaetze, sortString);

        foreach (var item in dataGrid_Marktplaetze.Items)
        {
          // The ids are compared as strings, so the match does not depend on the numeric type of
          // the column.
          if ((item as DataRowView).Row["id"].ToString() == id.ToString())
          {
            dataGrid_Marktplaetze.SelectedItem = item;
            dataGrid_Marktplaetze.Focus();
            break;
          }
        }
        // Called directly because reselecting the same index may not raise SelectionChanged.
        UpdateGUI();
      }
    }

    private void Nav_anfang_Click(object sender, RoutedEventArgs e)
    {
      dataGrid_Marktplaetze.SelectedIndex = 0;
    }

    private void Nav_vor_Click(object sender, RoutedEventArgs e)
    {
      // With 5 rows and index 4, the test is 4 > 4, so the last row stays selected.
      if (dataGrid_Marktplaetze.Items.Count - 1 > dataGrid_Marktplaetze.SelectedIndex)
        dataGrid_Marktplaetze.SelectedIndex += 1;
    }

    private void Nav_zurueck_Click(object sender, RoutedEventArgs e)
    {
      // Leaves index 0 and index -1 (no selection) unchanged.
      if (dataGrid_Marktplaetze.SelectedIndex > 0)
        dataGrid_Marktplaetze.SelectedIndex -= 1;
    }

    private void Nav_ende_Click(object sender, RoutedEventArgs e)
    {
      // With an empty grid this sets -1, which means no selection.
      dataGrid_Marktplaetze.SelectedIndex = dataGrid_Marktplaetze.Items.Count - 1;
    }

    private void Nav_reload_Click(object sender, RoutedEventArgs e)
    {
      // Passes the selected row's id so the reload keeps that row selected, or 0 if nothing is
      // selected.
      int id = dataGrid_Marktplaetze.SelectedItem == null ? 0 : Convert.ToInt32((dataGrid_Marktplaetze.SelectedItem as DataRowView).Row["id"]);
      HoleMarktplaetze(id);
    }

    private void Nav_neu_Click(object sender, RoutedEventArgs e)
    {
      BearbeiteMarktplaetze(true);
    }

    private void Nav_bearbeiten_Click(object sender, RoutedEventArgs e)
    {
      BearbeiteMarktplaetze();
    }

    private void DataGrid_Marktplaetze_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      BearbeiteMarktplaetze();
    }

    /// <summary>
    /// A new marketplace needs at least one automatic price list and one automatic Lager. The Neu
    /// dialog then supplies the new id, and both paths open Bearbeiten with that id.
    /// </summary>
    private void BearbeiteMarktplaetze(bool neuerMarktplatz = false)
    {
      int id;

      if (neuerMarktplatz)
      {

        using (var conn = new NpgsqlConnection(y42Tools.DB.ConnectionString))
        {
          conn.Open();

          // Both checks run before the Neu dialog opens, so the user is stopped before entering
          // any data.
          if (conn.RecordCount<Preisliste>("where hat_automatik = 1") <= 0)
          {
            MessageBox.Show(@"Ein Markplatz kann lediglich mit Automatik-Preislisten verbunden werden.
Aktuell existiert keine Automatik-Preisliste im System.

Bitte legen Sie zuerst eine Automatik-Preisliste an und versuchen Sie es danach erneut.", "Neuer Marktplatz erstellen nicht möglich", MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
          }
          if (conn.RecordCount<Lager>("where hat_automatik = 1") <= 0)
          {
            MessageBox.Show(@"Ein Markplatz kann lediglich mit Automatik-Lagern verbunden werden.
Aktuell existiert kein Automatik-Lager im System.

Bitte legen Sie zuerst ein Automatik-Lager an und versuchen Sie es danach erneut.", "Neuer Marktplatz erstellen nicht möglich", MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
          }
        }

        var neu = new Fenster.Marktplaetze.Neu();
        neu.ShowDialog();
        // A null InsertId means no record was created, so there is nothing to edit.
        if (neu.InsertId == null)
          return;
        id = neu.InsertId.Value;
      }
      else
      {
        var row = dataGrid_Marktplaetze.SelectedItem as DataRowView;
        if (row == null)
          return;
        id = Convert.ToInt32(row.Row["id"]);
      }

      var win = new Fenster.Marktplaetze.Bearbeiten(id);
      win.ShowDialog();

      // Reloads even if the edit dialog was cancelled, selecting the created or edited
      // marketplace.
      HoleMarktplaetze(id);
    }

    private void Nav_loeschen_Click(object sender, RoutedEventArgs e)
    {
      using (var conn = new NpgsqlConnection(y42Tools.DB.ConnectionString))
      {
        conn.Open();

        var row = dataGrid_Marktplaetze.SelectedItem as DataRowView;
        // Returning here still closes the connection through the using block.
        if (row == null)
          return;
        // Counts articles in the marketplace's automatic store (hat_automatik = 1, the only kind
        // a marketplace can link); any such article blocks the delete.
        using (var query = new NpgsqlCommand(@"select count(*) from ((std.artikel_lager_r AS alr INNER JOIN std.lager AS l on  alr.id_lager = l.id) INNER JOIN std.marktplaetze AS mp on mp.lager_id = l.id)WHERE mp.id = @idm AND l.hat_automatik = 1", conn))
        {
          query.Parameters.AddWithValue("@idm", row["id"]);
          if(Convert.ToInt32(query.ExecuteScalar()) > 0)
          {
            MessageBox.Show(@"Es gibt noch mindestens einen Artikel in diesem Marktplatz.

Er kann deshalb nicht gelöscht werden.", "Löschen nicht möglich", MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
          }
        }
        if (MessageBox.Show("Der Marktplatz [" + row["name"].ToString() + "] wird gelöscht.\n\nSoll der Vorgang fortgesetzt werden?", "Marktplatz löschen", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
          // The row is removed from the database and from the local table without a reload, so the
          // sort and the other rows stay as they are.
          conn.Delete<Marktplatz>(row["id"]);
          (dataGrid_Marktplaetze.ItemsSource as DataView).Table.Rows.Remove(row.Row);
        }
      }
    
    }



    private void DataGrid_Marktplaetze_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UpdateGUI();
    }

    private void UpdateGUI()
    {
      // With no selection (index -1), first/back and end/forward stay enabled, while edit and
      // delete are disabled.
      GUI.AktiviereButton(nav_anfang, dataGrid_Marktplaetze.SelectedIndex != 0);
      GUI.AktiviereButton(nav_zurueck, nav_anfang.IsEnabled);
      GUI.AktiviereButton(nav_ende, dataGrid_Marktplaetze.SelectedIndex != dataGrid_Marktplaetze.Items.Count - 1);
      GUI.AktiviereButton(nav_vor, nav_ende.IsEnabled);
      GUI.AktiviereButton(nav_bearbeiten, dataGrid_Marktplaetze.SelectedIndex != -1);
      GUI.AktiviereButton(nav_loeschen, nav_bearbeiten.IsEnabled);
    }

    private void DataGrid_Marktplaetze_Sorting(object sender, DataGridSortingEventArgs e)
    {
      // The Sorting event fires before the grid reorders, so UpdateGUI is queued on the dispatcher
      // to read the index after the sort.
      Dispatcher.BeginInvoke(new Action(() => UpdateGUI()));
    }

    private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      GUI.VersteckeToolbarOverflow(sender as ToolBar);
    }

    private void Zeige_hilfe_Click(object sender, RoutedEventArgs e)
    {
      Hilfe.ZeigeHilfe("st-marktplaetze", null);
    }
  }
}
