/*
 * Turns off the DevExpress border effect of the associated window once, when the behavior
 * attaches; detaching does not restore it.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;

namespace ProGen.UIL.Behaviors
{
    public class WindowBorderEffectBehavior : Behavior<DXWindow>
    {
        private DXWindow AssociatedWindow => AssociatedObject;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedWindow.BorderEffect = BorderEffect.None;
        }
    }
}
