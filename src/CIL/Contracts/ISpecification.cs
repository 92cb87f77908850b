/*
 * Contract for a detail specification: sizes Len, Wid, Thk with Len0 and Wid0, a rectangle flag,
 * edge shift, contour, holes, grooves and edges. ReadData fills it from an XML node for a given
 * detail; the other methods rotate it or reset and delete holes and grooves.
 */
using ProGen.CIL.Common;
using ProGen.CIL.Geometry;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace ProGen.CIL.Contracts
{
    public interface ISpecification
    {
        double Len { get; set; }

        double Wid { get; set; }

        double Thk { get; set; }

        double Len0 { get; set; }

        double Wid0 { get; set; }

        bool IsRectangle { get; set; }

        Point2D EdgeShift { get; set; }

        IContour Contour { get; set; }

        ObservableCollection<IHole> Holes { get; set; }

        IList<Groove> GrooveList { get; set; }

        List<object> GrooveSelection { get; set; }

        IList<Edge> Edges { get; set; }


        void ReadData(IDetailSource det, XElement node);

        void Rotate(RotationDir dir);

        void ResetHoles();

        void ResetGrooves();

        /// <summary>
        /// The @ prefix lets the parameter be named group, a LINQ query keyword.
        /// </summary>
        void DeleteHoleGroup(string hash, HoleGroup @group);
    }
}
