// Stand-in for DevExpress.Xpf.Core, DevExpress.Xpf.Core.Serialization and DevExpress.Xpf.Ribbon
// (not served by any registry here). The suite's windows, themes and layout serialization are a
// renderer: these are plain WPF shells that let the program's code run.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    /// <summary>Plain stand-in: themes are not part of this stand-in, so there is nothing to update or save.</summary>
    public static class ApplicationThemeHelper
    {
        public static bool UseLegacyDefaultTheme { get; set; }

        public static void UpdateApplicationThemeName()
        {
        }

        public static void SaveApplicationThemeName()
        {
        }
    }

    public enum BorderEffect { Default, None }

    public class DXWindow : Window
    {
        public BorderEffect BorderEffect { get; set; }
    }
}

namespace DevExpress.Xpf.Core.Serialization
{
    public enum StoreLayoutMode { None, Default, All }

    public static class DXSerializer
    {
        public static readonly DependencyProperty SerializationIDProperty =
            DependencyProperty.RegisterAttached("SerializationID", typeof(string), typeof(DXSerializer));

        public static readonly DependencyProperty StoreLayoutModeProperty =
            DependencyProperty.RegisterAttached("StoreLayoutMode", typeof(StoreLayoutMode), typeof(DXSerializer));

        public static void SetSerializationID(DependencyObject element, string value) => element.SetValue(SerializationIDProperty, value);

        public static void SetStoreLayoutMode(DependencyObject element, StoreLayoutMode value) => element.SetValue(StoreLayoutModeProperty, value);
    }
}

namespace DevExpress.Xpf.Ribbon
{
    public class DXRibbonWindow : DevExpress.Xpf.Core.DXWindow
    {
    }
}
