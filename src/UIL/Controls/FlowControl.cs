/*
 * Adds a bindable SelectedItem to a flow layout control. When the item changes, the first logical
 * child whose DataContext is that item is maximized, provided the child is a GroupBox.
 */
using DevExpress.Xpf.LayoutControl;
using System.Linq;
using System.Windows;

namespace ProGen.UIL.Controls
{
    public class FlowControl : FlowLayoutControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(FlowControl), new PropertyMetadata(null, SelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FlowControl control)) return;

            // DataContext is compared by reference, and only the first match is checked; if it is
            // not a GroupBox, nothing happens.
            var box = control.GetLogicalChildren(false).FirstOrDefault(f => f.DataContext == control.SelectedItem) as GroupBox;
            if (null != box)
            {
                box.State = GroupBoxState.Maximized;
            }
        }
    }
}
