using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CncExport;
using DevExpress.Xpf.Ribbon;
using ProGen.CIL.Contracts;
using ProGen.PLL;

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
        }

        private MainVM Main => (MainVM)DataContext;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Main.Loaded(panels);
            foreach (var cnc in Main.Par.ActiveCnc)
                cncList.SelectedItems.Add((CncFormat)cnc);
        }

        private void OnKeyDown(object sender, KeyEventArgs e) => Main.KeyDown(e);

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
