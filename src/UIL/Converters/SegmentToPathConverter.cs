/*
 * Draws a single ISegment as its own PathGeometry. Unlike the contour converter, it always flips
 * against Spec.Wid, ignores EdgeOffset and never closes the figure.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.UIL.Converters
{
    public class SegmentToPathConverter : ConverterBase
    {
        private static readonly IMain _main = ServiceLocator.IMain;

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not ISegment segment) return null;
            PathSegment pathSegment;
            switch (segment.Type)
            {
                case SegType.Line:
                    pathSegment = new LineSegment(PointExtensions.FlipVertical(segment.P2, _main.SelectedDet.Spec.Wid),true);
                    break;
                case SegType.Arc:
                    // Same arc rules as the contour converter: large-arc when Per exceeds π·R, and
                    // counterclockwise when RotDir is above 0.
                    pathSegment= new ArcSegment(PointExtensions.FlipVertical(segment.P2, _main.SelectedDet.Spec.Wid), new Size(segment.R,segment.R), 0d, segment.Per > Math.PI * segment.R, segment.RotDir>0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(segment.Type));
            }

            // The figure starts at P1 and is left open, so a lone segment is never joined back to
            // its start.
            var pathFigure = new PathFigure(PointExtensions.FlipVertical(segment.P1, _main.SelectedDet.Spec.Wid),new []{pathSegment},false);
            return new PathGeometry(new[] { pathFigure });
        }
    }
}
