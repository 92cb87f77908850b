/*
 * Holds one panel's machining data and editing operations over it: sizes, edge list, contour,
 * grooves and holes, loaded from an XML element by ReadData. ReadData must run first. It stores
 * the detail source that RemoveGroove uses later, builds the contour with the IParameter given to
 * the constructor, and keeps a deferred, filtered sequence of read holes. ResetHoles builds the
 * editable Holes collection from that sequence. Rotate turns sizes, contour, grooves and holes
 * together, while SelectPoint, RemoveGroove, MakeGroove and ClearGroove work through the Selected
 * flags of holes, groove points and grooves. FindGroupedHoles narrows holes by hash, row and a
 * 32-unit step so that DeleteHoleGroup can remove them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using DevExpress.Mvvm.DataAnnotations;
using ProGen.CIL;
using ProGen.CIL.Calc;
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using ProGen.CIL.Tools;

namespace ProGen.PLL
{
    /// <summary>
    /// Machining data of one panel: size, contour, edges, grooves and holes, read from XML, plus
    /// the editor commands that act on them.
    /// </summary>
    public class Specification : ISpecification
    {
        /// <summary>
        /// Set by ReadData and used by RemoveGroove to reach the detail's specification, so
        /// RemoveGroove needs ReadData to have run first.
        /// </summary>
        private IDetailSource _det;
        /// <summary>
        /// Given once in the constructor and passed to every Contour that ReadData builds.
        /// </summary>
        private readonly IParameter _par;
        /// <summary>
        /// A deferred query, not a list: each enumeration clones the holes ReadHoles returned and
        /// reapplies the X filter, so every ResetHoles call gets fresh objects.
        /// </summary>
        private IEnumerable<IHole> _origHoles;
        /// <summary>
        /// Raw text of the Kind element, stored without conversion.
        /// </summary>
        private string _kind;
        private double _len;
        private double _wid;
        private double _thk;
        /// <summary>
        /// ReadData never assigns the initial sizes; they change only through their setters and the
        /// swap in Rotate.
        /// </summary>
        private double _len0;
        private double _wid0;
        private bool _isRectangle;
        private Point2D _edgeShift;
        private double _grooveBegMove;
        private double _grooveEndMove;
        private IContour _contour;
        private IList<Groove> _grooves;
        /// <summary>
        /// Created once in the constructor and exposed only through a getter, so the instance bound
        /// to it never changes; CanMakeGroove checks its count.
        /// </summary>
        private readonly ObservableCollection<Point2D> _grooveBegPoints;
        private readonly ObservableCollection<Point2D> _grooveEndPoints;
        private List<object> _grooveSelection;
        private bool _applyToAllGroove;
        private bool _applyToAllGrooveEnable;
        /// <summary>
        /// Null until ResetHoles or the Holes setter assigns it; ReadHoles, SelectPoint, Rotate and
        /// DeleteHoleGroup all read it.
        /// </summary>
        private ObservableCollection<IHole> _holes;
        private IList<Edge> _edges;

        /// <summary>
        /// Only the groove point collections and the parameter are set here; every other member
        /// keeps its default until ReadData or a setter runs.
        /// </summary>
        public Specification(IParameter parameter)
        {
            _grooveBegPoints = new ObservableCollection<Point2D>();
            _grooveEndPoints = new ObservableCollection<Point2D>();
            _par = parameter;
        }

        /// <summary>
        /// Длина
        /// </summary>
        public virtual double Len
        {
            get { return _len; }
            set { _len = value; }
        }

        /// <summary>
        /// Ширина
        /// </summary>
        public virtual double Wid
        {
            get { return _wid; }
            set { _wid = value; }
        }

        /// <summary>
        /// Толщина
        /// </summary>
        public virtual double Thk
        {
            get { return _thk; }
            set { _thk = value; }
        }

        /// <summary>
        /// Начальная длина
        /// </summary>
        public virtual double Len0
        {
            get { return _len0; }
            set { _len0 = value; }
        }

        /// <summary>
        /// Начальная ширина
        /// </summary>
        public virtual double Wid0
        {
            get { return _wid0; }
            set { _wid0 = value; }
        }

        /// <summary>
        /// Прямоугольность
        /// </summary>
        public virtual bool IsRectangle
        {
            get { return _isRectangle; }
            set { _isRectangle = value; }
        }

        /// <summary>
        /// Смещение по текущей грани
        /// </summary>
        public virtual Point2D EdgeShift
        {
            get { return _edgeShift; }
            set { _edgeShift = value; }
        }

        /// <summary>
        /// Отступ начала паза
        /// </summary>
        public virtual double GrooveBegMove
        {
            get { return _grooveBegMove; }
            set { _grooveBegMove = value; }
        }

        /// <summary>
        /// Отступ конца паза
        /// </summary>
        public virtual double GrooveEndMove
        {
            get { return _grooveEndMove; }
            set { _grooveEndMove = value; }
        }

        /// <summary>
        /// Контур детали
        /// </summary>
        public virtual IContour Contour
        {
            get { return _contour; }
            set { _contour = value; }
        }

        /// <summary>
        /// Список пазов
        /// </summary>
        public virtual IList<Groove> GrooveList
        {
            get { return _grooves; }
            set { _grooves = value; }
        }

        /// <summary>
        /// Точки начала пазов
        /// </summary>
        public virtual ObservableCollection<Point2D> GrooveBegPoints
        {
            get { return _grooveBegPoints; }
        }

        /// <summary>
        /// Точки конца пазов
        /// </summary>
        public virtual ObservableCollection<Point2D> GrooveEndPoints
        {
            get { return _grooveEndPoints; }
        }

        /// <summary>
        /// Выделенные точки
        /// </summary>
        public virtual List<object> GrooveSelection
        {
            get { return _grooveSelection; }
            set { _grooveSelection = value; }
        }

        /// <summary>
        /// Применить изменения ко всем пазам
        /// </summary>
        public virtual bool ApplyToAllGroove
        {
            get { return _applyToAllGroove; }
            set { _applyToAllGroove = value; }
        }

        /// <summary>
        /// Включить "Применить изменения ко всем пазам"
        /// </summary>
        public virtual bool ApplyToAllGrooveEnable
        {
            get { return _applyToAllGrooveEnable; }
            set { _applyToAllGrooveEnable = value; }
        }

        /// <summary>
        /// Коллекция скважин
        /// </summary>
        public virtual ObservableCollection<IHole> Holes
        {
            get { return _holes; }
            set { _holes = value; }
        }

        /// <summary>
        /// Рёбра контура
        /// </summary>
        public virtual IList<Edge> Edges
        {
            get { return _edges; }
            set { _edges = value; }
        }

        /// <summary>
        /// Чтение данных из XML
        /// </summary>
        public void ReadData(IDetailSource det, XElement node)
        {
            // Stored before anything is parsed, so the detail source is already kept even if a
            // read below throws.
            _det = det;

            // Each Element(...) call below throws NullReferenceException when that element is
            // missing. Sizes and edges come first: the contour is built against them.
            Len = node.Element("Length").Value.ToType<double>();
            Wid = node.Element("Width").Value.ToType<double>();
            Thk = node.Element("Thickness").Value.ToType<double>();

            _kind = node.Element("Kind").Value;
            // EdgeShift text is converted by ToPoint2D; the sizes, EdgeShift and both groove moves
            // go through their virtual setters.
            EdgeShift = node.Element("EdgeShift").Value.ToPoint2D();
            GrooveBegMove = node.Element("GrooveBeg").Value.ToType<double>();
            GrooveEndMove = node.Element("GrooveEnd").Value.ToType<double>();
            // Each Edge element yields one Edge from its Side (int) and Len (double) attributes,
            // with its material built from the same element, in document order.
            Edges = node.Elements("Edge")
                .Select(x => new Edge(x.Attribute("Side").Value.ToType<int>(), x.Attribute("Len").Value.ToType<double>()) { Mat = new EdgeMat(x) })
                .ToList();

            // Every read replaces any earlier contour with a new one built with the constructor's
            // parameter.
            Contour = new Contour(_par);
            // Recover receives this specification, whose sizes and edges are now set, and its
            // return value becomes the detail's error flag.
            det.HasError = Contour.Recover(node.Element("Contour"), this);
            // Writes the grooves field directly rather than through the GrooveList setter; each
            // Groove element is parsed by FromElement together with the detail source.
            _grooves = new List<Groove>(node.Elements("Groove").Select(x => Groove.FromElement(x, det)));

            // XElement.Value is the joined text of all descendants, so only an element whose whole
            // text is "0" gives no holes. ReadHoles runs now, while the Clone projection stays
            // deferred.
            _origHoles = node.Value is "0" or null ? new List<IHole>() : ReadHoles(node.Elements("Hole")).Select(t => t.Clone());

            // Keeps holes whose X modulo 32 lies within 0.1 of 9, 16 or 25. For example, X 41
            // gives 9 and X 80 gives 16, so both are kept, while X 50 gives 18 and is dropped.
            // Like the line above, this stays deferred until enumerated.
            _origHoles =
                _origHoles.Where(
                    x => Math.Abs(x.X % 32 - 9) < 0.1 || Math.Abs(x.X % 32 - 16) < 0.1 || Math.Abs(x.X % 32 - 25) < 0.1);
        }

        /// <summary>
        /// Операция поворота фигуры
        /// </summary>
        [Command(false)]
        public void Rotate(RotationDir dir)
        {
            // The whole panel turns. Left and right swap the sizes first, since the contour,
            // grooves and holes are mapped with the turned ones.
            if (dir != RotationDir.Turn)
            {
                (Len, Wid) = (Wid, Len);
                (Len0, Wid0) = (Wid0, Len0);
            }

            // The contour, every groove and every hole rotate in the same direction; Holes must
            // already be set, for example by ResetHoles, or the hole loop throws.
            Contour.Rotate(dir);

            foreach (var groove in GrooveList)
                groove.Rotate(dir);

            foreach (var hole in Holes)
                hole.Rotate(dir);
        }

        /// <summary>
        /// Операция сброса скважин
        /// </summary>
        [Command(false)]
        public void ResetHoles()
        {
            // Replaces _holes with a new collection built from _origHoles.
            _holes = new ObservableCollection<IHole>(_origHoles.Select(t => t.Clone()));
        }

        /// <summary>
        /// Выбор точки на фигуре
        /// </summary>
        [Command(false)]
        public void SelectPoint(Point2D point, string type)
        {
            // Each call rewrites every Selected flag: only items whose position matches point and
            // whose kind matches type stay selected, and grooves are always cleared. With type
            // "BegPoint", all holes and end points are deselected even if they sit at point, and
            // several holes at the same coordinates are selected together.
            foreach (var hole in Holes)
            {
                // Coordinates are compared by passing their difference to IsEqual rather than by
                // exact equality.
                hole.Selected = (hole.X - point.X).IsEqual(0) && (hole.Y - point.Y).IsEqual(0) && type == "Hole";
            }

            foreach (var begPoint in _grooveBegPoints)
            {
                // Begin and end points are matched with the == operator of Point2D, not with
                // IsEqual.
                begPoint.Selected = begPoint == point && type == "BegPoint";
            }

            foreach (var endPoint in _grooveEndPoints)
            {
                endPoint.Selected = endPoint == point && type == "EndPoint";
            }

            foreach (var groove in GrooveList)
            {
                groove.Selected = false;
            }
        }

        /// <summary>
        /// Удаление всех пазов
        /// </summary>
        public void ResetGrooves()
        {
            // Clear runs only when the list has items; GrooveList must still be non-null.
            if (GrooveList.Count > 0)
                GrooveList.Clear();
        }

        /// <summary>
        /// Удалить паз
        /// </summary>
        public void RemoveGroove()
        {
            // ToList takes a snapshot, because removing from GrooveList while enumerating it
            // directly would throw.
            foreach (var groove in GrooveList.Where(g => g.Selected).ToList())
            {
                // ClearGroove restores every groove still selected, not only this one. With two
                // grooves selected, the first pass restores both and removes the first, and the
                // second pass restores the remaining one again before removing it.
                ClearGroove();
                GrooveList.Remove(groove);

                // что бы удалился паз на модели
                _det.Spec.Contour = _det.Spec.Contour;
            }
        }

        /// <summary>
        /// Проверка возможности удаления паза
        /// </summary>
        public bool CanRemoveGroove()
        {
            // The ?. turns a null GrooveList into null, and null == true is false, so this reports
            // false before grooves exist.
            return GrooveList?.Where(g => g.Selected).Any() == true;
        }

        /// <summary>
        /// Удалить ряд скважин
        /// </summary>
        public void DeleteHoleGroup(string hash, HoleGroup group)
        {
            // Removal is by hash: every hole carrying a returned hash is removed, including holes
            // that the grouping steps filtered out.
            var hashArray = FindGroupedHoles(hash, group);

            // Takes a snapshot before removal for the same reason.
            foreach (var hole in Holes.Where(t => hashArray.Contains(t.Hash)).ToList())
                Holes.Remove(hole);
        }

        /// <summary>
        /// Spacing between holes in a row; FindGroupedHoles treats X offsets within 0.1 of a
        /// multiple of this value as on-step.
        /// </summary>
        private const double SystemStep = 32;

        /// <summary>
        /// Найти группы скважин замка
        /// </summary>
        private string[] FindGroupedHoles(string hash, HoleGroup group)
        {
            // The suffix stays empty when the group matches none of the five checks, and every
            // hash ends with an empty string, so no hole is dropped by the suffix test.
            var holeType = string.Empty;

            if (group == HoleGroup.Lock15)
                holeType = "_15";

            if (group == HoleGroup.Lock8)
                holeType = "_8";

            if (group == HoleGroup.LockExcenter)
                holeType = "_Excenter";

            if (group == HoleGroup.LockCLevel)
                holeType = "_CLevel";

            if (group == HoleGroup.LockVertical)
                holeType = "_Vertical";

            // Starts from the holes that carry the given hash.
            var result = Holes.Where(t => t.Hash == hash).ToArray();
            if (result.Length == 0)
                return new string[] { };

            // Rows follow the 32 mm system step, the one ReadData's filter keeps holes on.
            var hole = result.OrderByDescending(t => t.X).First();
            // Keeps holes on the rightmost hole's row (Y within 0.1) that lie whole steps to its
            // left. X here never exceeds the rightmost X, so the remainder is zero or negative,
            // hence Math.Abs. For example, with the rightmost X at 400, holes at 368 and 336 stay
            // and 350 (remainder -18) goes.
            result = result.Where(t => Math.Abs(t.Y - hole.Y) < 0.1 && Math.Abs((t.X - hole.X) % SystemStep) < 0.1).
                ToArray();

            // Every candidate already has the given hash, so this array holds just that hash.
            var hashArray = result.Select(t => t.Hash).Distinct().ToArray();

            // Selects again the full set of holes carrying those hashes, so the row filter above
            // does not carry into the suffix check.
            result = Holes.Where(t => hashArray.Contains(t.Hash)).ToArray();

            if (result.Length == 0)
                return new string[] { };

            var firstHole = result.OrderByDescending(t => t.X).First();
            // All candidates share one hash, so the suffix test keeps all of them or none, and the
            // rightmost hole always passes its own row test.
            result = result.Where(t => t.Hash.EndsWith(holeType) && Math.Abs(t.Y - firstHole.Y) < 0.1).ToArray();

            if (result.Length == 0)
                return new string[] { };

            hole = result.OrderByDescending(t => t.X).First();
            // The last pass keeps holes spaced from the rightmost one by whole multiples of the
            // system step.
            result = result.Where(t => Math.Abs((t.X - hole.X) % SystemStep) < 0.1).ToArray();

            // The result is the given hash when it exists in Holes and ends with the group's
            // suffix, and empty otherwise. For example, a hash ending in "_8" returns itself with
            // group Lock8 and nothing with group Lock15.
            return result.Select(t => t.Hash).Distinct().ToArray();
        }

        /// <summary>
        /// Сделать паз
        /// </summary>
        public void MakeGroove()
        {
            // Removes every selected groove from the list, with no Restore call and no contour
            // reassignment, unlike RemoveGroove.
            foreach (var groove in GrooveList.Where(g => g.Selected).ToList())
                GrooveList.Remove(groove);
        }

        /// <summary>
        /// Проверка возможности создания паза
        /// </summary>
        public bool CanMakeGroove()
        {
            // True as soon as any begin point exists; the collection is never null because the
            // constructor creates it.
            return GrooveBegPoints.Count > 0;
        }

        /// <summary>
        /// Очистить паз
        /// </summary>
        public void ClearGroove()
        {
            // Each selected groove reverts through its own Restore; the snapshot fixes which
            // grooves are visited before any Restore runs.
            foreach (var groove in GrooveList.Where(g => g.Selected).ToList())
            {
                groove.Restore();
            }
        }

        /// <summary>
        /// Проверка возможности очистки паза
        /// </summary>
        public bool CanClearGroove()
        {
            // Same test as CanRemoveGroove, so a null list also gives false here.
            return GrooveList?.Where(g => g.Selected).Any() == true;
        }

        /// <summary>
        /// Чтение данных по скважинам
        /// </summary>
        private IEnumerable<IHole> ReadHoles(IEnumerable<XElement> nodes)
        {
            var holes = new List<IHole>();

            foreach (var node in nodes)
            {
                var sideAttribute = node.Attribute("Side");
                // Elements without a Side attribute are skipped. Every kept element needs each
                // attribute its branch reads, because Value on a missing attribute throws.
                if (sideAttribute != null)
                {
                    var nodeSide = sideAttribute.Value.ToType<int>();

                    // Sides 7 to 10 read radius, direction and angle. Other sides read kind and
                    // roundness instead and set those three values to zero.
                    if (nodeSide == 7 || nodeSide == 8 || nodeSide == 9 || nodeSide == 10)
                    {
                        #region ВНЕШНИЕ

                        var nodeX = node.Attribute("X").Value.ToType<double>();
                        var nodeY = node.Attribute("Y").Value.ToType<double>();
                        var nodeR = node.Attribute("R").Value.ToType<double>();
                        var nodeZ = node.Attribute("Z").Value.ToType<double>();
                        var nodeDir = node.Attribute("Dir").Value.ToType<int>();
                        var nodeAngle = node.Attribute("Angle").Value.ToType<double>();

                        // On a first read Holes is still null, so ?. yields null and Dia and Dep
                        // come from the XML. On a later read, a hole already at the same X and Y
                        // keeps its current diameter and depth.
                        var loaded = Holes?.FirstOrDefault(t => Math.Abs(t.X - nodeX).IsEqual(0) && Math.Abs(t.Y - nodeY).IsEqual(0));

                        // External holes are built with kind 0 and the round flag set to true,
                        // whatever the XML holds.
                        var hole = new Hole(
                            loaded != null ? loaded.Dia : node.Attribute("Dia").Value.ToType<double>(),
                            loaded != null ? loaded.Dep : node.Attribute("Dep").Value.ToType<double>(),
                            nodeX,
                            nodeY,
                            nodeZ,
                            nodeSide,
                            0,
                            true,
                            nodeR,
                            nodeDir,
                            nodeAngle);

                        holes.Add(hole);

                        #endregion
                    }
                    else
                    {
                        #region ВНУТРЕННИЕ

                        // The side is parsed again from the attribute, giving the same value as
                        // nodeSide.
                        var hole = new Hole(
                            node.Attribute("Dia").Value.ToType<double>(),
                            node.Attribute("Dep").Value.ToType<double>(),
                            node.Attribute("X").Value.ToType<double>(),
                            node.Attribute("Y").Value.ToType<double>(),
                            node.Attribute("Z").Value.ToType<double>(),
                            node.Attribute("Side").Value.ToType<int>(),
                            node.Attribute("Kind").Value.ToType<int>(),
                            node.Attribute("IsRound").Value.ToType<bool>(),
                            0,
                            0,
                            0);

                        holes.Add(hole);

                        #endregion
                    }
                }
            }

            // Holes are returned in document order.
            return holes;
        }

        /// <summary>
        /// Расчет скважин
        /// </summary>
        private IEnumerable<IHole> HoleData(IEnumerable<XElement> nodes, double dia, double dep)
        {
            // Builds holes from the nodes taken four at a time.
            var holes = new List<IHole>();
            var items = nodes.ToList();

            // The node count must be a multiple of four; a trailing group of one to three nodes
            // makes items[i + 1] or a later index throw ArgumentOutOfRangeException.
            for (var i = 0; i < items.Count; i += 4)
            {
                var node0 = items[i];
                var node1 = items[i + 1];
                var node2 = items[i + 2];
                var node3 = items[i + 3];

                // The diameter is the mean of the node's Dia and dia, and the depth adds dep. For
                // example, Dia 8 with dia 10 gives 9, and Dep 12 with dep 3 gives 15. All four
                // nodes follow the same rule.
                var hole0 = new Hole((node0.Attribute("Dia").Value.ToType<double>() + dia) / 2,
                                     node0.Attribute("Dep").Value.ToType<double>() + dep,
                                     node0.Attribute("X").Value.ToType<double>(),
                                     node0.Attribute("Y").Value.ToType<double>(),
                                     node0.Attribute("Z").Value.ToType<double>(),
                                     node0.Attribute("Side").Value.ToType<int>(),
                                     node0.Attribute("Kind").Value.ToType<int>(),
                                     node0.Attribute("IsRound").Value.ToType<bool>());

                var hole1 = new Hole((node1.Attribute("Dia").Value.ToType<double>() + dia) / 2,
                                     node1.Attribute("Dep").Value.ToType<double>() + dep,
                                     node1.Attribute("X").Value.ToType<double>(),
                                     node1.Attribute("Y").Value.ToType<double>(),
                                     node1.Attribute("Z").Value.ToType<double>(),
                                     node1.Attribute("Side").Value.ToType<int>(),
                                     node1.Attribute("Kind").Value.ToType<int>(),
                                     node1.Attribute("IsRound").Value.ToType<bool>());

                var hole2 = new Hole((node2.Attribute("Dia").Value.ToType<double>() + dia) / 2,
                                     node2.Attribute("Dep").Value.ToType<double>() + dep,
                                     node2.Attribute("X").Value.ToType<double>(),
                                     node2.Attribute("Y").Value.ToType<double>(),
                                     node2.Attribute("Z").Value.ToType<double>(),
                                     node2.Attribute("Side").Value.ToType<int>(),
                                     node2.Attribute("Kind").Value.ToType<int>(),
                                     node2.Attribute("IsRound").Value.ToType<bool>());

                var hole3 = new Hole((node3.Attribute("Dia").Value.ToType<double>() + dia) / 2,
                                     node3.Attribute("Dep").Value.ToType<double>() + dep,
                                     node3.Attribute("X").Value.ToType<double>(),
                                     node3.Attribute("Y").Value.ToType<double>(),
                                     node3.Attribute("Z").Value.ToType<double>(),
                                     node3.Attribute("Side").Value.ToType<int>(),
                                     node3.Attribute("Kind").Value.ToType<int>(),
                                     node3.Attribute("IsRound").Value.ToType<bool>());

                // The holes are added in node order, so the output order matches the input.
                holes.Add(hole0);
                holes.Add(hole1);
                holes.Add(hole2);
                holes.Add(hole3);
            }

            return holes;
        }

        /// <summary>
        /// Парсинг данных Grove с широкой стороны
        /// </summary>
        private void EdgeSimple(XElement el)
        {
        }

        /// <summary>
        /// Автоматическое переворачивание паза
        /// </summary>
        private void AutoFlip()
        {
        }

        /// <summary>
        /// Автоматический поворот паза
        /// </summary>
        private void AutoRotate()
        {
        }

        /// <summary>
        /// Обновление величины смещения
        /// </summary>
        protected void OnEdgeShiftChanged()
        {
        }

        /// <summary>
        /// Обновление выделенных точек
        /// </summary>
        protected void OnGrooveSelectionChanged()
        {
        }

        /// <summary>
        /// Поворот Groovee относительно выделенной грани
        /// </summary>
        private void GrooveToEdgeRotation()
        {
        }

        /// <summary>
        /// Сверление на на верхней грани
        /// </summary>
        private void DrillOnTopEdge()
        {
        }

        /// <summary>
        /// Перевод выделенных точек в коллекцию Grooves
        /// </summary>
        private void CreateGrooveRoutePoints()
        {
        }

        private void ProcessBottomGroove(Groove t)
        {
            
        }

        private void ProcessSideGroove(Groove t)
        {
           
        }

    }
}
