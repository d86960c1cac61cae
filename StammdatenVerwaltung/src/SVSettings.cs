namespace StammdatenVerwaltung.SVSettings
{
  /// <summary>
  /// Die Einstellungen des Programms; sie stehen in Properties.Settings (Benutzer-Einstellungen)
  /// und werden beim Setzen gespeichert.
  /// </summary>
  public static class Settings
  {
    public static string BilderRoot
    {
      get { return Properties.Settings.Default.BilderRoot; }
      set
      {
        Properties.Settings.Default.BilderRoot = value;
        Properties.Settings.Default.Save();
      }
    }

    public static decimal BilderMaxSize
    {
      get { return Properties.Settings.Default.BilderMaxSize; }
      set
      {
        Properties.Settings.Default.BilderMaxSize = value;
        Properties.Settings.Default.Save();
      }
    }
  }
}
