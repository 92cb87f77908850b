/// <summary>
/// Base of the export pipeline's hole handlers; their bodies run hidden, so it holds nothing.
/// </summary>
internal abstract class HoleBase
{
}

/// <summary>
/// Two values taken together, as the export pipeline groups holes by diameter and depth.
/// </summary>
internal sealed class Pair2<T1, T2>
{
    public readonly T1 First;
    public readonly T2 Second;

    public Pair2(T1 first, T2 second)
    {
        First = first;
        Second = second;
    }
}
