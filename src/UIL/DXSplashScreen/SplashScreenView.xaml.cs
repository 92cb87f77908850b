/*
 * Code-behind for the splash screen view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace ProGen.UIL.DXSplashScreen
{
    public partial class SplashScreenView : UserControl
    {
        public SplashScreenView()
        {
            InitializeComponent();
        }
    }
}
