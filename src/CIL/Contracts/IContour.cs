/*
 * Contract for a part contour: its kind, start point, three segment lists (DefSegments, Segments,
 * BlankSegments) and route steps, plus methods to restore it from XML with a specification, read
 * segments from a node, rotate it and return its segments reversed.
 */
using ProGen.CIL.Geometry;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace ProGen.CIL.Contracts
{
    public interface IContour
    {
        ContourType Type { get; set; }

        Point2D StartPoint { get; set; }

        List<ISegment> DefSegments { get; set; }

        List<ISegment> Segments { get; set; }
        
        List<ISegment> BlankSegments { get; set; }

        ObservableCollection<RouteStep> Routes { get; set; }

        bool Recover(XElement node, ISpecification specification);

        List<ISegment> ReadSegments(XElement node);

        void Rotate(RotationDir dir);

        List<ISegment> ReverseContour();
    }
}
