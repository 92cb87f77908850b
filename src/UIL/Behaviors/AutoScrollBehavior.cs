using DevExpress.Mvvm.UI.Interactivity;
using System.Windows;
using System.Windows.Controls;

namespace ProGen.UIL.Behaviors
{
    /// <summary>
    /// Keeps a log view pinned to its last line.
    /// </summary>
    public class AutoScrollBehavior : Behavior<ScrollViewer>
    {
        private ScrollViewer scrollViewer => AssociatedObject;

        protected override void OnAttached()
        {
            base.OnAttached();

            scrollViewer.LayoutUpdated += OnAssociatedScrollViewerLayoutUpdated;
        }

        protected override void OnDetaching()
        {
            scrollViewer.LayoutUpdated -= OnAssociatedScrollViewerLayoutUpdated;

            base.OnDetaching();
        }

        /// <summary>
        /// Runs after every layout pass, so new lines as well as a resize take the view to the last
        /// line, discarding any position the user scrolled to.
        /// </summary>
        private void OnAssociatedScrollViewerLayoutUpdated(object sender, System.EventArgs e)
        {
            scrollViewer.ScrollToBottom();
        }
    }
}
