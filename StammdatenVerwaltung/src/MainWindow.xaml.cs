/*
 * Main window whose menu handlers each open one dialog modally with this window as owner, or close
 * this window. App switches ShutdownMode to OnMainWindowClose before showing it, so closing it
 * ends the program.
 */
using System.Windows;

namespace StammdatenVerwaltung
{
  /// <summary>
  /// Interaktionslogik für MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
    }

    private void Einstellungen_Click(object sender, RoutedEventArgs e)
    {
      new Fenster.Einstellungen { Owner = this }.ShowDialog();
    }

    private void AlsBearbeitetMarkieren_Click(object sender, RoutedEventArgs e)
    {
      new Fenster.AlsBearbeitetMarkieren { Owner = this }.ShowDialog();
    }

    private void Info_Click(object sender, RoutedEventArgs e)
    {
      new Fenster.Info { Owner = this }.ShowDialog();
    }

    private void Beenden_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
