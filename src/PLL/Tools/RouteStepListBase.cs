using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using ProGen.CIL.Models;
using ProGen.CIL.Tools;
using ProGen.Presentation.Details;

namespace ProGen.PLL.Tools
{
    /// <summary>
    /// The route steps of one panel. Steps are POCO RouteSteps, so setting their points computes
    /// their traces on the selected panel, which must be this list's panel.
    /// </summary>
    public class RouteStepListBase : ObservableCollection<RouteStep>
    {
        private readonly IDetailSource _det;

        public RouteStepListBase(IMain main, IDetailSource det)
        {
            Main = main;
            _det = det;
            HDS = new HDS(det);
        }

        public IMain Main { get; }

        public RouteStep ActiveStep { get; set; }

        public HDS HDS { get; }

        /// <summary>
        /// One router step around the whole blank contour: it begins and ends at the contour's
        /// first point.
        /// </summary>
        public void AutoRoute()
        {
            var bit = Main.Par.RouterBit ?? Main.Par.RouterList?.FirstOrDefault();
            if (bit == null)
            {
                ServiceLocator.INotifier.Error("Создание этапа маршрута.", "Ошибка.");
                return;
            }
            var start = _det.Spec.Contour.BlankSegments.First().P1;
            var step = ViewModelSource.Create<RouteStep>();
            step.Bit = bit;
            step.Depth = _det.Spec.Thk + Main.Par.RoutingDepth;
            step.Beg = start;
            step.End = start;
            Add(step);
        }

        /// <summary>
        /// With showMessage the user is asked first, and only Yes clears the route.
        /// </summary>
        public void ClearRoute(bool showMessage)
        {
            if (showMessage && ServiceLocator.INotifier.Question("Маршрут", "Удалить все этапы маршрута?") != MessageResult.Yes)
                return;
            Clear();
            _det.Spec.Contour.Routes.Clear();
        }

        /// <summary>
        /// Setting End again recomputes a step's trace.
        /// </summary>
        public void UpdateRoute()
        {
            foreach (var step in this.ToList())
            {
                var end = step.End;
                step.End = null;
                step.End = end;
            }
        }

        public void RefreshStepList()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// A step described by a Route element: Kind (Bit or Saw), Bit (a code of the router list),
        /// Beg and End ("x;y"), Direction (true reverses the trace). A bit that the router list
        /// lacks is reported and the step is skipped.
        /// </summary>
        public void Add(XElement node, DetType type)
        {
            var code = node.Attribute("Bit")?.Value;
            var bit = Main.Par.RouterList?.FirstOrDefault(b => b.Code == code);
            if (bit == null)
            {
                ServiceLocator.INotifier.Error("Создание этапа маршрута.", "Фреза {0} не найдена.", code);
                return;
            }
            var step = ViewModelSource.Create<RouteStep>();
            step.RouteKind = node.Attribute("Kind")?.Value == nameof(RouteKind.Saw) ? RouteKind.Saw : RouteKind.Bit;
            step.Bit = bit;
            step.Depth = _det.Spec.Thk + Main.Par.RoutingDepth;
            step.Beg = node.Attribute("Beg").Value.ToPoint2D();
            step.End = node.Attribute("End").Value.ToPoint2D();
            step.Direction = node.Attribute("Direction")?.Value.ToType<bool>() == true;
            Add(step);
        }

        public void Animate()
        {
            (_det as DetailViewModel)?.RouteAnimationService?.Animate();
        }
    }

    /// <summary>
    /// The steps one step groups.
    /// </summary>
    public class GroupRouteStepVM : RouteStepListBase
    {
        public GroupRouteStepVM(IMain main, IDetailSource det) : base(main, det)
        {
        }
    }

    /// <summary>
    /// The panel's drilling: how many holes each side has, and the groups of equal holes.
    /// </summary>
    public class HDS
    {
        private readonly IDetailSource _det;

        public HDS(IDetailSource det)
        {
            _det = det;
        }

        /// <summary>
        /// The number of holes on each side 0 to 5.
        /// </summary>
        public int[] GetArray()
        {
            var result = new int[6];
            foreach (var hole in _det.Spec.Holes.Where(h => h.Side >= 0 && h.Side < 6))
                result[hole.Side]++;
            return result;
        }

        /// <summary>
        /// One line per group of equal holes (Hole.Key) with its count.
        /// </summary>
        public string GetReport()
        {
            return string.Join("\n", _det.Spec.Holes.GroupBy(h => h.Key).Select(g => $"{g.Key}: {g.Count()}"));
        }
    }
}
