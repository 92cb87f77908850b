using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using ProGen.CIL.Contracts;
using ProGen.PLL;
using SimpleInjector;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ProGen.Tests
{
    /// <summary>
    /// The program's container, built once for the whole run with the registrations of
    /// App.ConfigureContainer (App is a WPF Application and cannot load here), with a recording
    /// notifier in place of the message boxes. As at the program's start, the settings are loaded.
    /// </summary>
    internal static class Program
    {
        internal static readonly RecordingNotifier Notifier = new RecordingNotifier();
        internal static readonly Container Container = Build();

        internal static MainVM Main => (MainVM)Container.GetInstance<IMain>();

        internal static IParameter Par => Container.GetInstance<IParameter>();

        /// <summary>
        /// Opens a file of the test data, as the key O or the recent-files list does, and gives the
        /// first panel, which is the selected one.
        /// </summary>
        internal static Presentation.Details.DetailViewModel Open(string file)
        {
            Notifier.Messages.Clear();
            Main.Open(Path.Combine("Data", file));
            return (Presentation.Details.DetailViewModel)Main.Dets.FirstOrDefault();
        }

        private static Container Build()
        {
            var container = new Container();
            container.RegisterSingleton(typeof(IMain), ViewModelSource.GetPOCOType(typeof(MainVM)));
            container.RegisterSingleton(typeof(IParameter), ViewModelSource.GetPOCOType(typeof(Parameter)));
            container.RegisterInstance<INotifier>(Notifier);
            container.Register(typeof(CIL.Common.RouterBit), ViewModelSource.GetPOCOType(typeof(CIL.Common.RouterBit)));
            container.Register(typeof(IDetailSource), ViewModelSource.GetPOCOType(typeof(Presentation.Details.DetailViewModel)));
            container.Register(typeof(ISpecification), ViewModelSource.GetPOCOType(typeof(Specification)));
            container.Register(typeof(IHole), ViewModelSource.GetPOCOType(typeof(Hole)));
            container.Register(typeof(ISegment), ViewModelSource.GetPOCOType(typeof(CIL.Geometry.Segment)));
            container.Register(typeof(IContour), ViewModelSource.GetPOCOType(typeof(CIL.Geometry.Contour)));
            container.Register(typeof(ICnc), ViewModelSource.GetPOCOType(typeof(CncVM)));
            container.Register(typeof(CIL.Geometry.RouteStep), ViewModelSource.GetPOCOType(typeof(CIL.Geometry.RouteStep)));
            container.Register(typeof(EditFileNameRulesVM), ViewModelSource.GetPOCOType(typeof(EditFileNameRulesVM)));
            container.RegisterSingleton(typeof(HoleReplacementRulesVM), ViewModelSource.GetPOCOType(typeof(HoleReplacementRulesVM)));
            Bootstrapper.SetResolver(container.GetInstance);
            // The start as MainVM.Loaded runs it: the settings are loaded, and the active CNCs set,
            // whose save is the one skipped after a load.
            var main = (MainVM)container.GetInstance<IMain>();
            main.Par.Load();
            main.SelectedCnc = main.Par.ActiveCnc.Cast<object>().ToList();
            return container;
        }
    }

    internal sealed class RecordingNotifier : INotifier
    {
        public List<(string Kind, string Caption, string Message)> Messages { get; } = new List<(string, string, string)>();

        /// <summary>The user's answer to the next questions.</summary>
        public MessageResult Answer { get; set; } = MessageResult.Yes;

        public void Info(string message, params object[] data) => Messages.Add(("Info", null, message));

        public void Warning(string caption, string message, params object[] data) => Messages.Add(("Warning", caption, message));

        public void Error(string caption, string message, params object[] data) => Messages.Add(("Error", caption, data?.Length > 0 ? string.Format(message, data) : message));

        public MessageResult Question(string caption, string message, params object[] data)
        {
            Messages.Add(("Question", caption, message));
            return Answer;
        }
    }
}
