using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CncExport;
using DevExpress.Xpf.Ribbon;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using ProGen.PLL;
using ProGen.Presentation.Details;

namespace ProGen.UIL.Views
{
    /// <summary>
    /// The main window: its events and buttons reach the main view model.
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            ((INotifyPropertyChanged)DataContext).PropertyChanged += OnMainChanged;
        }

        private MainVM Main => (MainVM)DataContext;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Main.Loaded(panels);
            foreach (var cnc in Main.Par.ActiveCnc)
                cncList.SelectedItems.Add((CncFormat)cnc);
        }

        /// <summary>
        /// Keys typed into a text field, such as the settings grid's, stay there.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!(e.OriginalSource is TextBoxBase))
                Main.KeyDown(e);
        }

        /// <summary>
        /// The contours, holes and grooves are plain objects whose changes no binding hears: when
        /// MainVM shows the panels again after a change, every drawing takes them afresh.
        /// </summary>
        private void OnMainChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MainVM.IsVisible) || !Main.IsVisible)
                return;
            foreach (var box in panelFlow.GetLogicalChildren(false))
                Rebind(box);
            Rebind((FrameworkElement)routeView.Content);
        }

        private static void Rebind(FrameworkElement element)
        {
            element.DataContext = null;
            element.ClearValue(DataContextProperty);
        }

        /// <summary>
        /// Brackets a change of the panel as MainVM.Rotate does, so that it is drawn afresh.
        /// </summary>
        private void Redraw(Action change)
        {
            Main.IsVisible = false;
            change();
            Main.IsVisible = true;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) => Main.SizeChanged(e);

        private void OnMouseWheel(object sender, MouseWheelEventArgs e) => Main.MouseWheel(e);

        private void OnOpen(object sender, RoutedEventArgs e) => Main.Open();

        private void OnRecentFile(object sender, MouseButtonEventArgs e)
        {
            if (((ListBox)sender).SelectedItem is string fileName)
                Main.Open(fileName);
        }

        private void OnExport(object sender, RoutedEventArgs e) => Main.Export(null);

        private void OnRotate(object sender, RoutedEventArgs e)
        {
            if (Main.SelectedDet != null)
                Main.Rotate(int.Parse((string)((FrameworkElement)sender).Tag));
        }

        private void OnTable(object sender, RoutedEventArgs e) => Main.TableViewClick();

        private void OnAutoRoute(object sender, RoutedEventArgs e) => Main.SelectedDet?.AutoRoute();

        private void OnClearRoute(object sender, RoutedEventArgs e) => Main.SelectedDet?.ClearRoute(true);

        private void OnDeleteStep(object sender, RoutedEventArgs e)
        {
            if (Main.SelectedDet?.ActiveStep != null)
                Main.SelectedDet.Delete();
        }

        private void OnResetBeg(object sender, RoutedEventArgs e) => Main.SelectedDet?.ActiveStep?.ResetBeg();

        private void OnResetEnd(object sender, RoutedEventArgs e) => Main.SelectedDet?.ActiveStep?.ResetEnd();

        private void OnUpdateRoute(object sender, RoutedEventArgs e) => (Main.SelectedDet as DetailViewModel)?.UpdateRoute();

        private void OnRemoveGroove(object sender, RoutedEventArgs e) => ChangeGrooves(s => s.CanRemoveGroove(), s => s.RemoveGroove());

        private void OnClearGroove(object sender, RoutedEventArgs e) => ChangeGrooves(s => s.CanClearGroove(), s => s.ClearGroove());

        private void OnMakeGroove(object sender, RoutedEventArgs e) => ChangeGrooves(s => s.CanMakeGroove(), s => s.MakeGroove());

        /// <summary>
        /// Changes the selected panel's grooves only where its specification allows it.
        /// </summary>
        private void ChangeGrooves(Func<Specification, bool> can, Action<Specification> change)
        {
            if (Main.SelectedDet?.Spec is Specification spec && can(spec))
                Redraw(() => change(spec));
        }

        /// <summary>
        /// The click goes on to the panel's box, which selects the panel.
        /// </summary>
        private void OnGrooveClick(object sender, MouseButtonEventArgs e)
        {
            var groove = (Groove)((FrameworkElement)sender).DataContext;
            groove.Selected = !groove.Selected;
        }

        private void OnHoleClick(object sender, MouseButtonEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is IDetailSource det && ((FrameworkElement)e.OriginalSource).DataContext is IHole hole)
                Redraw(() => ((Specification)det.Spec).SelectPoint(new Point2D(hole.X, hole.Y), "Hole"));
        }

        private void OnFileNameRules(object sender, RoutedEventArgs e) => Main.Par.EditFileNameRules();

        private void OnHoleReplacementRules(object sender, RoutedEventArgs e) => Main.Par.HoleReplacementRules();

        private void OnCncChanged(object sender, SelectionChangedEventArgs e)
        {
            Main.SelectedCnc = cncList.SelectedItems.Cast<CncFormat>().Select(f => (int)f).ToList();
        }

        private void OnClampDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is IDetailSource det && det.Cnc is CncVM cnc)
                cnc.OnDragDelta(e);
        }
    }
}
