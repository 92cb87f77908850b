/*
 * Returns null for every input, so the bound target always receives null.
 */
using System;
using System.Globalization;

namespace ProGen.UIL.Converters
{
    public class TestConverter : ConverterBase
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
