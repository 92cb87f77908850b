/*
 * Makes group boxes act as a single selection. Clicking a box maximizes it, and maximizing returns
 * the box maximized before it to normal and publishes the box's DataContext as IMain.SelectedDet.
 * Hovering highlights boxes that are not maximized.
 */
using DevExpress.Xpf.LayoutControl;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ProGen.UIL.Controls
{
    public partial class GroupBox : DevExpress.Xpf.LayoutControl.GroupBox
    {
        /// <summary>
        /// These fields are static, so one maximized box is tracked across every GroupBox in the
        /// application, not one per FlowControl.
        /// </summary>
        private static IMain _main = ServiceLocator.IMain;
        private static FlowControl _parent;
        private static GroupBox _maxBox;


        public GroupBox()
        {
            StateChanged += GroupBox_StateChanged;
            MouseEnter += GroupBox_MouseEnter;
            MouseLeave += GroupBox_MouseLeave;
            MouseLeftButtonDown += GroupBox_MouseLeftButtonDown;
        }

        /// <summary>
        /// A maximized box makes its panel the selected one and returns the box maximized before
        /// it to normal.
        /// </summary>
        private void GroupBox_StateChanged(object sender, EventArgs e)
        {
            if (State != GroupBoxState.Maximized) return;

            _parent = Parent as FlowControl;
            if (_maxBox != null && _maxBox != this)
                _maxBox.State = GroupBoxState.Normal;
            _maxBox = this;
            // A DataContext that is not an IDetailSource sets SelectedDet to null.
            _main.SelectedDet = DataContext as IDetailSource;
        }

        private void GroupBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (State != GroupBoxState.Maximized)
                State = GroupBoxState.Maximized;
        }
        private void GroupBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!(sender is GroupBox box)) return;

            // Maximized boxes are skipped here and in MouseEnter, so hover never changes their
            // look.
            if (box.State == GroupBoxState.Maximized) return;

            box.BorderBrush = Brushes.Gray;
            box.BorderThickness = new Thickness(1);
            box.Background = Brushes.White;

        }
        private void GroupBox_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!(sender is GroupBox box)) return;

            if (box.State == GroupBoxState.Maximized) return;

            box.BorderBrush = Brushes.Black;
            box.BorderThickness = new Thickness(3);
            box.Background = Brushes.LightPink;
        }
    }
}
