using ProGen.CIL.Contracts;
using ProGen.PLL;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

internal sealed class HoleGrouper
{

    private readonly IMain main;
    private readonly DetSet detSet;
    private readonly StringBuilder builder;

    internal HoleGrouper(DetSet detSet)
    {
        InitializeFields(ref main, ref builder);
        Initialize(detSet);
    }
    private static void InitializeFields(ref IMain main, ref StringBuilder builder)
    {
        object[] args = new object[2];
        args[0] = main;
        args[1] = builder;
        Channel channel = Gateway.GetChannel();
        Stream stream = Gateway.GetStream();
        try
        {
            channel.Invoke(stream, "3\\d-\\[P]s%", args);
        }
        finally
        {
            main = (IMain)args[0];
            builder = (StringBuilder)args[1];
        }
    }

    private void Initialize(DetSet detSet)
    {
        object[] args = new object[2];
        args[0] = this;
        args[1] = detSet;
        Channel channel = Gateway.GetChannel();
        Stream stream = Gateway.GetStream();
        channel.Invoke(stream, "3\\d0]2DmBO", args);
    }

    private double first;
    private double second;
    private IDetailSource detail;

    [Serializable]
    private sealed class KeySelectors
    {

        public static readonly KeySelectors Instance = new KeySelectors();

        internal Pair2<double, double> SelectKey(IHole hh)
        {
            return new Pair2<double, double>(hh.Dia, hh.Dep);
        }

        public static Func<IHole, Pair2<double, double>> PairSelector;

        internal Pair2<double, double> SelectGroupKey(IGrouping<Pair2<double, double>, IHole> hx)
        {
            return new Pair2<double, double>(hx.Key.First, hx.Key.Second);
        }

        public static Func<IGrouping<Pair2<double, double>, IHole>, Pair2<double, double>> GroupKeySelector;
    }

    private sealed class HoleMatcher
    {

        public Pair2<double, double> Key;

        internal bool IsSameHole(IHole hh)
        {
            if (hh.Dia == this.Key.First)
            {
                return hh.Dep == this.Key.Second;
            }
            return false;
        }

        public Func<IHole, bool> HoleFilter;
    }
}

internal sealed class DetSet
{
    internal static readonly IMain MainInstance;
    internal static readonly INotifier MessageService;
    internal readonly IList<IDetailSource> Dets;
    private readonly StringBuilder builder;

    internal DetSet(IList<IDetailSource> dets)
    {
        Initialize(dets);
    }

    static DetSet()
    {
        Channel channel = Gateway.GetChannel();
        Stream stream = Gateway.GetStream();
        channel.Invoke(stream, "0epL#>W\"Du", null);
    }


    private void Initialize(IList<IDetailSource> dets)
    {
        object[] args = new object[2];
        args[0] = this;
        args[1] = dets;
        Channel channel = Gateway.GetChannel();
        Stream stream = Gateway.GetStream();
        channel.Invoke(stream, "0epI\"fJPQG", args);
    }

    internal IDetailSource Selected;
}

public static class PointExtensions
{
    public static System.Windows.Point FlipVertical(this ProGen.CIL.Geometry.Point2D point, double height)
    {
        if (Math.Abs(height) < 0.01)
        {
            return new System.Windows.Point(point.X, point.Y);
        }
        else
        {
            return new System.Windows.Point(point.X, height - point.Y);
        }
    }
}

internal sealed class MainController : HoleBase
{
    internal readonly IMain Main;
    internal static int Counter;

    private static void InitializeFields(ref DetSet detSet, ref IMain main, DetSet source)
    {
        object[] args = new object[3];
        args[0] = detSet;
        args[1] = main;
        args[2] = source;
        Channel channel = Gateway.GetChannel();
        Stream stream = Gateway.GetStream();
        try
        {
            channel.Invoke(stream, "4#)FFH8RT>", args);
        }
        finally
        {
            detSet = (DetSet)args[0];
            main = (IMain)args[1];
        }
    }

    [Serializable]
    internal sealed class HoleAccessors
    {
        public static readonly HoleAccessors Instance = new HoleAccessors();

        internal int GetSide(IHole x)
        {
            return x.Side;
        }

        public static Func<IHole, int> SideOf;

        internal IHole CloneHole(IHole x)
        {
            return x.Clone();
        }

        public static Func<IHole, IHole> CloneOf;

        internal bool HasSideFiveAndTypeTwo(IHole x)
        {
            if (x.Side == 5)
            {
                return x.Type == 2;
            }
            return false;
        }

        public static Func<IHole, bool> IsSideFiveType2;

        internal bool HasSideZeroNotTypeTwo(IHole x)
        {
            if (x.Side == 0)
            {
                return x.Type != 2;
            }
            else
            {
                return false;
            }
        }

        public static Func<IHole, bool> IsSideZeroNotType2;

        internal bool IsSideBelowFive2(IHole x)
        {
            return x.Side < 5;
        }

        public static Func<IHole, bool> IsSideBelowFive;

        internal int GetEdgeSide(IHole x)
        {
            return x.Side;
        }

        public static Func<IHole, int> SideValue;

        internal bool IsSideZero2(IHole x)
        {
            return x.Side == 0;
        }

        public static Func<IHole, bool> IsSideZero;

        internal int GetSideValue(IHole x)
        {
            return x.Side;
        }

        public static Func<IHole, int> SideIndex;
    }

}

