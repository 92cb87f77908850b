// Stand-in for the obfuscator's runtime string table. The program's own strings are hidden
// behind numeric ids and stay hidden: each id answers with the stable key "h" + id, never with
// the text it stood for.
internal static class EmbeddedStrings
{
    internal static string LookupString(int id)
    {
        return "h" + id;
    }
}
