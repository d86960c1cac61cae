// Ersatz für das Paket NumericUpDownLib, das die Paketquelle nicht anbietet: Zahlenfelder, die
// als Text bearbeitet werden, mit der Eigenschaft Value, die das Programm liest und setzt.
using System.Globalization;
using System.Windows.Controls;

namespace NumericUpDownLib
{
    /// <summary>
    /// Ein Textfeld für eine Dezimalzahl; Text, der keine Zahl ist, gilt als 0.
    /// </summary>
    public class DecimalUpDown : TextBox
    {
        public decimal Value
        {
            get { return decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal wert) ? wert : 0; }
            set { Text = value.ToString(CultureInfo.CurrentCulture); }
        }
    }

    /// <summary>
    /// Ein Textfeld für eine ganze Zahl; Text, der keine Zahl ist, gilt als 0.
    /// </summary>
    public class LongUpDown : TextBox
    {
        public long Value
        {
            get { return long.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out long wert) ? wert : 0; }
            set { Text = value.ToString(CultureInfo.CurrentCulture); }
        }
    }
}
