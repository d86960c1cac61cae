/*
 * Edits two stored settings: the root folder for article images and the maximum image size. The
 * constructor copies the current values from SVSettings.Settings into the controls. OK writes them
 * back only after the folder passes both checks. The browse button only changes the text box, so a
 * folder picked there is still checked on OK.
 */
using System.Windows;
using System.Windows.Controls;
using StammdatenVerwaltung.SVSettings;
using y42Tools;

  namespace StammdatenVerwaltung.Fenster
{
  /// <summary>
  /// Interaktionslogik für Einstellungen.xaml
  /// </summary>
  public partial class Einstellungen : FensterMitHilfe
  {
    public Einstellungen()
    {
      this.Handbuch = "admin";
      this.HilfeDatei = "einstellungen";
      InitializeComponent();
      this.bilderRoot.Text = StammdatenVerwaltung.SVSettings.Settings.BilderRoot;
      bilder_max_size.Value = StammdatenVerwaltung.SVSettings.Settings.BilderMaxSize;
    }

    private void Button_Ok_Click(object sender, RoutedEventArgs e)
    {
      // The blank check comes first, so the existence check never receives an empty path.
      if (string.IsNullOrWhiteSpace(bilderRoot.Text))
      {
        MessageBox.Show("Bitte geben Sie einen Stamm-Ordner an, in dem sich die Artikelbilder zu Ihren Artikeln befinden.", "Stamm-Ordner fehlt", MessageBoxButton.OK, MessageBoxImage.Hand);
        bilderRoot.Focus();
        return;
      }
      if (!System.IO.Directory.Exists(bilderRoot.Text))
      {
        MessageBox.Show("Der von Ihnen angegebene Stamm-Ordner existiert nicht. Bitte wählen Sie ein existierendes Verzeichnis aus.", "Stamm-Ordner fehlerhaft", MessageBoxButton.OK, MessageBoxImage.Hand);
        bilderRoot.Focus();
        return;
      }
      // Both settings are written only after the folder checks pass. Closing the window any other
      // way leaves them unchanged.
      StammdatenVerwaltung.SVSettings.Settings.BilderRoot = bilderRoot.Text;
      StammdatenVerwaltung.SVSettings.Settings.BilderMaxSize = bilder_max_size.Value;
      this.Close();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.FolderBrowserDialog dia = new System.Windows.Forms.FolderBrowserDialog();
      dia.ShowNewFolderButton = true;
      // The dialog opens at the folder currently typed in the text box.
      dia.SelectedPath = bilderRoot.Text;
      dia.Description = "Bitte wählen Sie einen existierenden Stammordner für Ihre Artikelbilder aus - oder erstellen Sie einen Neuen.";
      // If the dialog is cancelled, the text box keeps its previous path.
      if (dia.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        bilderRoot.Text = dia.SelectedPath;
      }
    }
  }
}
