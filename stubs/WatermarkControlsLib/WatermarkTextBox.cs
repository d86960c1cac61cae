// Ersatz für das Paket WatermarkControlsLib, das die Paketquelle nicht anbietet: das Suchfeld
// der Artikelübersicht braucht nur ein Textfeld.
using System.Windows.Controls;

namespace WatermarkControlsLib.Controls
{
    public class WatermarkTextBox : TextBox
    {
    }
}
