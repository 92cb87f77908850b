/*
 * Kinds of contour: outer, inner, groove or notch; Outer is 0.
 */
namespace ProGen.CIL.Contracts
{
    public enum ContourType
    {
        Outer,
        Inner,
        Groove,
        Notch,
    }
}
