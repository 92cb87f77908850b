/*
 * Builds a WPF PathGeometry for the selected part's outline from a List<ISegment> or a single
 * ISegment. The figure starts at the first segment's P1, and each segment adds its P2 as a line or
 * an arc, so the segments must come in chain order. Points are flipped with
 * PointExtensions.FlipVertical against the Y extent read from the shared IMain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;
using ProGen.CIL.Geometry;

namespace ProGen.UIL.Converters
{
    public class ContourToPathConverter : ConverterBase
    {
        private static readonly IMain _main = ServiceLocator.IMain;

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null) return null;

            // Only a concrete List<ISegment> counts as a collection; any other sequence type falls
            // through to the null return.
            var segs = value as List<ISegment>;
            var segment = value as ISegment;

            if (segment == null && segs == null) return null;
            var segments = segs ?? new List<ISegment>(new[] { segment });

            if (!segments.Any()) return null;
            // Shift toward the centre on each axis; at 0 the points stay unchanged.
            const double linesWidth = 0d;

            // Len or Len0 bounds X, and Wid or Wid0 bounds Y and the flip; EdgeOffset picks the 0
            // variants.
            var width = _main.Par.EdgeOffset ? _main.SelectedDet.Spec.Len0 : _main.SelectedDet.Spec.Len;
            var length = _main.Par.EdgeOffset ? _main.SelectedDet.Spec.Wid0 : _main.SelectedDet.Spec.Wid;


            var pathSegments = new List<PathSegment>();
            double x, y;
            foreach (var s in segments)
            {
                x = s.P2.X;
                if (x > width / 2) x -= linesWidth;
                else x += linesWidth;
                y = s.P2.Y;
                if (y > length / 2) y -= linesWidth;
                else y += linesWidth;
                var p = new Point2D(x,y);
                switch (s.Type)
                {
                    case SegType.Line:
                        pathSegments.Add(new LineSegment(PointExtensions.FlipVertical(p, length), true));
                        break;
                    case SegType.Arc:
                        // Large-arc is set when Per exceeds π·R, about 31.4 for R = 10; RotDir
                        // above 0 sweeps counterclockwise, anything else clockwise.
                        var arc = new ArcSegment(PointExtensions.FlipVertical(p, length), new Size(s.R,s.R), 0d, s.Per > Math.PI * s.R, s.RotDir>0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true);
                        pathSegments.Add(arc);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(s.Type));
                }
            }
            x = segments[0].P1.X;
            if (x > width / 2) x -= linesWidth;
            else x += linesWidth;
            y = segments[0].P1.Y;
            if (y > length / 2) y -= linesWidth;
            else y += linesWidth;
            var p2 = new Point2D(x,y);
            // The figure is closed only when the first segment's start is Near the last segment's
            // end.
            var pathFigure = new PathFigure(PointExtensions.FlipVertical(p2, length), pathSegments,
                segments.First().P1.Near(segments.Last().P2));
            
            return new PathGeometry(new[] {pathFigure});
        }
    }
}
