using System;
using System.IO;

// Stand-in for the obfuscator's runtime that ran virtualized method bodies. Those bodies are not
// in the sources, so every call through a channel is refused with the key of the body it asked for.
internal static class Gateway
{
    internal static Channel GetChannel()
    {
        return new Channel();
    }

    internal static Stream GetStream()
    {
        return Stream.Null;
    }
}

internal sealed class Channel
{
    internal void Execute(Stream stream, string key, object[] args)
    {
        Invoke(stream, key, args);
    }

    internal object Invoke(Stream stream, string key, object[] args)
    {
        throw new NotSupportedException("The hidden body '" + key + "' is not part of the sources and cannot run.");
    }
}
