/*
 * Gives a hole's left drawing coordinate from its centre X, according to its side.
 */
using System;
using System.Globalization;
using System.Windows;
using ProGen.CIL.Contracts;

namespace ProGen.UIL.Converters
{
    public class HoleXConverter : ConverterBase
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if(value is not IHole hole) return null;
            // Sides 0, 2, 4 and 5 offset by the radius, so X 100 and Dia 8 give 96; side 3 offsets
            // by depth, and other sides keep X.
            if (hole.Side == 0 || hole.Side == 5) return hole.X - hole.Dia/2;
            if (hole.Side == 3) return hole.X - hole.Dep;
            if (hole.Side == 2  || hole.Side == 4) return hole.X - hole.Dia/2;
            return hole.X;
        }
    }
}
