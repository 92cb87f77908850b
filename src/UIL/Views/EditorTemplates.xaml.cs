using System.Windows;
using ProGen.CIL.Contracts;

namespace ProGen.UIL.Views
{
    public partial class EditorTemplates : ResourceDictionary
    {
        public EditorTemplates()
        {
            InitializeComponent();
        }

        private void OnHoleReplacementRules(object sender, RoutedEventArgs e)
        {
            ((IParameter)((FrameworkElement)sender).DataContext).HoleReplacementRules();
        }

        private void OnFileNameRules(object sender, RoutedEventArgs e)
        {
            ((IParameter)((FrameworkElement)sender).DataContext).EditFileNameRules();
        }
    }
}
