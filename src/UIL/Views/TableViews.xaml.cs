using System.Windows;
using System.Windows.Controls;
using ProGen.PLL;

namespace ProGen.UIL.Views
{
    public partial class DetsTableView : UserControl
    {
        public DetsTableView()
        {
            InitializeComponent();
        }
    }

    public partial class HolesTableView : UserControl
    {
        public HolesTableView()
        {
            InitializeComponent();
        }

        private static Hole HoleOf(object sender) => (Hole)((FrameworkElement)sender).DataContext;

        private void OnDel(object sender, RoutedEventArgs e) => HoleOf(sender).Del();

        private void OnDelGroupX(object sender, RoutedEventArgs e) => HoleOf(sender).DelGroupX();

        private void OnDelGroupY(object sender, RoutedEventArgs e) => HoleOf(sender).DelGroupY();
    }
}