namespace CncExport
{
    public sealed class Record
    {
        private int id;
        private string name;

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                name = value;
            }
        }
    }

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public sealed class App : System.Windows.Application
    {
        private bool contentLoaded;

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            DevExpress.Xpf.Core.ApplicationThemeHelper.UpdateApplicationThemeName();
            base.OnStartup(e);
            DevExpress.Xpf.Core.ApplicationThemeHelper.UseLegacyDefaultTheme = true;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            ConfigureContainer();
            ProGen.UIL.Views.MainWindow mainWindow = new ProGen.UIL.Views.MainWindow();
            mainWindow.Show();
        }

        protected override void OnExit(System.Windows.ExitEventArgs e)
        {
            DevExpress.Xpf.Core.ApplicationThemeHelper.SaveApplicationThemeName();
            base.OnExit(e);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            DateTime now = DateTime.Now;
            string path = now.ToString("yyyy-MM-dd HH-mm-ss") + ".txt";
            string contents = e.ExceptionObject.ToString();

            System.IO.File.WriteAllText(path, contents);
         }

        private static void ConfigureContainer()
        {
            ContainerHolder holder = new ContainerHolder();

            var culture = new System.Globalization.CultureInfo("pl-PL", true);
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberDecimalDigits = 0;
            culture.NumberFormat.NumberGroupSeparator = " ";
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(
                        typeof(System.Windows.FrameworkElement),
                        new System.Windows.FrameworkPropertyMetadata(
                                System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)
                            )
                    );

            holder.container = new SimpleInjector.Container();
            holder.container.ResolveUnregisteredType += ResolveHandlers.UnregisteredTypeHandler
                ?? (ResolveHandlers.UnregisteredTypeHandler = ResolveHandlers.Instance.ShowUnregisteredTypeMessage);

            #region rejestracja rozwiązywania zależności

            //Singletons
            holder.container.RegisterSingleton(typeof(IMain), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(MainVM)));
            holder.container.RegisterSingleton(typeof(IParameter), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(Parameter)));
            holder.container.RegisterInstance<INotifier>(new ProGen.UIL.Services.Message());

            // Transients

            holder.container.Register(typeof(ProGen.CIL.Common.RouterBit), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.CIL.Common.RouterBit)));

            holder.container.Register(typeof(IDetailSource), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.Presentation.Details.DetailViewModel)));
            holder.container.Register(typeof(ISpecification), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.PLL.Specification)));
            holder.container.Register(typeof(IHole), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.PLL.Hole)));
            holder.container.Register(typeof(ISegment), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.CIL.Geometry.Segment)));
            holder.container.Register(typeof(IContour), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.CIL.Geometry.Contour)));
            holder.container.Register(typeof(ICnc), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.PLL.CncVM)));
            holder.container.Register(typeof(ProGen.CIL.Geometry.RouteStep), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(ProGen.CIL.Geometry.RouteStep)));
            holder.container.Register(typeof(EditFileNameRulesVM), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(EditFileNameRulesVM)));
            holder.container.RegisterSingleton(typeof(HoleReplacementRulesVM), DevExpress.Mvvm.POCO.ViewModelSource.GetPOCOType(typeof(HoleReplacementRulesVM)));

            #endregion


            Bootstrapper.SetResolver(holder.container.GetInstance);
            System.Threading.Tasks.Task.Run(holder.VerifyContainer);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded) return; contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ProGen;component/App.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }


        [System.STAThreadAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        [Serializable]
        private sealed class ResolveHandlers
        {
            public static readonly ResolveHandlers Instance = new ResolveHandlers();

            internal void ShowUnregisteredTypeMessage(
                object sender,
                SimpleInjector.UnregisteredTypeEventArgs e
            )
            {
                System.Windows.MessageBox.Show(
                    string.Format("Brak rejestracji {0}", e.UnregisteredServiceType),
                    string.Format("Brak rejestracji {0}", e.UnregisteredServiceType)
                );
            }

            public static EventHandler<SimpleInjector.UnregisteredTypeEventArgs> UnregisteredTypeHandler;
        }

        private sealed class ContainerHolder
        {

            public SimpleInjector.Container container;

            internal void VerifyContainer()
            {
                container.Verify();
            }
        }

    }

}

namespace ProGen.CIL.Common
{
    [Serializable]
    public sealed class DrillBit
    {
        private string position;
        private double diameter;
        private DrillType type;
        private double feed;
        private double rpm;

        public string Position
        {
            get
            {
                return this.position;
            }
            set
            {
                position = value;
            }
        }

        public double Diameter
        {
            get
            {
                return this.diameter;
            }
            set
            {
                diameter = value;
            }
        }

        public DrillType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                type = value;
            }
        }

        public double Feed
        {
            get
            {
                return this.feed;
            }
            set
            {
                feed = value;
            }
        }

        public double RPM
        {
            get
            {
                return this.rpm;
            }
            set
            {
                rpm = value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}  fi{1:0.0}  {2}", Position, Diameter, Type == DrillType.Typ1 ? "T1" : Type == DrillType.Typ2 ? "T2" : "T0");
        }
    }

    [Serializable]
    public class DrillList : List<DrillBit>
    {
        public override string ToString()
        {
            return "Lista wierteł";
        }
    }

    public class Edge
    {
        private int side;
        private double len;
        private EdgeMat mat;

        public Edge(int side, double len)
        {
            Side = side;
            Len = len;
            Mat = new EdgeMat();
        }
        public int Side
        {
            get
            {
                return this.side;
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
                return this.len;
            }
            set
            {
                len = value;
            }
        }

        public EdgeMat Mat
        {
            get
            {
                return this.mat;
            }
            set
            {
                mat = value;
            }
        }

        public override string ToString()
        {
            return string.Format("Strona:{0}  Długość: {1}  {2}", Side, Len, Mat);
        }
    }

    [Serializable]
    public class EdgeListBase : List<EdgeType>
    {
        public override string ToString()
        {
            return "Lista Typów Krawędzi";
        }
    }

}
