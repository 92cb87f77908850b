/*
 * Divides the width given as the string parameter by the bound scale, so parameter "2" at scale 4
 * gives 0.5.
 */
using System;
using System.Globalization;

namespace ProGen.UIL.Converters
{
    public class ScaledStrokeConvertor : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scale = (double)value;
            var width = double.Parse((string)parameter);
            return width / scale;
        }
    }
}
