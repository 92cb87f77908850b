/*
 * Reads a groove from a detail's XML element, scales and clamps its axis to the detail's length
 * and width, and measures its cross-section profile into a width, a depth and a label. It also
 * keeps a three-line outline for drawing. The constructor, reached through the FromElement
 * factory, keeps copies of the axis end points in BaseStart and BaseEnd. BuildContour always
 * starts again from these copies, so trims never add up and Restore brings back the full length.
 * Rotate moves the current and base points together, using the size of the detail selected in the
 * shared main context, so a later BuildContour follows the rotated position.
 */
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;
using ProGen.SYNONIX.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.Mvvm.POCO;
namespace ProGen.CIL.Geometry
{
    [Serializable]
    public class Groove
    {
        /// <summary>
        /// Fetched once when the type is first used. Rotate reads the selected detail's size and
        /// the turn-over mode from it, not from the detail passed to the constructor.
        /// </summary>
        private static readonly IMain mainContext = ServiceLocator.IMain;
        public static readonly Func<XElement, IDetailSource, Groove> FromElement = CreateFactory();
        /// <summary>
        /// Index and phase stay -1 until BuildContour is called with other values; the constructor
        /// and Restore set both back to -1.
        /// </summary>
        private int index = -1;
        private readonly string id;
        private int phase = -1;
        private GrooveDir direction;
        private IList<ISegment> contour;
        private IList<ISegment> segments;
        private string name;
        private bool side;
        private double len;
        private double width;
        private double minOffset;
        private double leadOffset;
        private double trailOffset;
        private string label;
        private string description;
        private Point2D startPoint;
        private Point2D endPoint;
        private Point2D baseStart;
        private Point2D baseEnd;
        private bool selected;
        protected Groove(XElement elem, IDetailSource det)
        {
            id = Guid.NewGuid().ToString();
            Name = elem.Element("name")?.Value;
            string Dir = elem.Element("dir")?.Value;
            // Only the exact values right and left set Side. Any other value, or a missing dir
            // element, leaves it false, the same as left.
            if (Dir == "right") { Side = true; }
            if (elem.Element("dir")?.Value == "left") { Side = false; }
            // Numbers may use a comma or a point as decimal separator. The comma becomes a point
            // and the text is parsed with the invariant culture; the start position is rounded to
            // one decimal.
            double x = Math.Round(Convert.ToDouble(elem.Element("contour-position")?.Element("x")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture), 1);
            double y = Math.Round(Convert.ToDouble(elem.Element("contour-position")?.Element("y")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture), 1);
            startPoint = new Point2D(x, y);
            Len = Convert.ToDouble(elem.Element("length")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
            x = Math.Round(Convert.ToDouble(elem.Element("dimension")?.Element("x")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture), 1);
            y = Math.Round(Convert.ToDouble(elem.Element("dimension")?.Element("y")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture), 1);
            // The dimension values multiply the detail's length and width rather than giving
            // absolute sizes. For example, a start X of 100, a multiplier of 1 and a length of 600
            // give an end X of 700, which the clamp below lowers to 600.
            endPoint = new Point2D(startPoint.X + x * det.Spec.Len, startPoint.Y + y * det.Spec.Wid);
            // A multiplier within 0.01 of plus or minus one means the groove runs to an edge, so
            // the end point is held inside 0 to the detail's length or width.
            if (Math.Abs(x - -1.0) < 0.01) { endPoint.X = Math.Max(0, endPoint.X); }
            if (Math.Abs(x - 1.0) < 0.01) { endPoint.X = Math.Min(det.Spec.Len, endPoint.X); }
            if (Math.Abs(y - -1.0) < 0.01) { endPoint.Y = Math.Max(0, endPoint.Y); }
            if (Math.Abs(y - 1.0) < 0.01) { endPoint.Y = Math.Min(det.Spec.Wid, endPoint.Y); }
            // Copied so that later changes to the current points do not reach the base points that
            // BuildContour rebuilds from.
            baseStart = new Point2D(startPoint);
            baseEnd = new Point2D(endPoint);
            // Moves down to the cross-section profile. If any of these elements is missing, elem
            // becomes null and the Elements call on the next line throws.
            elem = elem.Element("axis")
                ?.Element("segments")
                ?.Element("contour")
                ?.Element(EmbeddedStrings.LookupString(1733612624));
            // Each pair of neighbouring profile points becomes one line segment, so n points give
            // n - 1 segments. The width calculations below index the second segment, so they need
            // at least three points.
            int SegCnt = elem.Elements(EmbeddedStrings.LookupString(1733612550)).Elements("segment").Count();
            MinOffset = 0;
            Segments = new List<ISegment>();
            int i;
            for (i = 1; i < SegCnt; i++)
            {
                XElement SegElemPrev = elem.Elements(EmbeddedStrings.LookupString(1733612550)).Elements("segment").ElementAt(i - 1);
                double xp = Convert.ToDouble(SegElemPrev.Element("x")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                double yp = Convert.ToDouble(SegElemPrev.Element("y")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                XElement SegElemCurr = elem.Elements(EmbeddedStrings.LookupString(1733612550)).Elements("segment").ElementAt(i);
                double xc = Convert.ToDouble(SegElemCurr.Element("x")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                double yc = Convert.ToDouble(SegElemCurr.Element("y")?.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                Segments.Add(Segment.LineSegment(i-1,0, new Point2D(xp, yp), new Point2D(xc, yc)));
                // MinOffset keeps the lowest y of all profile points, starting from 0, so a
                // profile that never goes below zero gives a depth of 0.
                if(yp<MinOffset) { MinOffset = yp; }
                if (yc < MinOffset) { MinOffset = yc; }
            }
            // Width is the straight distance from the first to the last profile point, and width2
            // is the length of the second segment. When the two agree within 0.01, the two-value
            // label format is used.
            Width = Math.Round(Segments.First().P1.Dist(Segments.Last().P2), 1);
            double width2 = Math.Round(Segments[1].P1.Dist(Segments[1].P2), 1);
            MinOffset = Math.Round(Math.Abs(MinOffset), 1);
            if (Math.Abs(Width - width2) < 0.01)
            {
                // Replace removes every occurrence of ".0" in the formatted text, so a whole
                // number such as 8.0 appears as 8.
                Label = string.Format(Resource_SYNONIX.Str_GrooveExt1, Width, MinOffset).Replace(".0", string.Empty);
            }
            else
            {
                Label = string.Format(Resource_SYNONIX.Str_GrooveExt2, Width, width2, MinOffset).Replace(".0", string.Empty);
            }
            // Description is built before the side suffix is added, so it holds the label without
            // .1 or .2.
            Description = Label + ": " + Name;
            if (Side)
            {
                Label = Label + ".1";
            }
            else
            {
                Label = Label + ".2";
            }
            // An axis whose end X is within 0.01 of its start X counts as vertical. Every other
            // axis, including a diagonal one, counts as horizontal.
            Direction = Math.Abs(startPoint.X - endPoint.X) < 0.01 ? GrooveDir.Vertical : GrooveDir.Horizontal;
            if (Direction == GrooveDir.Vertical)
            {
                // Lead offset is the distance from the zero edge to the near side of the groove,
                // and trail offset is what remains. For example, length 600, start X 100 and width
                // 8 give lead 96 and trail 496.
                LeadOffset = Math.Round(startPoint.X - Width / 2, 1);
                TrailOffset = Math.Round(det.Spec.Len - LeadOffset - Width, 1);
            }
            if (Direction == GrooveDir.Horizontal)
            {
                // For horizontal grooves the trail offset is measured from the Y zero edge and the
                // lead offset from the far width edge, the reverse of the vertical case.
                TrailOffset = Math.Round(startPoint.Y - Width / 2, 1);
                LeadOffset = Math.Round(det.Spec.Wid - TrailOffset - Width, 1);
            }
            // Builds the untrimmed outline, with index and phase set to -1.
            BuildContour(-1, 0, 0, -1);
        }
        public int Index
        {
            get
            {
                return index;
            }
            private set
            {
                index = value;
            }
        }
        public string Id => id;
        public int Phase
        {
            get
            {
                return phase;
            }
            set
            {
                phase = value;
            }
        }
        public GrooveDir Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }
        public IList<ISegment> Contour
        {
            get
            {
                return contour;
            }
            set
            {
                contour = value;
            }
        }
        public IList<ISegment> Segments
        {
            get
            {
                return segments;
            }
            set
            {
                segments = value;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public bool Side
        {
            get
            {
                return side;
            }
            set
            {
                side = value;
            }
        }
        public double Len
        {
            get
            {
                return len;
            }
            set
            {
                len = value;
            }
        }
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        public double MinOffset
        {
            get
            {
                return minOffset;
            }
            set
            {
                minOffset = value;
            }
        }
        public double LeadOffset
        {
            get
            {
                return leadOffset;
            }
            set
            {
                leadOffset = value;
            }
        }
        public double TrailOffset
        {
            get
            {
                return trailOffset;
            }
            set
            {
                trailOffset = value;
            }
        }
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        public Point2D StartPoint
        {
            get
            {
                return startPoint;
            }
            set
            {
                startPoint = value;
            }
        }
        public Point2D EndPoint
        {
            get
            {
                return endPoint;
            }
            set
            {
                endPoint = value;
            }
        }
        public Point2D BaseStart
        {
            get
            {
                return baseStart;
            }
            set
            {
                baseStart = value;
            }
        }
        public Point2D BaseEnd
        {
            get
            {
                return baseEnd;
            }
            set
            {
                baseEnd = value;
            }
        }
        public virtual bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
            }
        }
        /// <summary>
        /// Rotates the outline segments and moves the current and base end points within the frame
        /// of the selected detail. Segments, the offsets and the label keep their values.
        /// </summary>
        public void Rotate(RotationDir dir)
        {
            Contour = Contour.Select(a => a.Rotate(dir)).ToList();

            // A turn-over puts the groove on the other face, so Side flips. This happens before
            // the switch, even for a TurnOverMode that moves no points.
            if (dir == RotationDir.Turn) { Side = !Side; }
            switch (dir)
            {
                case RotationDir.Left:
                    // A left turn maps (x, y) to (length - y, x). For example, with a length of
                    // 600 the point (100, 20) moves to (580, 100).
                    startPoint = new Point2D(mainContext.SelectedDet.Spec.Len - startPoint.Y, startPoint.X);
                    endPoint = new Point2D(mainContext.SelectedDet.Spec.Len - endPoint.Y, endPoint.X);
                    baseStart = new Point2D(mainContext.SelectedDet.Spec.Len - baseStart.Y, baseStart.X);
                    baseEnd = new Point2D(mainContext.SelectedDet.Spec.Len - baseEnd.Y, baseEnd.X);
                    Direction = Direction == GrooveDir.Vertical ? GrooveDir.Horizontal : GrooveDir.Vertical; break;
                case RotationDir.Right:
                    // A right turn maps (x, y) to (y, width - x).
                    startPoint = new Point2D(startPoint.Y, mainContext.SelectedDet.Spec.Wid - startPoint.X);
                    endPoint = new Point2D(endPoint.Y, mainContext.SelectedDet.Spec.Wid - endPoint.X);
                    baseStart = new Point2D(baseStart.Y, mainContext.SelectedDet.Spec.Wid - baseStart.X);
                    baseEnd = new Point2D(baseEnd.Y, mainContext.SelectedDet.Spec.Wid - baseEnd.X);
                    Direction = Direction == GrooveDir.Vertical ? GrooveDir.Horizontal : GrooveDir.Vertical; break;
                case RotationDir.Turn:
                    // Mode 0 mirrors the points across the length and mode 1 across the width. Any
                    // other mode leaves every point where it is.
                    switch (mainContext.Par.TurnOverMode)
                    {
                        case 0:
                            startPoint = new Point2D(mainContext.SelectedDet.Spec.Len - startPoint.X, startPoint.Y);
                            endPoint = new Point2D(mainContext.SelectedDet.Spec.Len - endPoint.X, endPoint.Y);
                            baseStart = new Point2D(mainContext.SelectedDet.Spec.Len - baseStart.X, baseStart.Y);
                            baseEnd = new Point2D(mainContext.SelectedDet.Spec.Len - baseEnd.X, baseEnd.Y); break;
                        case 1:
                            startPoint = new Point2D(startPoint.X, mainContext.SelectedDet.Spec.Wid - startPoint.Y);
                            endPoint = new Point2D(endPoint.X, mainContext.SelectedDet.Spec.Wid - endPoint.Y);
                            baseStart = new Point2D(baseStart.X, mainContext.SelectedDet.Spec.Wid - baseStart.Y);
                            baseEnd = new Point2D(baseEnd.X, mainContext.SelectedDet.Spec.Wid - baseEnd.Y); break;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dir), dir, null);
            }

        }
        /// <summary>
        /// Resets both end points from the base points, then shortens the axis by startTrim at its
        /// start and endTrim at its end, along its own direction. Stores an outline of three lines:
        /// the axis, and two copies shifted half the width to each side.
        /// </summary>
        public void BuildContour(int index, double startTrim, double endTrim, int phase)
        {
            Index = index;
            startPoint = new Point2D(baseStart);
            endPoint = new Point2D(baseEnd);
            Phase = phase;
            // A trim of zero or less leaves that end untouched.
            if (startTrim > 0) { startPoint = startPoint.PolarPoint(startTrim, startPoint.Dir(endPoint)); }
            if (endTrim > 0) { endPoint = endPoint.PolarPoint(endTrim, endPoint.Dir(startPoint)); }
            List<ISegment> newContour = new List<ISegment>
            {
                Segment.LineSegment(0, 0, startPoint, endPoint)
            };
            // k is the axis direction turned a quarter turn counter-clockwise; subtracting pi
            // gives the opposite side.
            double k = startPoint.Dir(endPoint) + Math.PI / 2;
            newContour.Add(Segment.LineSegment(1, 0, startPoint.PolarPoint(Width / 2, k), endPoint.PolarPoint(Width / 2, k)));
            k = k - Math.PI;
            newContour.Add(Segment.LineSegment(2, 0, startPoint.PolarPoint(Width / 2, k), endPoint.PolarPoint(Width / 2, k)));
            Contour = newContour;
        }
        /// <summary>
        /// Gives back the untrimmed contour.
        /// </summary>
        public void Restore()
        {
            BuildContour(-1, 0, 0, -1);
        }
        /// <summary>
        /// The constructor is protected: grooves come from this factory, whose POCO subclass
        /// raises change notifications for Selected.
        /// </summary>
        private static Func<XElement, IDetailSource, Groove> CreateFactory()
        {
            var elem = Expression.Parameter(typeof(XElement), "elem");
            var det = Expression.Parameter(typeof(IDetailSource), "det");
            // The constructor is protected, so it is looked up with non-public binding flags by
            // its exact parameter types.
            var ctor = typeof(Groove).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(XElement), typeof(IDetailSource) }, null);
            // The expression is a plain constructor call. ViewModelSource.Factory uses it to build
            // a delegate that creates the generated subclass with the same arguments.
            return ViewModelSource.Factory(Expression.Lambda<Func<XElement, IDetailSource, Groove>>(Expression.New(ctor, elem, det), elem, det));
        }
        public override string ToString()
        {
            return Name+" : "+ Label;
        }
    }
}
