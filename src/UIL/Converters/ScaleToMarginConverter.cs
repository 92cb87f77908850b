/*
 * Turns a double scale into a uniform margin, so 1.5 gives 30 on every side; a value that is not a
 * double throws at the cast.
 */
using System;
using System.Globalization;
using System.Windows;

namespace ProGen.UIL.Converters
{
    public class ScaleToMarginConverter : ConverterBase
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var sc = (double)value;
            return new Thickness(20 * sc);
        }
    }
}
