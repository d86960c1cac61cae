using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Npgsql;
using y42Tools;

namespace StammdatenVerwaltung
{
  /// <summary>
  /// Interaktionslogik für App.xaml
  /// </summary>
  public partial class App : Application
  {
    private const string Programm = "StammdatenVerwaltung";

    private DispatcherTimer timerPing;

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // Beendet das Programm, wenn keine Lizenz aktiviert wird. Bis dahin steht ShutdownMode auf
      // OnExplicitShutdown, damit die Lizenz-Dialoge das Programm nicht beenden.
      Lizenz.TesteLizenz(Programm, "SV");

      // Diesen Arbeitsplatz melden und jede Minute erneut, damit TesteLizenz ihn mitzählt.
      MeldeArbeitsplatz();
      timerPing = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };
      timerPing.Tick += (s, args) => MeldeArbeitsplatz();
      timerPing.Start();

      MainWindow = new MainWindow();
      ShutdownMode = ShutdownMode.OnMainWindowClose;
      MainWindow.Show();
    }

    private void MeldeArbeitsplatz()
    {
      // Der Programmordner, wie Lizenz.TesteLizenz ihn bestimmt.
      string pfad = Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().GetName().CodeBase).LocalPath);
      using (var conn = new NpgsqlConnection(DB.ConnectionString))
      {
        conn.Open();
        using (var cmd = new NpgsqlCommand("insert into y42.module (id_benutzer, id_computer, name_modul, pfad_exe, ping) "
          + "values (@idb, @idc, @prog, @pfad, y42.utc_now()) "
          + "on conflict (id_benutzer, id_computer, name_modul, pfad_exe) do update set ping = excluded.ping", conn))
        {
          cmd.Parameters.AddWithValue("@idb", AktBenutzer.Id);
          cmd.Parameters.AddWithValue("@idc", AktComputer.Id);
          cmd.Parameters.AddWithValue("@prog", Programm);
          cmd.Parameters.AddWithValue("@pfad", pfad);
          cmd.ExecuteNonQuery();
        }
      }
    }
  }
}
