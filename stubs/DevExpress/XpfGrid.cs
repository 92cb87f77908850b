// Stand-in for DevExpress.Xpf.Bars and DevExpress.Xpf.Grid (not served by any registry here).
// The grid is a plain WPF DataGrid: its context menu shows the items a ShowGridMenu handler adds,
// and its layout file keeps the columns' order and widths. Spreadsheet export belongs to the suite
// and is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : EventArgs
    {
    }

    public class BarItem : DependencyObject
    {
        public object Content { get; set; }
        public ImageSource Glyph { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal virtual void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs());
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarCheckItem : BarItem
    {
        public bool? IsChecked { get; set; }

        internal override void PerformClick()
        {
            IsChecked = IsChecked != true;
            base.PerformClick();
        }
    }

    public class BarItemLinkSeparator
    {
    }
}

namespace DevExpress.Xpf.Grid
{
    using DevExpress.Xpf.Bars;

    public class GridMenuEventArgs : EventArgs
    {
        public IList<object> Customizations { get; } = new List<object>();
    }

    public class ItemsSourceChangedEventArgs : EventArgs
    {
    }

    public static class DataControlSerializationOptions
    {
        public static readonly DependencyProperty AddNewColumnsProperty =
            DependencyProperty.RegisterAttached("AddNewColumns", typeof(bool), typeof(DataControlSerializationOptions), new PropertyMetadata(true));

        public static readonly DependencyProperty RemoveOldColumnsProperty =
            DependencyProperty.RegisterAttached("RemoveOldColumns", typeof(bool), typeof(DataControlSerializationOptions), new PropertyMetadata(true));

        public static void SetAddNewColumns(DependencyObject element, bool value) => element.SetValue(AddNewColumnsProperty, value);

        public static void SetRemoveOldColumns(DependencyObject element, bool value) => element.SetValue(RemoveOldColumnsProperty, value);
    }

    public class TableView
    {
        internal GridControl Grid { get; set; }

        public event EventHandler<GridMenuEventArgs> ShowGridMenu;

        public Brush AlternateRowBackground
        {
            get => Grid.AlternatingRowBackground;
            set => Grid.AlternatingRowBackground = value;
        }

        /// <summary>
        /// These three are stored but change nothing in this stub; DevExpress uses them for smooth
        /// scrolling, the conditional formatting menu and the summary row.
        /// </summary>
        public bool AllowPerPixelScrolling { get; set; }
        public bool AllowConditionalFormattingMenu { get; set; }
        public bool ShowTotalSummary { get; set; }

        public bool AutoWidth
        {
            get => Grid.ColumnWidth.IsStar;
            set => Grid.ColumnWidth = value ? new DataGridLength(1, DataGridLengthUnitType.Star) : DataGridLength.Auto;
        }

        /// <summary>
        /// This throws here; DevExpress writes the grid's rows to an XLSX file at the path.
        /// </summary>
        public void ExportToXlsx(string fileName)
        {
            throw new NotSupportedException("Spreadsheet export belongs to the DevExpress suite, which is not part of this build.");
        }

        internal GridMenuEventArgs RaiseShowGridMenu()
        {
            var args = new GridMenuEventArgs();
            ShowGridMenu?.Invoke(this, args);
            return args;
        }
    }

    public class GridControl : DataGrid
    {
        TableView view;

        public GridControl()
        {
            View = new TableView();
            ContextMenuOpening += OnContextMenuOpening;
            ContextMenu = new ContextMenu();
        }

        public TableView View
        {
            get => view;
            set
            {
                view = value;
                view.Grid = this;
            }
        }

        public event EventHandler<ItemsSourceChangedEventArgs> ItemsSourceChanged;

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            ItemsSourceChanged?.Invoke(this, new ItemsSourceChangedEventArgs());
        }

        /// <summary>
        /// Only each column's header text, position and width are kept, and columns are matched by
        /// header; DevExpress's layout also holds sorting, grouping and filters and matches columns
        /// by field name.
        /// </summary>
        public void SaveLayoutToXml(string path)
        {
            new XElement("Layout", Columns.Select(c => new XElement("Column",
                new XAttribute("Header", c.Header?.ToString() ?? string.Empty),
                new XAttribute("DisplayIndex", c.DisplayIndex),
                new XAttribute("Width", c.ActualWidth)))).Save(path);
        }

        public void RestoreLayoutFromXml(string path)
        {
            foreach (var element in XElement.Load(path).Elements("Column"))
            {
                var column = Columns.FirstOrDefault(c => (c.Header?.ToString() ?? string.Empty) == (string)element.Attribute("Header"));
                if (column == null)
                    continue;
                column.DisplayIndex = Math.Min((int)element.Attribute("DisplayIndex"), Columns.Count - 1);
                column.Width = new DataGridLength((double)element.Attribute("Width"));
            }
        }

        void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Only the items that ShowGridMenu handlers add are shown; DevExpress starts from its
            // own built-in menu items.
            ContextMenu.Items.Clear();
            foreach (var item in View.RaiseShowGridMenu().Customizations)
            {
                if (item is BarItem barItem)
                {
                    var menuItem = new MenuItem { Header = barItem.Content, IsCheckable = barItem is BarCheckItem, IsChecked = (barItem as BarCheckItem)?.IsChecked == true };
                    menuItem.Click += (s, a) => barItem.PerformClick();
                    ContextMenu.Items.Add(menuItem);
                }
                else
                    ContextMenu.Items.Add(new Separator());
            }
        }
    }
}
