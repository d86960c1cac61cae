/*
 * Edits an existing marketplace that was loaded by its id into one shared Marktplatz object.
 * InitGui fills the name and remark, then fills five price list boxes and five storage boxes. Each
 * box gets a placeholder with Id 0 plus the rows marked hat_automatik = 1, and then the stored id
 * is selected. A slot is visible only when the record gives it a label. The script button edits
 * the category script on the same object in a separate dialog. OK copies all values back, checks
 * that the name is present and not used by another marketplace, and writes the whole object with
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Npgsql;
using y42Tools;
using y42Tools.Models.Std;
using Dapper;

namespace StammdatenVerwaltung.Fenster.Marktplaetze
{
  /// <summary>
  /// Interaktionslogik für Bearbeiten.xaml
  /// </summary>
  public partial class Bearbeiten : FensterMitHilfe
  {
    /// <summary>
    /// Holds the record loaded in InitGui; the script button and OK both change this same object,
    /// and only OK writes it back.
    /// </summary>
    private Marktplatz daten;

    public Bearbeiten(long id)
    {
      Handbuch = "benutzer";
      HilfeDatei = "st-marktplaetze#bearbeiten";
      InitializeComponent();
      name.Focus();

      // InitGui must run after InitializeComponent because it fills the named controls.
      InitGui(id);
    }

    private void InitGui(long id)
    {
      using (var conn = new NpgsqlConnection(DB.ConnectionString))
      {
        conn.Open();
        // Get loads the row by its key, and every field and combo box below is filled from this
        // one object.
        daten = conn.Get<Marktplatz>(id);
      }

      name.Text = daten.Name;
      bemerkung.Text = daten.Bemerkung;

      // Info anzeigen, falls vorhanden
      if (!String.IsNullOrWhiteSpace(daten.InfoBeimBearbeiten))
      {
        info.Text = daten.InfoBeimBearbeiten;
      }
      else
      {
        info.Visibility = Visibility.Collapsed;
      }

      // Each price list slot follows the same order: set the paths, fill the items, then select
      // the stored id. The selection must come after filling, because SelectedValue only matches
      // an item already in the list; a stored id not among the items leaves the box unselected.
      PrepareComboBox(preisliste_1_id);
      FuellePreisliste(preisliste_1_id);
      preisliste_1_id.SelectedValue = daten.PreislisteId;

      PrepareComboBox(preisliste_2_id);
      FuellePreisliste(preisliste_2_id);
      preisliste_2_id.SelectedValue = daten.Preisliste2Id;

      PrepareComboBox(preisliste_3_id);
      FuellePreisliste(preisliste_3_id);
      preisliste_3_id.SelectedValue = daten.Preisliste3Id;

      PrepareComboBox(preisliste_4_id);
      FuellePreisliste(preisliste_4_id);
      preisliste_4_id.SelectedValue = daten.Preisliste4Id;

      PrepareComboBox(preisliste_5_id);
      FuellePreisliste(preisliste_5_id);
      preisliste_5_id.SelectedValue = daten.Preisliste5Id;


      // The five storage slots use the same steps with the storage rows.
      PrepareComboBox(lager_1_id);
      FuelleLager(lager_1_id);
      lager_1_id.SelectedValue = daten.LagerId;

      PrepareComboBox(lager_2_id);
      FuelleLager(lager_2_id);
      lager_2_id.SelectedValue = daten.Lager2Id;

      PrepareComboBox(lager_3_id);
      FuelleLager(lager_3_id);
      lager_3_id.SelectedValue = daten.Lager3Id;

      PrepareComboBox(lager_4_id);
      FuelleLager(lager_4_id);
      lager_4_id.SelectedValue = daten.Lager4Id;

      PrepareComboBox(lager_5_id);
      FuelleLager(lager_5_id);
      lager_5_id.SelectedValue = daten.Lager5Id;

      // A slot is shown only if the record gives it a label. For example, with just
      // PreislisteBezeichnung and LagerBezeichnung set, only slot 1 of each kind is visible.
      // Hidden boxes still keep their selection, and OK saves them too.
      ZeigeOderVersteckeComboBox(preisliste_1_name, preisliste_1_id, daten.PreislisteBezeichnung);
      ZeigeOderVersteckeComboBox(preisliste_2_name, preisliste_2_id, daten.Preisliste2Bezeichnung);
      ZeigeOderVersteckeComboBox(preisliste_3_name, preisliste_3_id, daten.Preisliste3Bezeichnung);
      ZeigeOderVersteckeComboBox(preisliste_4_name, preisliste_4_id, daten.Preisliste4Bezeichnung);
      ZeigeOderVersteckeComboBox(preisliste_5_name, preisliste_5_id, daten.Preisliste5Bezeichnung);

      ZeigeOderVersteckeComboBox(lager_1_name, lager_1_id, daten.LagerBezeichnung);
      ZeigeOderVersteckeComboBox(lager_2_name, lager_2_id, daten.Lager2Bezeichnung);
      ZeigeOderVersteckeComboBox(lager_3_name, lager_3_id, daten.Lager3Bezeichnung);
      ZeigeOderVersteckeComboBox(lager_4_name, lager_4_id, daten.Lager4Bezeichnung);
      ZeigeOderVersteckeComboBox(lager_5_name, lager_5_id, daten.Lager5Bezeichnung);

      // The automatic hint is hidden only when all ten labels are blank, that is when no slot is
      // visible at all.
      if (string.IsNullOrWhiteSpace(daten.PreislisteBezeichnung)
       && string.IsNullOrWhiteSpace(daten.Preisliste2Bezeichnung)
       && string.IsNullOrWhiteSpace(daten.Preisliste3Bezeichnung)
       && string.IsNullOrWhiteSpace(daten.Preisliste4Bezeichnung)
       && string.IsNullOrWhiteSpace(daten.Preisliste5Bezeichnung)
       && string.IsNullOrWhiteSpace(daten.LagerBezeichnung)
       && string.IsNullOrWhiteSpace(daten.Lager2Bezeichnung)
       && string.IsNullOrWhiteSpace(daten.Lager3Bezeichnung)
       && string.IsNullOrWhiteSpace(daten.Lager4Bezeichnung)
       && string.IsNullOrWhiteSpace(daten.Lager5Bezeichnung)
        )
      {
        hinweis_automatik.Visibility = Visibility.Collapsed;
      }
      else
      {
        hinweis_automatik.Visibility = Visibility.Visible;
      }
      UpdateGui();
    }

    /// <summary>
    /// Label and box are shown or collapsed together, and the label text comes from the record, not
    /// from the XAML.
    /// </summary>
    private void ZeigeOderVersteckeComboBox(Label label, ComboBox comboBox, string bezeichnung)
    {
      if (!string.IsNullOrWhiteSpace(bezeichnung))
      {
        label.Content = bezeichnung;
        label.Visibility = Visibility.Visible;
        comboBox.Visibility = Visibility.Visible;
      }
      else
      {
        label.Visibility = Visibility.Collapsed;
        comboBox.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Items display their Name and yield their Id as SelectedValue, which Button_Ok_Click casts to
    /// long?.
    /// </summary>
    private void PrepareComboBox(ComboBox comboBox)
    {
      comboBox.DisplayMemberPath = "Name";
      comboBox.SelectedValuePath = "Id";
      comboBox.SelectedValue = daten.LagerId;
      GUI.MakeComboBoxSearchable(comboBox);
    }

    /// <summary>
    /// The first item is the placeholder with Id 0, so choosing it stores 0 rather than null; after
    /// it come only the price lists with hat_automatik = 1. Clearing first keeps a repeated call
    /// from adding the items twice.
    /// </summary>
    private void FuellePreisliste(ComboBox comboBox)
    {
      using (var conn = new NpgsqlConnection(DB.ConnectionString))
      {
        comboBox.Items.Clear();
        // Das Null-Item erstellen
        Preisliste nullPreisliste = new Preisliste() { Id = 0, Name = "Keine Preisliste" };
        comboBox.Items.Add(nullPreisliste);

        conn.Open();
        // Die tatsächlichen Preislisten aus der DB holen
        IEnumerable<Preisliste> preislisten = conn.GetList<Preisliste>("where hat_automatik = 1");
        foreach (var preisliste in preislisten)
        {
          comboBox.Items.Add(preisliste);
        }
      }
    }

    /// <summary>
    /// Same scheme as FuellePreisliste: the placeholder Kein Lager with Id 0, then only storages
    /// with hat_automatik = 1.
    /// </summary>
    private void FuelleLager(ComboBox comboBox)
    {
      using (var conn = new NpgsqlConnection(DB.ConnectionString))
      {
        comboBox.Items.Clear();
        // Das Null-Item erstellen
        y42Tools.Models.Std.Lager nullLager = new y42Tools.Models.Std.Lager() { Id = 0, Name = "Kein Lager" };
        comboBox.Items.Add(nullLager);

        conn.Open();
        // Die tatsächlichen Lager aus der DB holen
        IEnumerable<y42Tools.Models.Std.Lager> lager = conn.GetList<y42Tools.Models.Std.Lager>("where hat_automatik = 1");
        foreach (var l in lager)
        {
          comboBox.Items.Add(l);
        }
      }
    }

    private void UpdateGui()
    {
    }

    private void Button_Ok_Click(object sender, RoutedEventArgs e)
    {
      using (var conn = new NpgsqlConnection(DB.ConnectionString))
      {
        conn.Open();

        // All values are copied into daten before the checks; if a check fails nothing is saved,
        // and the next OK copies them again.
        daten.Name = name.Text;
        daten.Bemerkung = bemerkung.Text;

        // A slot with nothing selected (its stored id is not in the list) keeps its stored id.
        daten.PreislisteId = (long?)preisliste_1_id.SelectedValue ?? daten.PreislisteId;
        daten.Preisliste2Id = (long?)preisliste_2_id.SelectedValue ?? daten.Preisliste2Id;
        daten.Preisliste3Id = (long?)preisliste_3_id.SelectedValue ?? daten.Preisliste3Id;
        daten.Preisliste4Id = (long?)preisliste_4_id.SelectedValue ?? daten.Preisliste4Id;
        daten.Preisliste5Id = (long?)preisliste_5_id.SelectedValue ?? daten.Preisliste5Id;

        // Worked example: choosing Kein Lager in slot 1 gives SelectedValue 0, so LagerId becomes
        // 0; only a box with no selection at all falls back to the stored value.
        daten.LagerId = (long?)lager_1_id.SelectedValue ?? daten.LagerId;
        daten.Lager2Id = (long?)lager_2_id.SelectedValue ?? daten.Lager2Id;
        daten.Lager3Id = (long?)lager_3_id.SelectedValue ?? daten.Lager3Id;
        daten.Lager4Id = (long?)lager_4_id.SelectedValue ?? daten.Lager4Id;
        daten.Lager5Id = (long?)lager_5_id.SelectedValue ?? daten.Lager5Id;

        // Pflichtfeldprüfung
        if (String.IsNullOrWhiteSpace(daten.Name))
        {
          MessageBox.Show("Bitte geben Sie einen Namen ein.",
            "Name benötigt", MessageBoxButton.OK, MessageBoxImage.Error);
          name.Focus();
          return;
        }

        // Duplicate check as in the new window. The own id is
        // excluded so the unchanged name passes.
        int count = conn.RecordCount<Marktplatz>("Where name = @name and id != @id", new { name = daten.Name, id = daten.Id });
        // A count above zero means another row already has this name.
        if (count > 0)
        {
          MessageBox.Show("Ein Marktplatz mit diesem Namen existiert bereits.\n\nBitte ändern Sie den Namen entsprechend ab.",
            "Marktplatz bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Error);
          name.Focus();
          return;
        }

        // Update writes the whole object, including ScriptKategorien if it was changed through the
        // script button beforehand.
        conn.Update(daten);

        // The window closes only after a successful update; a failed check returns earlier and
        // leaves it open.
        Close();
      }
    }

    private void ButtonScript_Click(object sender, RoutedEventArgs e)
    {
      // The category script is edited in the ScriptKategorien dialog, which sets ResultOk only
      // after the text compiled.
      var scr = new ScriptKategorien(daten.ScriptKategorien);
      scr.ShowDialog();
      if (scr.ResultOk)
      {
        // The new text is kept only in daten; it reaches the database only when OK is pressed
        // afterwards, and closing the window without OK drops it.
        daten.ScriptKategorien = scr.script.Text;
      }
    }
  }
}
