/*
 * Maps a bool to a stroke dash pattern: false gives dashes and gaps of 3 stroke widths, true gives
 * a solid line, and any other value gives null.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace ProGen.UIL.Converters
{
    public class SideToDashConverter : ConverterBase
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            bool show;
            if (value is bool boolean) show = boolean; else return null;
            
            if (!show) return new DoubleCollection{3d,3d};
            return new DoubleCollection();
        }
    }
}
