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

            scrollViewer.SizeChanged += OnAssociatedScrollViewerLayoutUpdated;
        }

        protected override void OnDetaching()
        {
            scrollViewer.SizeChanged -= OnAssociatedScrollViewerLayoutUpdated;

            base.OnDetaching();
        }

        /// <summary>
        /// Runs on every resize of the viewer, discarding any position the user scrolled to.
        /// </summary>
        private void OnAssociatedScrollViewerLayoutUpdated(object sender, System.EventArgs e)
        {
            scrollViewer.ScrollToBottom();
        }
    }
}
