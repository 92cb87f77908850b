using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;

namespace ProGen.UIL.Views
{
    public partial class RouteView : UserControl
    {
        public RouteView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A click picks the nearest contour or groove point as the active step's Beg, then as
        /// its End.
        /// </summary>
        private void OnPanelClick(object sender, MouseButtonEventArgs e)
        {
            if (!(DataContext is IDetailSource det) || det.ActiveStep == null)
                return;
            var position = e.GetPosition(panel);
            var click = new Point2D(position.X, det.Spec.Wid - position.Y);
            var point = det.Spec.Contour.BlankSegments.Select(s => s.P1)
                .Concat(det.Spec.GrooveList.SelectMany(g => g.Contour.Skip(1)).SelectMany(s => new[] { s.P1, s.P2 }))
                .OrderBy(p => p.Dist(click))
                .FirstOrDefault();
            if (point == null)
                return;
            if (det.ActiveStep.Beg == null)
                det.ActiveStep.Beg = point;
            else if (det.ActiveStep.End == null)
                det.ActiveStep.End = point;
        }
    }
}
