using System;

/// <summary>
/// The program's one way to its container: App.ConfigureContainer hands over the resolver, and
/// the view models and views resolve their services through it.
/// </summary>
public static class Bootstrapper
{
    private static Func<Type, object> _resolver;

    public static void SetResolver(Func<Type, object> resolver)
    {
        _resolver = resolver;
    }

    public static object GetInstance(Type type)
    {
        return _resolver(type);
    }
}
