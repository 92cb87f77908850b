/*
 * Converts an Edge into a stroke width scaled by the global rate and the view scale.
 */
using System;
using System.Globalization;
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.UIL.Converters
{
    public class EdgeToThicknessConverter : ConverterBase
    {
        private static readonly IMain _main = ServiceLocator.IMain;

        public override object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Edge e) return null;
            if (e.Mat.Name == "-") return 0d;
            // For example, Thick 2, rate 1 and Scale 0.5 give (0.5+2)*1/0.5+1 = 6, while the
            // material named "-" gets 0.
            return (0.5+e.Mat.Thick) * _main.Par.EdgeThickRate / _main.Scale+1;
        }
    }
}
