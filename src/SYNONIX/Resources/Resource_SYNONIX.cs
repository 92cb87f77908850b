namespace ProGen.SYNONIX.Resources
{
    /// <summary>
    /// Groove label formats: one width and the depth, or the opening and inner widths and the depth.
    /// </summary>
    public static class Resource_SYNONIX
    {
        public const string Str_GrooveExt1 = "{0}x{1}";

        public const string Str_GrooveExt2 = "{0}/{1}x{2}";
    }
}
