/*
 * Attached to a RouteView, it moves the router ellipse's Center along the route path's geometry,
 * with the duration set at 200 units of route length per second. Animate flattens the path, sums
 * its segment lengths to size the duration and shows routerPath; Hide only collapses routerPath.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using DevExpress.Mvvm.UI;
using ProGen.UIL.Views;

namespace ProGen.UIL.Services
{
    public class ToolAnimationService : ServiceBase, IRouteAnimation
    {
        RouteView Trace => (RouteView)AssociatedObject;
        private PointAnimationUsingPath _animation;

        public void Animate()
        {
            if (_animation != null) _animation = null;
            if (Trace.trace.Data == null) return;
            // длина пути
            var p = Trace.trace.Data.GetFlattenedPathGeometry(1,ToleranceType.Absolute);
            // An empty route has no figure to start from.
            if (p.Figures.Count == 0) return;
            // Length is summed from the first figure's start, so points (0,0), (30,40) and
            // (30,100) give 50 + 60 = 110.
            var len = 0d;
            // посчитаем длину пути
            var p0 = p.Figures[0].StartPoint;
            foreach (var figure in p.Figures)
            {
                foreach (var segment in figure.Segments)
                {
                    if(segment is PolyLineSegment pol)
                        foreach (var point in pol.Points)
                        {
                            len += Math.Sqrt((point.X-p0.X)*(point.X-p0.X) + (point.Y-p0.Y)*(point.Y-p0.Y));
                            p0 = point;
                        }
                    if(segment is LineSegment lin)
                    {
                        var point = lin.Point;
                        len += Math.Sqrt((point.X-p0.X)*(point.X-p0.X) + (point.Y-p0.Y)*(point.Y-p0.Y));
                        p0 = point;
                    }
                }
            }
            p.Freeze();

            // Duration is the length divided by 200, so 1000 units take 5 seconds.
            _animation = new PointAnimationUsingPath
                { PathGeometry = p, Duration = TimeSpan.FromSeconds(len / 200) };
            // BeginAnimation replaces any animation already running on Center, so calling Animate
            // again restarts the movement.
            Trace.router.BeginAnimation(EllipseGeometry.CenterProperty, _animation);
            Trace.routerPath.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Trace.routerPath.Visibility = Visibility.Collapsed;
        }

       
    }
}
