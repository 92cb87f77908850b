// Stand-in for the DevExpress.Mvvm library (not served by any registry here): the result and
// command types, the service interfaces the program asks for, and the service containers that
// hand them out. Members only as the program calls them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace DevExpress.Mvvm
{
    public enum MessageResult { None, OK, Cancel, Yes, No }

    public class UICommand
    {
        public object Id { get; set; }
        public object Caption { get; set; }
        public bool IsDefault { get; set; }
        public bool IsCancel { get; set; }
    }

    public interface ISupportParentViewModel
    {
        object ParentViewModel { get; set; }
    }

    public interface IDispatcherService
    {
        void BeginInvoke(Action action);
    }

    public interface IMessageBoxService
    {
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }

    public interface INotification
    {
        Task ShowAsync();
    }

    public interface INotificationService
    {
        INotification CreatePredefinedNotification(string text1, string text2, string text3, object image);
    }

    public interface IDialogService
    {
        MessageBoxResult ShowDialog(MessageBoxButton dialogButtons, string title, string documentType, object viewModel);
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, string documentType, object viewModel);
    }

    public interface IDocument
    {
        object Id { get; set; }
        object Title { get; set; }
        bool DestroyOnClose { get; set; }
        void Show();
        void Close(bool force = true);
    }

    public interface IDocumentManagerService
    {
        IEnumerable<IDocument> Documents { get; }
        IDocument CreateDocument(string documentType, object viewModel);
        IDocument FindDocument(object viewModel);
    }

    /// <summary>
    /// Services by type and optional key. Default answers the DevExpress service interfaces that
    /// nobody registered with plain WPF-backed ones; a view model's own container falls back to it.
    /// </summary>
    public class ServiceContainer
    {
        static readonly ConditionalWeakTable<object, ServiceContainer> owners = new ConditionalWeakTable<object, ServiceContainer>();
        readonly Dictionary<(Type, string), object> services = new Dictionary<(Type, string), object>();
        readonly ServiceContainer parent;

        public ServiceContainer(ServiceContainer parent = null)
        {
            this.parent = parent;
        }

        public static ServiceContainer Default { get; } = new ServiceContainer();

        public static ServiceContainer Of(object owner)
        {
            return owner == null ? Default : owners.GetValue(owner, _ => new ServiceContainer(Default));
        }

        public void RegisterService(object service, string key = null)
        {
            foreach (var type in service.GetType().GetInterfaces())
                services[(type, key)] = service;
        }

        public void UnregisterService(object service)
        {
            foreach (var entry in new List<KeyValuePair<(Type, string), object>>(services))
                if (ReferenceEquals(entry.Value, service))
                    services.Remove(entry.Key);
        }

        public T GetService<T>(string key = null) where T : class
        {
            if (services.TryGetValue((typeof(T), key), out var service) || services.TryGetValue((typeof(T), null), out service))
                return (T)service;
            if (parent != null)
                return parent.GetService<T>(key);
            // Only the suite's own service interfaces have WPF-backed defaults.
            if (typeof(T).Assembly != typeof(ServiceContainer).Assembly)
                return null;
            // Unlike DevExpress, which gives null for a service that nobody registered, an
            // interface from this assembly is built here by Xpf.DefaultServices.Create and kept in
            // the parentless container for later calls.
            service = Xpf.DefaultServices.Create(typeof(T));
            if (service != null)
                services[(typeof(T), null)] = service;
            return (T)service;
        }
    }

    public static class ServiceExtensions
    {
        public static T GetService<T>(this object viewModel, string key = null) where T : class
        {
            // Any object gets a container here, weakly tied to it and falling back to Default;
            // DevExpress serves this only for view models that implement ISupportServices, as its
            // POCO types do, and throws for others.
            return ServiceContainer.Of(viewModel).GetService<T>(key);
        }
    }
}
