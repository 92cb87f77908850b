/*
 * Detail kinds: simple, figured or bent; Simple is the default 0.
 */
namespace ProGen.CIL.Contracts
{
    public enum DetType
    {
        Simple,
        Figured,
        Bent,
    }
}
