/*
 * Saves and restores the layout of a DevExpress grid in a per-grid XML file, and adds items to the
 * grid's context menu to save or reset that layout, export the rows to an Excel file and open it,
 * and toggle compact width and totals. Attaching hooks the grid's Loaded and ItemsSourceChanged
 * events. On each load the grid's serialization options are set, the menu items are made once, and
 * any saved layout is restored. The layout file is named from Name under a relative "layouts"
 * folder, while the Excel file is named from Desc in the user's documents folder. A file that
 * fails to restore is deleted.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Grid;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ProGen.UIL.Behaviors
{
    /// <summary>
    /// The grid's View must be a TableView, because Table casts it on every use and the cast throws
    /// for any other view type.
    /// </summary>
    public class KeepLayoutBehavior : Behavior<GridControl>
    {
        private string _name;
        /// <summary>
        /// Selects the layout file layouts\&lt;Name&gt;.layout, so two grids given the same Name
        /// read and write one shared file.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        private string _desc;
        /// <summary>
        /// Base name of the Excel file in the user's Personal folder; when null or empty, both the
        /// export and the open actions fall back to wipdata.xlsx.
        /// </summary>
        public string Desc
        {
            get => _desc;
            set => _desc = value;
        }

        /// <summary>
        /// Created once by SetupColumnMenu and reused each time the menu opens; a null _autoWidth
        /// means they do not exist yet.
        /// </summary>
        private BarCheckItem _autoWidth;
        private BarCheckItem _showTotalSummary;
        private BarButtonItem _saveLayout;
        private BarButtonItem _clearLayout;
        private BarButtonItem _excelExport;
        private BarButtonItem _excelOpen;

        private GridControl Grid => AssociatedObject;
        private TableView Table => (TableView)Grid.View;

        protected override void OnAttached()
        {
            base.OnAttached();

            Grid.Loaded += OnGridLoaded;
            Grid.ItemsSourceChanged += GridItemsSourceChanged;
        }

        protected override void OnDetaching()
        {
            Grid.Loaded -= OnGridLoaded;
            Table.ShowGridMenu -= CustomizeMenu;
            Grid.ItemsSourceChanged -= GridItemsSourceChanged;

            ClearColumnMenu();

            base.OnDetaching();

        }

        /// <summary>
        /// Order matters: the serialization settings and menu items must exist before LoadLayout,
        /// which restores through them and writes the items' check state. The grid loads again
        /// after each unload (a tab switch), and the menu is hooked and its items made only once.
        /// </summary>
        private void OnGridLoaded(object sender, System.EventArgs e)
        {
            SetupGrid();
            Table.ShowGridMenu -= CustomizeMenu;
            Table.ShowGridMenu += CustomizeMenu;
            if (_autoWidth == null)
                SetupColumnMenu();

            LoadLayout();
        }

        private void SetupGrid()
        {
            // Every grid using this behavior gets the same serialization ID, so layouts are kept
            // apart only by their file names.
            DXSerializer.SetSerializationID(Grid, "layout_id");
            DXSerializer.SetStoreLayoutMode(Grid, StoreLayoutMode.Default);
            // With both options off, restoring keeps the grid's own column set: columns in the
            // file that the grid lacks are not added, and grid columns the file lacks are kept.
            DataControlSerializationOptions.SetAddNewColumns(Grid, false);
            DataControlSerializationOptions.SetRemoveOldColumns(Grid, false);
            Table.AlternateRowBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 240, 255, 240));
            Table.AllowPerPixelScrolling = true; 
            Table.AllowConditionalFormattingMenu = true;
        }

        private void SetupColumnMenu()
        {
            // Starts checked, and _showTotalSummary starts unchecked; LoadLayout only ever sets
            // these items to checked and never clears them.
            _autoWidth = new BarCheckItem { IsChecked = true };
            _autoWidth.Content = "Компактный вид таблицы";
            _autoWidth.ItemClick += OnAutoWidthChanged;

            _showTotalSummary = new BarCheckItem { IsChecked = false };
            _showTotalSummary.Content = "Итоги";
            _showTotalSummary.ItemClick += OnTotalSummaryChanged;

            _saveLayout = new BarButtonItem();
            _saveLayout.Glyph = new BitmapImage(new System.Uri("../../Resources/img/save_layout.png", System.UriKind.Relative));
            _saveLayout.Content = "Сохранить вид";
            _saveLayout.ItemClick += SaveLayoutClick;

            _clearLayout = new BarButtonItem();
            _clearLayout.Glyph = new BitmapImage(new System.Uri("../../Resources/img/clear_layout.png", System.UriKind.Relative));
            _clearLayout.Content = "Сбросить вид";
            _clearLayout.ItemClick += ClearLayoutClick;

            _excelExport = new BarButtonItem();
            _excelExport.Glyph = new BitmapImage(new System.Uri("../../Resources/img/export_excel.png", System.UriKind.Relative));
            _excelExport.Content = "Экспорт в Excel";
            _excelExport.ItemClick += ExportExcelClick;

            _excelOpen = new BarButtonItem();
            _excelOpen.Glyph = new BitmapImage(new System.Uri("../../Resources/img/open_excel.png", System.UriKind.Relative));
            _excelOpen.Content = "Открыть в Excel";
            _excelOpen.ItemClick += OpenExcelClick;
        }

        private void ClearColumnMenu()
        {
            _autoWidth.ItemClick -= OnAutoWidthChanged;
            _showTotalSummary.ItemClick -= OnTotalSummaryChanged;
            _saveLayout.ItemClick -= SaveLayoutClick;
            _clearLayout.ItemClick -= ClearLayoutClick;
            _excelExport.ItemClick -= ExportExcelClick;
            _excelOpen.ItemClick -= OpenExcelClick;
        }

        private void CustomizeMenu(object sender, GridMenuEventArgs e)
        {
            // Adds the same item instances on every opening, with new separators that split the
            // items into layout, Excel and view groups.
            e.Customizations.Add(new BarItemLinkSeparator() );
            e.Customizations.Add(_saveLayout);
            e.Customizations.Add(_clearLayout);
            e.Customizations.Add(new BarItemLinkSeparator());
            e.Customizations.Add(_excelExport);
            e.Customizations.Add(_excelOpen);
            e.Customizations.Add(new BarItemLinkSeparator());
            e.Customizations.Add(_autoWidth);
            e.Customizations.Add(_showTotalSummary);
        }

        /// <summary>
        /// Replacing the data source reapplies the saved layout. Before the grid has loaded the
        /// menu items do not exist yet, and OnGridLoaded applies the layout.
        /// </summary>
        private void GridItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            if (_autoWidth != null)
                LoadLayout();
        }

        private void OnAutoWidthChanged(object sender, ItemClickEventArgs e)
        {
            // Copies the item's check state to the view; the cast assumes IsChecked is not null.
            Table.AutoWidth = (bool)_autoWidth.IsChecked;
        }

        private void OnTotalSummaryChanged(object sender, ItemClickEventArgs e)
        {
            Table.ShowTotalSummary = (bool)_showTotalSummary.IsChecked;
        }

        private void SaveLayoutClick(object sender, ItemClickEventArgs e)
        {
            // The path is relative, so the folder is created under the process's current
            // directory.
            if (!Directory.Exists("layouts")) 
                Directory.CreateDirectory("layouts");
            Grid.SaveLayoutToXml("layouts\\" +  Name + ".layout");
        }

        private void ClearLayoutClick(object sender, ItemClickEventArgs e)
        {
            // Only deletes the file, so the grid keeps its current layout; the next load or data
            // source change then finds no file and leaves the grid as it is.
            string filePath = "layouts\\" + Name + ".layout";
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        private void ExportExcelClick(object sender, ItemClickEventArgs e)
        {
            // Example: Desc "Orders" gives <Personal>\Orders.xlsx. OpenExcelClick builds the same
            // path, so it only finds a file exported under the current Desc.
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Desc + ".xlsx");
            if (string.IsNullOrEmpty(Desc))
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "wipdata.xlsx");
            try
            {
                // Any error, such as a file locked by another program, is shown in a message box
                // instead of being passed on.
                Table.ExportToXlsx(fileName);
            }
            catch(Exception exc)
            {
                MessageBox.Show(exc.Message, "Ошибка экспорта", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OpenExcelClick(object sender, ItemClickEventArgs e)
        {
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Desc + ".xlsx");
            if (string.IsNullOrEmpty(Desc))
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "wipdata.xlsx");
            try
            {
                if (File.Exists(fileName))
                {
                    // Opens the file through the shell with the application associated with .xlsx.
                    System.Diagnostics.Process.Start(fileName);
                }
                else
                {
                    MessageBox.Show("Экспортируемый файл не найден по пути:\n" + fileName, "Ошибка открытия файла", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Ошибка экспорта", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void LoadLayout()
        {
            // No saved file is not an error: the grid keeps its current layout.
            var layoutPath = "layouts\\" + Name + ".layout";
            if (!File.Exists(layoutPath))
                return;
            try
            {
                Grid.RestoreLayoutFromXml(layoutPath);
                // Reads the restored view properties back into the check items, but only to set
                // them checked, so a restored false leaves the item's earlier state.
                if (Table.AutoWidth)
                    _autoWidth.IsChecked = true;
                if(Table.ShowTotalSummary)
                    _showTotalSummary.IsChecked = true;

            }
            catch (Exception)
            {
                // Deletes the unreadable file so that later loads fall back to the grid's defaults
                // instead of failing in the same way.
                ClearLayoutClick(null, null);
            }
        }

    }
}
