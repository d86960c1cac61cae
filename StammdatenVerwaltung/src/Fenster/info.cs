/*
 * Shows the product version of the running program and the connected data directory. The button
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;
using y42Tools;

namespace StammdatenVerwaltung.Fenster
{
  /// <summary>
  /// Interaktionslogik für Info.xaml
  /// </summary>
  public partial class Info : FensterMitHilfe
  {
    public Info()
    {
      this.Handbuch = "benutzer";
      this.HilfeDatei = "info";
      InitializeComponent();
   
      // The version comes from the ProductVersion of the entry assembly's file on disk. Its
      // CodeBase URI is turned into a local path, and the result is parsed into a Version.
      Version myAssemblyVersion = new Version(FileVersionInfo.GetVersionInfo(new Uri(Assembly.GetEntryAssembly().GetName().CodeBase).LocalPath).ProductVersion);
      textBlock_version.Text += " " + myAssemblyVersion.Major.ToString() + "." + myAssemblyVersion.Minor.ToString() + "." + myAssemblyVersion.Build.ToString();

      textBlock_DatenVerz.Text = "Mit diesem zaltetix-System verbundenes Datenverzeichnis: " + Datenverzeichnis.Pfad;
    }



    private void Button_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
