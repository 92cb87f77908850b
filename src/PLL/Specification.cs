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
    /// Machining data of one panel: size, contour, edges, grooves and holes, read either from a
    /// detail or from XML, plus the editor commands that act on them.
    /// </summary>
    public class Specification : ISpecification
    {
        private static IMain _main;
        private IDetailSource _det;
        private readonly IParameter _par;
        private IEnumerable<IHole> _origHoles;
        private string _kind;
        private double _len;
        private double _wid;
        private double _thk;
        private double _len0;
        private double _wid0;
        private bool _isRectangle;
        private Point2D _edgeShift;
        private double _grooveBegMove;
        private double _grooveEndMove;
        private IContour _contour;
        private IList<Groove> _grooves;
        private readonly ObservableCollection<Point2D> _grooveBegPoints;
        private readonly ObservableCollection<Point2D> _grooveEndPoints;
        private List<object> _grooveSelection;
        private bool _applyToAllGroove;
        private bool _applyToAllGrooveEnable;
        private ObservableCollection<IHole> _holes;
        private IList<Edge> _edges;

        /// <summary>
        /// The point collections are created once and are readonly, so references handed out stay
        /// the same.
        /// </summary>
        public Specification(IParameter parameter)
        {
            _grooveBegPoints = new ObservableCollection<Point2D>();
            _grooveEndPoints = new ObservableCollection<Point2D>();
            _par = parameter;
        }

        /// <summary>
        /// One IMain is shared by all instances; it is created and initialized once, before the
        /// class is first used.
        /// </summary>
        static Specification()
        {
            _main = new CIL.Main();
            _main.Init();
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
            _det = det;

            // Each Element(...) call below throws NullReferenceException when that element is
            // missing.
            Contour = new ProGen.CIL.Contour(node.Element("Contour"));
            _grooves = new List<Groove>(node.Elements("Groove").Select(x => new Groove(x)));

            Len = node.Element("Length").Value.ToType<double>();
            Wid = node.Element("Width").Value.ToType<double>();
            Thk = node.Element("Thickness").Value.ToType<double>();

            _kind = node.Element("Kind").Value;
            EdgeShift = node.Element("EdgeShift").Value.ToPoint2D();
            GrooveBegMove = node.Element("GrooveBeg").Value.ToType<double>();
            GrooveEndMove = node.Element("GrooveEnd").Value.ToType<double>();

            // node.Value is the joined text of all descendants. Holes are read only when that text
            // is not exactly "0".
            _origHoles = node.Value is "0" or null ? new List<IHole>() : ReadHoles(node.Elements("Hole")).Select(t => t.Clone());

            // Keeps only holes whose X modulo 32 lies within 0.1 of 9, 16 or 25. For example, X =
            // 73 gives 73 % 32 = 9 and is kept, while X = 50 gives 18 and is dropped. The query is
            // deferred, so this filter and the Clone calls run again every time _origHoles is
            // enumerated, as in ResetHoles.
            _origHoles =
                _origHoles.Where(
                    x => Math.Abs(x.X % 32 - 9) < 0.1 || Math.Abs(x.X % 32 - 16) < 0.1 || Math.Abs(x.X % 32 - 25) < 0.1);
        }

        /// <summary>
        /// Чтение данных из детали
        /// </summary>
        public void ReadData(IDetailSource det)
        {
            _det = det;

            // Picks the smallest typical MaxSize that still covers Wid; sizes 16, 25 and 32 with
            // Wid = 20 give 25. Min throws InvalidOperationException when no size is large enough.
            Wid0 = _par.Spec.TypicalThickness.Where(t => t.MaxSize >= Wid).Min(t => t.MaxSize);

            // Len0 is looked up the same way only when Len is below 300; otherwise it is 0.
            Len0 = Len < 300
                ? _par.Spec.TypicalThickness.Where(t => t.MaxSize >= Len).Min(t => t.MaxSize)
                : 0;

            // True exactly when Wid0 is 34 or less.
            IsRectangle = Wid0 > 34 ? false : true;

            Contour = det.Body.Faces.First().Contour.Clone();
            GrooveList = new List<Groove>();

            // Indent points are taken in pairs: the even index starts a groove and the next one
            // ends it. An odd count makes ElementAt throw on the last pass. Points are appended
            // without clearing, so a second call adds to the earlier ones.
            for (var i = 0; i < Contour.P1.ToSegment(Contour.P2).GetIndentPoints(9).Count(); i += 2)
            {
                var shiftP = Contour.P1.ToSegment(Contour.P2).GetIndentPoints(9).ElementAt(i);
                var shiftP1 = Contour.P1.ToSegment(Contour.P2).GetIndentPoints(9).ElementAt(i + 1);

                _grooveBegPoints.Add(shiftP);
                _grooveEndPoints.Add(shiftP1);

            }

            Edges = new List<Edge>();

            foreach (var edge in det.Body.Faces.First().Edges)
            {
                // что бы не выводились нулевые ребра
                if (Math.Round(edge.GetLength(), 1) == 0) continue;

                var sideType = det.IsBlockDet ? det.GetSideType() : 1;

                var offsetX = 0d;

                if (sideType == 1)
                {
                    // Both rounded radii give the same offset, and any other radius leaves 0. This
                    // applies only for sideType 1, which non-block details always have.
                    switch (Math.Round(edge.Radius))
                    {
                        case 17: // Рассеянный шов
                            offsetX = 9;
                            break;
                        case 8: // Плотный шов
                            offsetX = 9;
                            break;
                    }
                }

                Point2D p1, p2, p1b, p2b;

                // Ends are placed along the side from the offset and back by the edge length. The
                // stored points lie 20 further along.
                if (det.IsAngleDet && edge.IsLinear)
                {
                    p1 = det.CalcZeroNb(det.Side, offsetX);
                    p2 = det.CalcZeroNb(det.Side, offsetX - edge.GetLength());

                    p1b = det.CalcZeroNb(det.Side, offsetX + 20);
                    p2b = det.CalcZeroNb(det.Side, offsetX + 20 - edge.GetLength());
                }
                else
                {
                    p1 = det.Contour.Closet(edge.P1.ToOrtho(det.Side).ToPoint2D()).P1;
                    p2 = det.Contour.Closet(p1).P2;

                    // Only the points shifted 9 in X are stored in the edge.
                    p1b = (p1 + new Vector2D(9, 0));
                    p2b = (p2 + new Vector2D(9, 0));

                }

                var edgeData = new Edge();
                edgeData.BegPoint = p1b;
                edgeData.EndPoint = p2b;


                // Line edges keep no radius.
                if (edge is LineEdge)
                {
                    edgeData.IsLine = true;
                    Edges.Add(edgeData);
                    continue;
                }

                edgeData.Radius = edge.Radius;
                edgeData.IsLine = false;
                Edges.Add(edgeData);

            }

            // First() throws when there is no material. Rectangular blocks always get "LDSP".
            _kind = _main.Mats.First().Kind;

            if (_det.IsBlockDet && det.IsRectBlock)
                _kind = "LDSP";
        }

        /// <summary>
        /// Операция поворота фигуры
        /// </summary>
        [Command(false)]
        public void Rotate(RotationDir dir)
        {
            // Only selected grooves and holes are turned.
            foreach (var groove in GrooveList)
            {
                if (groove.Selected)
                    groove.Rotate(dir);
            }

            foreach (var hole in Holes)
            {
                if (hole.Selected)
                    hole.Rotate(dir);
            }
        }

        /// <summary>
        /// Операция сброса скважин
        /// </summary>
        [Command(false)]
        public void ResetHoles()
        {
            // Replaces _holes with a new collection built from _origHoles. Z is set to the detail
            // center before the holes are passed to the detail.
            _holes = new ObservableCollection<IHole>(_origHoles.Select(t => t.Clone()));
            _holes.SetZ(_det.Center.Z);
            _det.AddHoles(_holes);
        }

        /// <summary>
        /// Выбор точки на фигуре
        /// </summary>
        [Command(false)]
        public void SelectPoint(Point2D point, string type)
        {
            foreach (var hole in Holes)
            {
                // Only the item matching both the point and the type stays selected. All other
                // items, and every groove, are deselected. Holes match by X and Y through IsEqual;
                // begin and end points match by ==.
                hole.Selected = (hole.X - point.X).IsEqual(0) && (hole.Y - point.Y).IsEqual(0) && type == "Hole";
            }

            foreach (var begPoint in _grooveBegPoints)
            {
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
            if (GrooveList.Count > 0)
                GrooveList.Clear();
        }

        /// <summary>
        /// Удалить паз
        /// </summary>
        public void RemoveGroove()
        {
            // ToList takes a snapshot, because removing from GrooveList while enumerating it
            // directly would throw. The body is rebuilt once, after all removals.
            foreach (var groove in GrooveList.Where(g => g.Selected).ToList())
            {
                _det.Spec.ClearGroove();
                GrooveList.Remove(groove);

                // что бы удалился паз на модели
                _det.Spec.Contour = _det.Spec.Contour;
            }

            _det.BuildBody();
        }

        /// <summary>
        /// Проверка возможности удаления паза
        /// </summary>
        public bool CanRemoveGroove()
        {
            // Returns false when GrooveList is null.
            return GrooveList?.Where(g => g.Selected).Any() == true;
        }

        /// <summary>
        /// Удалить ряд скважин
        /// </summary>
        public void DeleteHoleGroup(string hash, HoleGroup group)
        {
            var hashArray = FindGroupedHoles(hash, group);

            // Takes a snapshot before removal for the same reason; the body is rebuilt once
            // afterwards.
            foreach (var hole in Holes.Where(t => hashArray.Contains(t.Hash)).ToList())
                Holes.Remove(hole);

            _det.BuildBody();
        }

        /// <summary>
        /// Найти группы скважин замка
        /// </summary>
        private string[] FindGroupedHoles(string hash, HoleGroup group)
        {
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

            var result = Holes.Where(t => t.Hash == hash).ToArray();
            if (result.Length == 0)
                return new string[] { };

            var firstDistance = _det.Lib.GetDist(holeType);

            var hole = result.OrderByDescending(t => t.X).First();
            // Keeps holes in the row of the rightmost hole (Y within 0.1) whose X offset from it
            // is a whole multiple of the lock distance. With a distance of 32 and the rightmost
            // hole at X = 100, X = 36 gives -64 % 32 = 0 and stays, while X = 50 gives -18 and
            // goes.
            result = result.Where(t => Math.Abs(t.Y - hole.Y) < 0.1 && Math.Abs((t.X - hole.X) % firstDistance) < 0.1).
                ToArray();

            var hashArray = result.Select(t => t.Hash).Distinct().ToArray();

            // Widens the search to every hole that shares one of the found hashes; the next steps
            // narrow it again by suffix and row.
            result = Holes.Where(t => hashArray.Contains(t.Hash)).ToArray();

            if (result.Length == 0)
                return new string[] { };

            var firstHole = result.OrderByDescending(t => t.X).First();
            // For a group outside the five lock kinds, holeType stays empty, and EndsWith with an
            // empty string matches every hash.
            result = result.Where(t => t.Hash.EndsWith(holeType) && Math.Abs(t.Y - firstHole.Y) < 0.1).ToArray();

            if (result.Length == 0)
                return new string[] { };

            var secondDistance = _det.Lib.GetDist("-H");

            hole = result.OrderByDescending(t => t.X).First();
            // The last pass keeps holes spaced from the rightmost one by whole multiples of the
            // "-H" distance.
            result = result.Where(t => Math.Abs((t.X - hole.X) % secondDistance) < 0.1).ToArray();

            return result.Select(t => t.Hash).Distinct().ToArray();
        }

        /// <summary>
        /// Сделать паз
        /// </summary>
        public void MakeGroove()
        {
            // Takes a snapshot of the selected grooves so they can be removed from the list being
            // filtered.
            foreach (var groove in GrooveList.Where(g => g.Selected).ToList())
                GrooveList.Remove(groove);

            _det.BuildBody();
        }

        /// <summary>
        /// Проверка возможности создания паза
        /// </summary>
        public bool CanMakeGroove()
        {
            // Enabled once begin points exist, regardless of selection.
            return GrooveBegPoints.Count > 0;
        }

        /// <summary>
        /// Очистить паз
        /// </summary>
        public void ClearGroove()
        {
            foreach (var groove in GrooveList.Where(g => g.Selected).ToList())
            {
                groove.Restore();
            }

            // ClearHoles runs once for every selected hole, and not at all when no hole is
            // selected.
            foreach (var hole in Holes)
            {
                if (hole.Selected)
                    _det.ClearHoles();
            }
        }

        /// <summary>
        /// Проверка возможности очистки паза
        /// </summary>
        public bool CanClearGroove()
        {
            return GrooveList?.Where(g => g.Selected).Any() == true;
        }

        /// <summary>
        /// Чтение данных по скважинам
        /// </summary>
        private IEnumerable<IHole> ReadHoles(IEnumerable<XElement> nodes)
        {
            var holes = new List<IHole>();
            var origHoles = new List<IHole>();

            foreach (var node in nodes)
            {
                var _nodeSide = node.Attribute("Side");
                if (_nodeSide != null)
                {
                    var nodeSide = _nodeSide.Value.ToType<int>();

                    // Sides 7 to 10 also carry R, Dir and Angle. Every other side reads Kind and
                    // IsRound and sets those three to 0. A node without a Side attribute is
                    // skipped; any other missing attribute throws on .Value.
                    if (nodeSide == 7 || nodeSide == 8 || nodeSide == 9 || nodeSide == 10)
                    {
                        #region ВНЕШНИЕ

                        var nodeX = node.Attribute("X").Value.ToType<double>();
                        var nodeY = node.Attribute("Y").Value.ToType<double>();
                        var nodeR = node.Attribute("R").Value.ToType<double>();
                        var nodeZ = node.Attribute("Z").Value.ToType<double>();
                        var nodeDir = node.Attribute("Dir").Value.ToType<int>();
                        var nodeAngle = node.Attribute("Angle").Value.ToType<double>();

                        // Reuses the diameter and depth of an already loaded hole at the same X
                        // and Y. When Holes is null or no hole matches, both values come from the
                        // XML.
                        var h = Holes?.FirstOrDefault(t => Math.Abs(t.X - nodeX).IsEqual(0) && Math.Abs(t.Y - nodeY).IsEqual(0));

                        var hole = new Hole(
                            h != null ? h.Dia : node.Attribute("Dia").Value.ToType<double>(),
                            h != null ? h.Dep : node.Attribute("Dep").Value.ToType<double>(),
                            nodeX,
                            nodeY,
                            nodeZ,
                            nodeSide,
                            0,
                            true,
                            nodeR,
                            nodeDir,
                            nodeAngle);

                        origHoles.Add(hole);

                        #endregion
                    }
                    else
                    {
                        #region ВНУТРЕННИЕ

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

                        origHoles.Add(hole);

                        #endregion
                    }
                }
            }

            holes.AddRange(origHoles);

            return holes;
        }

        /// <summary>
        /// Расчет скважин
        /// </summary>
        private IEnumerable<IHole> HoleData(IEnumerable<XElement> nodes, double dia, double dep)
        {
            var holes = new List<IHole>();
            var items = nodes.ToList();

            // Nodes are consumed four at a time, so the count must be a multiple of four or
            // items[i + 3] is out of range.
            for (var i = 0; i < items.Count; i += 4)
            {
                var node0 = items[i];
                var node1 = items[i + 1];
                var node2 = items[i + 2];
                var node3 = items[i + 3];

                // The diameter is the mean of the node value and dia, so 8 and 10 give 9; the
                // depth is the node value plus dep.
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
        /// Парсинг данных Grove с узкой стороны
        /// </summary>
        private void EdgeFigured(XElement el)
        {
            // Without a Groove child, nothing is added.
            var el0 = el?.Element("Groove");
            if (el0 == null) return;

            var beg = el0.Attribute("begPoint").Value.ToPoint2D();
            var end = el0.Attribute("endPoint").Value.ToPoint2D();
            var der = beg.CombineWith(end);
            var width = el0.Attribute("width").Value.ToType<double>();
            var depth = el0.Attribute("depth").Value.ToType<double>();
            var peak = el0.Attribute("Peak").Value.ToBool();

            // Each turn is computed from the raw attribute points, not from the shifted beg. When
            // both the Len0 and the Wid0 checks hold, both shifts apply and the π turn from the
            // second check wins.
            if (Contour.ClosetSegment(beg.ToOrtho(Math.Round(Len0)))?.P1.Y != 0)
            {

                if ((int) Math.Round(beg.X) == (int) Math.Round(Len0))
                {
                    beg.X -= Thk;
                    end.X -= Thk;
                    der = ProgenMath.TurnPoints(el0.Attribute("begPoint").Value.ToPoint2D() - el0.Attribute("endPoint").Value.ToPoint2D(), -Math.PI / 2);
                }

                if ((int) Math.Round(beg.Y) == (int) Math.Round(Wid0))
                {
                    beg.Y -= Thk;
                    end.Y -= Thk;
                    der = ProgenMath.TurnPoints(el0.Attribute("begPoint").Value.ToPoint2D() - el0.Attribute("endPoint").Value.ToPoint2D(), Math.PI);
                }
            }
            else
                der = ProgenMath.TurnPoints(el0.Attribute("begPoint").Value.ToPoint2D() - el0.Attribute("endPoint").Value.ToPoint2D(), -Math.PI / 2);

            GrooveList.Add(new Groove(beg, end, width, depth, peak, der, 3));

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

        /// <summary>
        /// Поворот нижней грани детали
        /// </summary>
        private void EdgeRotate(RotationDir dir)
        {
            // Rotation runs only while EdgeShift is zero and no groove has both a nonzero Step and
            // a nonzero Additional.
            if (EdgeShift.X != 0.0 || EdgeShift.Y != 0.0) return;
            if (GrooveList.Any(l => l.Step != 0 && l.Additional != 0.0)) return;

            // The angle is truncated to a whole number before rotating.
            var angle = (int)_det.Angle;

            _det.Spec.EdgeShift = ProgenMath.RotateClockwise(EdgeShift, -angle);

            var list = new List<Groove>();

            // Grooves are rebuilt as copies with rotated begin and end points. Selected is not
            // copied; every groove is marked selected afterwards.
            foreach (var groove in GrooveList)
            {
                var g = new Groove();
                g.P1 = groove.P1;
                g.P2 = groove.P2;
                g.Width = groove.Width;
                g.Depth = groove.Depth;
                g.Peak = groove.Peak;
                g.Back = groove.Back;
                g.Step = groove.Step;
                g.Increment = groove.Increment;
                g.Multi = groove.Multi;
                g.Weight = groove.Weight;
                g.BegPoint = ProgenMath.RotateClockwise(groove.BegPoint, angle);
                g.EndPoint = ProgenMath.RotateClockwise(groove.EndPoint, angle);
                g.Additional = groove.Additional;

                list.Add(g);
            }

            // Clears and refills the same list instance, so holders of GrooveList see the rotated
            // grooves.
            ResetGrooves();

            foreach (var groove in list)
                GrooveList.Add(groove);

            foreach (var groove in GrooveList)
            {
                groove.Selected = true;
            }
        }

        /// <summary>
        /// Проверка ограничений при вырезании нового паза
        /// </summary>
        private void AlignGrooveToEdges(Groove groove)
        {

            Edge edge1;
            Edge edge2;


            double delta = 0;

            double fixBegX = 0;
            double fixBegY = 0;

            double fixEndX = 0;
            double fixEndY = 0;

            // Rectangular blocks use edges 0 and 1. Otherwise, edges 1 and 2 apply when the groove
            // does not start at the first begin point or the contour is angled, and edges 0 and 3
            // apply in all other cases. Edges needs at least four items here, and GrooveBegPoints
            // at least one.
            if (_det.IsRectBlock)
            {
                edge1 = _det.Spec.Edges[0];
                edge2 = _det.Spec.Edges[1];

            }
            else
            {
                if ((groove.BegPoint - GrooveBegPoints[0]).Magnitude() != 0 || Contour.IsAngle)
                {
                    edge1 = _det.Spec.Edges[1];
                    edge2 = _det.Spec.Edges[2];

                }
                else
                {
                    edge1 = _det.Spec.Edges[0];
                    edge2 = _det.Spec.Edges[3];
                }
            }

            // An edge is used only when it is a line and both of its ends lie within 0..Len in X
            // and 0..Wid in Y.
            if (edge1.IsLine && !(edge1.P1.X < 0 || edge1.P2.X < 0 || edge1.P1.Y < 0 || edge1.P2.Y < 0 || edge1.P1.X > _det.Spec.Len || edge1.P2.X > _det.Spec.Len || edge1.P1.Y > _det.Spec.Wid || edge1.P2.Y > _det.Spec.Wid))
            {
                // This is an exact double comparison, so 9.0001 does not match.
                if (edge1.P1.X is 9 or 16 or 25)
                {
                    groove.BegPoint.X = edge1.P1.X;
                    groove.BegPoint.Y = edge1.P1.Y;

                    groove.EndPoint.X = edge1.P2.X;


                    if (edge1.P1.Y is 9 or 16 or 25 || _det.IsRectBlock)
                    {
                        groove.BegPoint.X = edge1.P1.X;
                        groove.BegPoint.Y = edge1.P1.Y;
                        groove.EndPoint.X = edge1.P2.X;
                        groove.EndPoint.Y = edge1.P2.Y;

                    }
                    else
                    {
                        groove.BegPoint.X = edge1.P1.X;
                        groove.BegPoint.Y = edge1.P1.Y;
                        groove.EndPoint.X = edge1.P2.X;
                        groove.EndPoint.Y = edge1.P2.Y;

                        if (edge1.P2.Y == 9 || edge1.P2.Y == 16 || edge1.P2.Y == 25)
                            groove.EndPoint.Y = edge1.P2.Y + delta;

                    }



                }
                else if (edge1.P1.Y is 9 or 16 or 25)
                {
                    groove.BegPoint.X = edge1.P1.X;
                    groove.BegPoint.Y = edge1.P1.Y;
                    groove.EndPoint.X = edge1.P2.X;

                    fixEndX += delta;

                    if (edge1.P2.X == 9 || edge1.P2.X == 16 || edge1.P2.X == 25)
                        groove.EndPoint.X = edge1.P2.X + fixEndX;
                }

            }

            if (edge2.IsLine && !(edge2.P1.X < 0 || edge2.P2.X < 0 || edge2.P1.Y < 0 || edge2.P2.Y < 0 || edge2.P1.X > _det.Spec.Len || edge2.P2.X > _det.Spec.Len || edge2.P1.Y > _det.Spec.Wid || edge2.P2.Y > _det.Spec.Wid))
            {
                if (edge2.P1.X is 9 or 16 or 25)
                {
                    groove.EndPoint.X += fixEndX;

                    if(edge2.P1.X==9|| edge2.P1.X == 16 || edge2.P1.X == 25)
                    {
                        groove.BegPoint.X = edge1.P1.X + fixBegX;
                        groove.BegPoint.Y = edge1.P1.Y + fixBegY;
                    }

                    if (this._det.IsRectBlock)
                    {
                        if(fixBegY != 0)
                        {
                            groove.BegPoint.X = edge2.P1.X;
                            groove.BegPoint.Y = edge2.P1.Y;
                            groove.EndPoint.X = edge2.P2.X;
                            groove.EndPoint.Y = edge2.P2.Y;
                        }
                        
                    }
                    else
                    {
                        groove.BegPoint.X = edge2.P1.X;
                        groove.BegPoint.Y = edge2.P1.Y;

                        groove.EndPoint.X = edge2.P2.X;
                        groove.EndPoint.Y = edge2.P2.Y;

                        if (edge2.P2.Y == 9 || edge2.P2.Y == 16 || edge2.P2.Y == 25)
                            groove.EndPoint.Y = edge2.P2.Y + delta;

                        if (edge2.P2.X == 9 || edge2.P2.X == 16 || edge2.P2.X == 25)
                            groove.EndPoint.X = edge2.P2.X + delta;

                    }



                }
                else if (edge2.P1.Y is 9 or 16 or 25)
                {
                    groove.BegPoint.X = edge2.P1.X;
                    groove.BegPoint.Y = edge2.P1.Y;
                    groove.EndPoint.Y = edge2.P2.Y;

                    
                    if (edge2.P2.Y == 9 || edge2.P2.Y == 16 || edge2.P2.Y == 25)
                    {
                        groove.EndPoint.Y = edge2.P2.Y + fixEndY;
                    }
                }
            }
        }

        /// <summary>
        /// Проверка ограничений
        /// </summary>
        private bool IsGrooveInBounds(Groove t)
        {
            // Back must be a multiple of 32. Both X values must lie more than 0.1 inside the
            // contour's X range, and EndPoint.X must also be above 31.9. With Max.X = 600, an
            // EndPoint.X of 599.95 fails.
            return t.Back % 32 == 0 && 
                   t.BegPoint.X < Contour.Max.X - 0.1 && 
                   t.BegPoint.X > Contour.Min.X + 0.1 && t.EndPoint.X < Contour.Max.X - 0.1 && t.EndPoint.X > 0 + 32 - 0.1;
        }

        private void ProcessBottomGroove(Groove t)
        {
            
        }

        private void ProcessSideGroove(Groove t)
        {
           
        }

        private bool IsGrooveInsideMargin(Groove t)
        {
            // Works like IsGrooveInBounds without the Back check, but both X values must also
            // exceed 32.
            return t.BegPoint.X > 32 && t.EndPoint.X > 32 && t.BegPoint.X < Contour.Max.X - 0.1 && t.BegPoint.X > Contour.Min.X + 0.1 && t.EndPoint.X < Contour.Max.X - 0.1 && t.EndPoint.X > 0 + 32 - 0.1;
        }
    }
}
