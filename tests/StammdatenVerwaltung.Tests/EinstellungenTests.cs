/*
 * Checks that the settings setters persist at once: values written through SVSettings.Settings,
 * which saves after each set, must come back from a separately created Properties.Settings
 * instance.
 */
using System;
using Xunit;

namespace StammdatenVerwaltung.Tests
{
    public class EinstellungenTests
    {
        [Fact]
        public void Gesetzte_Einstellungen_liest_eine_neue_Instanz_wieder()
        {
            String ordner = "/tmp/bilder-" + Guid.NewGuid().ToString("N");

            SVSettings.Settings.BilderRoot = ordner;
            SVSettings.Settings.BilderMaxSize = 2.5M;

            var neu = new Properties.Settings();
            Assert.Equal(ordner, neu.BilderRoot);
            Assert.Equal(2.5M, neu.BilderMaxSize);
        }
    }
}
