/*
 * Saves the application settings when the ribbon window that hosts the associated element closes.
 * On load, the element's direct parent is taken as a DXRibbonWindow and its Closed event is
 * hooked. On close, Bootstrapper resolves an instance of the type named by MainVM, which must
 * implement IMain, and Save is called on its Par.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using ProGen.CIL.Contracts;
using System;
using System.Windows;

namespace ProGen.UIL.Behaviors
{
    public partial class PanelClosingBehavior : Behavior<FrameworkElement>
    {
        private DXWindow _window;
        private Type _mainVM;
        public Type MainVM { 
            get { 
                return _mainVM; 
            } 
            set { 
                _mainVM = value; 
            } 
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            if (_window != null)
                _window.Closed -= Window_Closed;
            base.OnDetaching();
        }

        private void OnLoaded(object sender, System.EventArgs e)
        {
            // Only a direct parent counts, so an element nested deeper, or hosted by another
            // window type, triggers no save on close.
            _window = ((FrameworkElement)sender).Parent as DXRibbonWindow;
            if (_window != null)
                _window.Closed += Window_Closed;
        }

        /// <summary>
        /// Saves the settings through the main view model of the type MainVM names.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ((IMain)Bootstrapper.GetInstance(MainVM)).Par.Save();
        }
    }
}
