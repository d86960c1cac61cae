/*
 * Marks order positions as processed. The Ja handler takes a minute count from the Tag of the
 * selected combo box item. One UPDATE then sets in_wws_verarbeitet from 0 to 1 for positions whose
 * order is older than that. It then shows a message and closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using y42Tools;
using Npgsql;

namespace StammdatenVerwaltung.Fenster
{
  /// <summary>
  /// Interaktionslogik für AlsBearbeitetMarkieren.xaml
  /// </summary>
  public partial class AlsBearbeitetMarkieren : FensterMitHilfe
  {
    public AlsBearbeitetMarkieren()
    {
      Handbuch = "benutzer";
      HilfeDatei = "einstellungen";
      InitializeComponent();
    }



    private void Button_Ja_Click(object sender, RoutedEventArgs e)
    {
      // The Tag is converted to whole minutes; for example, a Tag of 60 covers orders created more
      // than one hour before y42.utc_now().
      int zeit = Convert.ToInt32((combobox_zeit.SelectedItem as ComboBoxItem).Tag);
      using (var conn = new NpgsqlConnection(y42Tools.DB.ConnectionString))
      {
        conn.Open();
        // Multiplying the -1 minute interval by @zeit moves the cutoff back by zeit minutes. Only
        // positions still at 0 are changed.
        using (var query = new NpgsqlCommand("update std.bestellpositionen set in_wws_verarbeitet = 1 where in_wws_verarbeitet = 0 AND id_bestellung in (select id from std.bestellungen where erstellt_am < (y42.utc_now() + interval '-1 minute' * @zeit))", conn))
        {
          query.Parameters.AddWithValue("@zeit", zeit);
          query.ExecuteNonQuery();
        }
      }
      MessageBox.Show("Sämtliche im System bestehenden Bestellungen wurden als \"bearbeitet\" markiert.", "Bestellungen markiert", MessageBoxButton.OK, MessageBoxImage.Asterisk);
      Close();
    }
  }
}
