/*
 * Keeps the selected detail's editing state in step with the property grid. Each change of the
 * grid's selected property value sets ActiveStep to that value when it is a RouteStep and to null
 * otherwise, and sets ActiveEditor to whether it was a RouteStep.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.PropertyGrid;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using ProGen.CIL.Models;
using System;
using System.ComponentModel;

namespace ProGen.UIL.Behaviors
{
    public class SelectedRouteBehavior : Behavior<PropertyGridControl>
    {
        /// <summary>
        /// The handler added through this descriptor is removed in OnDetaching, so the grid stops
        /// calling into a detached behavior.
        /// </summary>
        private readonly DependencyPropertyDescriptor _propertyDescriptor =
            DependencyPropertyDescriptor.FromProperty(PropertyGridControl.SelectedPropertyValueProperty, typeof(PropertyGridControl));
        /// <summary>
        /// Read once when the behavior is created, so a later change to ServiceLocator.IMain is not
        /// seen.
        /// </summary>
        private readonly IMain _main = ServiceLocator.IMain;

        private PropertyGridControl AssociatedGrid => AssociatedObject;

        
        protected override void OnAttached()
        {
            base.OnAttached();

            _propertyDescriptor.AddValueChanged(AssociatedGrid, OnSelectedPropertyValueChanged);
        }

        protected override void OnDetaching()
        {
            _propertyDescriptor.RemoveValueChanged(AssociatedGrid, OnSelectedPropertyValueChanged);

            base.OnDetaching();
        }

        private void OnSelectedPropertyValueChanged(object sender, EventArgs e)
        {
            // With no detail selected, the change is ignored and nothing is reset.
            if (_main.SelectedDet == null)
                return;
            var step = AssociatedGrid.SelectedPropertyValue as RouteStep;
            _main.SelectedDet.ActiveEditor = step != null;
            _main.SelectedDet.ActiveStep = step;
        }
    }
}
