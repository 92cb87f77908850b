using ProGen.CIL.Contracts;

namespace ProGen.CIL.Models
{
    /// <summary>
    /// The shared services, resolved through the Bootstrapper's container.
    /// </summary>
    public static class ServiceLocator
    {
        public static IMain IMain => (IMain)Bootstrapper.GetInstance(typeof(IMain));

        public static INotifier INotifier => (INotifier)Bootstrapper.GetInstance(typeof(INotifier));
    }
}
