using System.Windows;
using System.Windows.Controls;
using ProGen.PLL;

namespace ProGen.UIL.Views
{
    public partial class EditFileNameRulesView : UserControl
    {
        public EditFileNameRulesView()
        {
            InitializeComponent();
            // The rule keys are hidden strings and are offered as they are.
            foreach (var id in new[] { 1733600685, 1733600642, 1733600657, 1733599850, 1733599863 })
            {
                var key = EmbeddedStrings.LookupString(id);
                var button = new Button { Content = key, Margin = new Thickness(0, 0, 4, 4) };
                button.Click += (s, e) => ViewModel.Add(key);
                keys.Children.Add(button);
            }
        }

        private EditFileNameRulesVM ViewModel => (EditFileNameRulesVM)DataContext;

        private void OnAddText(object sender, RoutedEventArgs e) => ViewModel.Add(text.Text);

        private void OnClear(object sender, RoutedEventArgs e) => ViewModel.Clear();
    }
}
