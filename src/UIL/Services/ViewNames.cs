namespace ProGen.UIL.Services
{
    /// <summary>
    /// Documents of the main window's dock layout: the services' keys and the views' names.
    /// </summary>
    public static class DockLayoutViewNames
    {
        public const string TableBook = "TableBook";
        public const string DispatchViewModel = "DispatchViewModel";
        public const string DetsTable = "DetsTableView";
    }

    /// <summary>
    /// The table of the selected panel's holes.
    /// </summary>
    public static class GroovesTableViewNames
    {
        public const string Main = "HolesTableView";
        public const string Title = "Отверстия";
    }
}
