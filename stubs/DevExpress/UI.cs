// Stand-in for DevExpress.Mvvm.UI (not served by any registry here): behaviors attached through
// Interaction.Behaviors, and ServiceBase, a behavior that offers itself as a service to the view
// model in its element's DataContext.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        internal abstract void Attach(DependencyObject element);
        internal abstract void Detach();
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        internal override void Attach(DependencyObject element)
        {
            AssociatedObject = (T)element;
            OnAttached();
        }

        internal override void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public class BehaviorCollection : ObservableCollection<Behavior>
    {
        internal DependencyObject Owner { get; set; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Behavior behavior in e.OldItems)
                    behavior.Detach();
            if (e.NewItems != null)
                foreach (Behavior behavior in e.NewItems)
                    behavior.Attach(Owner);
            base.OnCollectionChanged(e);
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            if (!(element.GetValue(BehaviorsProperty) is BehaviorCollection behaviors))
            {
                behaviors = new BehaviorCollection { Owner = element };
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    public abstract class ServiceBase : Behavior<FrameworkElement>
    {
        object owner;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            Register(AssociatedObject.DataContext);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            Register(null);
            base.OnDetaching();
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Register(e.NewValue);
        }

        /// <summary>
        /// The view model in any DataContext gets this service through ServiceContainer.Of;
        /// DevExpress registers a service only with a view model that implements ISupportServices.
        /// </summary>
        void Register(object viewModel)
        {
            if (owner != null)
                ServiceContainer.Of(owner).UnregisterService(this);
            owner = viewModel;
            if (owner != null)
                ServiceContainer.Of(owner).RegisterService(this);
        }
    }
}
