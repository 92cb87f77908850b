/*
 * Segment kinds; Line is 0, so a default segment type is Line.
 */
namespace ProGen.CIL.Contracts
{
    public enum SegType
    {
        Line,
        Arc,
    }
}
