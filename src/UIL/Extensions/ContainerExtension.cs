/*
 * Lets XAML obtain an object of Type from Bootstrapper.GetInstance, and returns null in the
 * designer before the container is reached.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using ProGen.UIL.Views;
using SimpleInjector;

namespace ProGen.UIL.Extensions
{
    public class ContainerExtension:MarkupExtension
    {
        public Type Type { get; set; }
        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            _ = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            // Type must be set in the markup; without it the extension throws.
            _ = Type ?? throw new NullReferenceException(nameof(Type));
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return null;
            return Bootstrapper.GetInstance(Type);
        }
    }
}
