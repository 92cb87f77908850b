/*
 * Route tool kinds, bit or saw; Bit is the default 0.
 */
namespace ProGen.CIL.Geometry
{
    public enum RouteKind
    {
        Bit,
        Saw,
    }
}
