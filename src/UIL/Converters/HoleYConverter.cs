/*
 * Gives a hole's top drawing coordinate by flipping Y against the selected part's Wid and then
 * offsetting by side.
 */
using System;
using System.Globalization;
using System.Windows;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.UIL.Converters
{
    public class HoleYConverter : ConverterBase
    {
        private static IMain _main = ServiceLocator.IMain;

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // With no selected part there is no reference width, so nothing is returned.
            if (_main.SelectedDet == null) return null;
            if(value is not IHole hole) return null;
            // Wid 600, Y 50 and Dia 10 give 545; side 2 subtracts depth instead, side 4 subtracts
            // nothing, and unknown sides give 0.
            if (hole.Side == 0 || hole.Side == 5) return _main.SelectedDet.Spec.Wid - hole.Y - hole.Dia/2;
            if (hole.Side == 2 ) return _main.SelectedDet.Spec.Wid - hole.Y - hole.Dep;
            if (hole.Side == 1 || hole.Side == 3) return _main.SelectedDet.Spec.Wid - hole.Y - hole.Dia/2;
            if (hole.Side == 4) return _main.SelectedDet.Spec.Wid - hole.Y;
            return 0;
        }

        
    }
}
