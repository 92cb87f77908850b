// Stand-in for DevExpress.Mvvm.DataAnnotations and DevExpress.Mvvm.Native (not served by any
// registry here): the attributes, the new-item initializer contract and the ForEach helper.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(bool isCommand = true)
        {
            IsCommand = isCommand;
        }

        public bool IsCommand { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyGridEditorAttribute : Attribute
    {
        public string TemplateKey { get; set; }
    }
}

namespace DevExpress.Mvvm.Native
{
    public class TypeInfo
    {
        public TypeInfo(Type type, string name = null)
        {
            Type = type;
            Name = name ?? type.Name;
        }

        public Type Type { get; }
        public string Name { get; }
    }

    public interface IInstanceInitializer
    {
        IEnumerable<TypeInfo> Types { get; }
        object CreateInstance(TypeInfo type = null);
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in new List<T>(source))
                action(item);
        }
    }
}

namespace DevExpress.Xpf.CodeView.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> items)
        {
            foreach (var item in new List<T>(items))
                target.Add(item);
        }
    }
}
