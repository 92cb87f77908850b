// Stand-in for DevExpress.Xpf.LayoutControl and DevExpress.Xpf.PropertyGrid (not served by any
// registry here). Plain WPF shells: a wrapping items control, a group box with a state, and a
// property grid that lists the selected object's browsable properties with plain editors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.LayoutControl
{
    public enum GroupBoxState { Normal, Minimized, Maximized }

    public class GroupBox : HeaderedContentControl
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), typeof(GroupBoxState), typeof(GroupBox),
            new PropertyMetadata(GroupBoxState.Normal, (d, e) => ((GroupBox)d).StateChanged?.Invoke(d, EventArgs.Empty)));

        /// <summary>
        /// State only raises StateChanged here; a DevExpress group box also collapses its content
        /// when Minimized and fills its layout control when Maximized.
        /// </summary>
        public GroupBoxState State
        {
            get => (GroupBoxState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public event EventHandler StateChanged;
    }

    public class FlowLayoutControl : ItemsControl
    {
        public FlowLayoutControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
        }

        /// <summary>The element made for each item from the item template.</summary>
        public IEnumerable<FrameworkElement> GetLogicalChildren(bool visibleOnly)
        {
            for (var i = 0; i < Items.Count; i++)
            {
                if (!(ItemContainerGenerator.ContainerFromIndex(i) is ContentPresenter presenter) || VisualTreeHelper.GetChildrenCount(presenter) == 0)
                    continue;
                if (VisualTreeHelper.GetChild(presenter, 0) is FrameworkElement child && (!visibleOnly || child.IsVisible))
                    yield return child;
            }
        }
    }
}

namespace DevExpress.Xpf.PropertyGrid
{
    public class PropertyGridControl : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGridControl),
            new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).Build()));

        public static readonly DependencyProperty SelectedPropertyValueProperty = DependencyProperty.Register(
            nameof(SelectedPropertyValue), typeof(object), typeof(PropertyGridControl));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        public object SelectedPropertyValue
        {
            get => GetValue(SelectedPropertyValueProperty);
            set => SetValue(SelectedPropertyValueProperty, value);
        }

        /// <summary>Makes the new items of the collections the grid shows.</summary>
        public IInstanceInitializer NewItemInitializer { get; set; }

        void Build()
        {
            var rows = new StackPanel();
            if (SelectedObject != null)
            {
                // Properties are listed flat, in descriptor order; DevExpress groups them by their
                // Category attribute and sorts them.
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(SelectedObject))
                {
                    if (!property.IsBrowsable)
                        continue;
                    var label = new TextBlock { Text = property.DisplayName, ToolTip = property.Description, Margin = new Thickness(2), FontWeight = FontWeights.SemiBold };
                    rows.Children.Add(label);
                    rows.Children.Add(CreateEditor(property));
                }
            }
            Content = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        FrameworkElement CreateEditor(PropertyDescriptor property)
        {
            var binding = new Binding(property.Name) { Source = SelectedObject, Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
            var templateKey = property.Attributes.OfType<PropertyGridEditorAttribute>().FirstOrDefault()?.TemplateKey;
            if (templateKey != null && TryFindResource(templateKey) is DataTemplate template)
                return new ContentControl { Content = SelectedObject, ContentTemplate = template };
            var type = property.PropertyType;
            if (type == typeof(bool))
                return Bound(new CheckBox(), ToggleButton.IsCheckedProperty, binding);
            if (type.IsEnum)
                return Bound(new ComboBox { ItemsSource = Enum.GetValues(type) }, Selector.SelectedItemProperty, binding);
            if (type == typeof(string) || type.IsPrimitive)
                return Bound(new TextBox(), TextBox.TextProperty, binding);
            if (typeof(IList).IsAssignableFrom(type))
                return CreateListEditor(property);
            // Any other type is shown as read-only text that selects its value on click;
            // DevExpress expands such an object into its own nested properties.
            var value = new TextBlock { Margin = new Thickness(4, 0, 0, 4) };
            value.MouseLeftButtonDown += (s, e) => SelectedPropertyValue = property.GetValue(SelectedObject);
            return Bound(value, TextBlock.TextProperty, new Binding(property.Name) { Source = SelectedObject, Mode = BindingMode.OneWay });
        }

        FrameworkElement CreateListEditor(PropertyDescriptor property)
        {
            var list = new ListBox { MaxHeight = 200 };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(property.Name) { Source = SelectedObject, Mode = BindingMode.OneWay });
            list.SelectionChanged += (s, e) => SelectedPropertyValue = list.SelectedItem;
            var panel = new StackPanel();
            panel.Children.Add(list);
            if (NewItemInitializer != null)
            {
                var add = new Button { Content = "+", HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 24 };
                add.Click += (s, e) =>
                {
                    // Only the first of Types is ever built; DevExpress lets the user choose among
                    // them when there are several.
                    var item = NewItemInitializer.CreateInstance(NewItemInitializer.Types.FirstOrDefault());
                    if (item != null && property.GetValue(SelectedObject) is IList items)
                    {
                        items.Add(item);
                        list.SelectedItem = item;
                    }
                };
                panel.Children.Add(add);
            }
            return panel;
        }

        static FrameworkElement Bound(FrameworkElement element, DependencyProperty target, Binding binding)
        {
            element.Margin = new Thickness(4, 0, 0, 4);
            element.SetBinding(target, binding);
            return element;
        }
    }
}
