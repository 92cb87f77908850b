/*
 * Picks a brush for an edge material from the shared parameters' colour table, matched by
 * thickness; a material named "-" is transparent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.UIL.Converters
{
    public class EdgeColorConverter : ConverterBase
    {
        private static readonly IMain _main = ServiceLocator.IMain;

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if(value is not EdgeMat mat ) return null;
            if(mat.Name == "-") return Brushes.Transparent;
            // Takes the thinnest entry at least as thick as the material: with entries 0.4, 1 and
            // 2 and Thick 0.8 it picks 1; if none matches, the result is black.
            var el = _main.Par.EdgeList.OrderBy(a=>a.Thick).FirstOrDefault(a=>a.Thick>=mat.Thick);
            if (el != null) return new SolidColorBrush(Color.FromArgb(el.Color.A, el.Color.R, el.Color.G, el.Color.B));
            return Brushes.Black;
        }
    }
}
