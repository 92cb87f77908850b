using System.Windows;
using System.Windows.Controls;
using ProGen.PLL;

namespace ProGen.UIL.Views
{
    public partial class HoleReplacementRulesView : UserControl
    {
        public HoleReplacementRulesView()
        {
            InitializeComponent();
        }

        private HoleReplacementRulesVM ViewModel => (HoleReplacementRulesVM)DataContext;

        private void OnAddRules(object sender, RoutedEventArgs e) => ViewModel.AddRules();

        private void OnDeleteRule(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CanDeleteRule())
                ViewModel.DeleteRule();
        }

        private void OnClearRules(object sender, RoutedEventArgs e) => ViewModel.ClearRules();
    }
}
