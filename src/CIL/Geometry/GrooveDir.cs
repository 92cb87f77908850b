/*
 * Groove orientation, horizontal or vertical; Horizontal is the default 0.
 */
namespace ProGen.CIL.Geometry
{
    public enum GrooveDir
    {
        Horizontal,
        Vertical,
    }
}
