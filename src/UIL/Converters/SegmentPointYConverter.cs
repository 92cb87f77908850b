/*
 * Shifts a Y value by the selected part's Wid0 and a fixed 8, so Wid0 600 and y 50 give -558.
 */
using System;
using System.Globalization;
using System.Windows;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.UIL.Converters
{
    public class SegmentPointYConverter : ConverterBase
    {
        private static readonly IMain _main = ServiceLocator.IMain;

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var y = (double)value;
            return -_main.SelectedDet.Spec.Wid0+y-8;
        }
    }
}
