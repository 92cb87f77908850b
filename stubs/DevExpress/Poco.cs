// Stand-in for DevExpress.Mvvm.POCO (not served by any registry here). ViewModelSource builds at
// run time a subclass of a view model: it keeps the base constructors and overrides each public
// virtual property that has a setter, so that a new value runs the base setter, raises
// PropertyChanged and calls the protected On<Name>Changed() or On<Name>Changed(oldValue).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly ConcurrentDictionary<Type, Type> pocoTypes = new ConcurrentDictionary<Type, Type>();
        static readonly ModuleBuilder module = AssemblyBuilder
            .DefineDynamicAssembly(new AssemblyName("DevExpress.Mvvm.POCO.Generated"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("DevExpress.Mvvm.POCO.Generated");

        public static Type GetPOCOType(Type type)
        {
            lock (module)
                return pocoTypes.GetOrAdd(type, BuildType);
        }

        public static T Create<T>() where T : class
        {
            return (T)Activator.CreateInstance(GetPOCOType(typeof(T)));
        }

        public static Func<T1, T> Factory<T1, T>(Expression<Func<T1, T>> constructorExpression)
        {
            var ctor = PocoConstructor(constructorExpression);
            return a => (T)ctor.Invoke(new object[] { a });
        }

        public static Func<T1, T2, T> Factory<T1, T2, T>(Expression<Func<T1, T2, T>> constructorExpression)
        {
            var ctor = PocoConstructor(constructorExpression);
            return (a, b) => (T)ctor.Invoke(new object[] { a, b });
        }

        public static Func<T1, T2, T3, T4, T> Factory<T1, T2, T3, T4, T>(Expression<Func<T1, T2, T3, T4, T>> constructorExpression)
        {
            var ctor = PocoConstructor(constructorExpression);
            return (a, b, c, d) => (T)ctor.Invoke(new object[] { a, b, c, d });
        }

        /// <summary>Called by the generated setters.</summary>
        public static bool AreEqual<T>(T oldValue, T newValue)
        {
            return EqualityComparer<T>.Default.Equals(oldValue, newValue);
        }

        /// <summary>Called by the generated setters.</summary>
        public static void RaisePropertyChanged(PropertyChangedEventHandler handler, object sender, string propertyName)
        {
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }

        static ConstructorInfo PocoConstructor(LambdaExpression expression)
        {
            if (!(expression.Body is NewExpression body))
                throw new ArgumentException("The expression must call a constructor.", nameof(expression));
            var parameters = body.Constructor.GetParameters().Select(p => p.ParameterType).ToArray();
            return GetPOCOType(body.Type).GetConstructor(Instance, null, parameters, null);
        }

        /// <summary>
        /// The type built here implements at most INotifyPropertyChanged and adds no command
        /// properties; DevExpress POCO types also implement ISupportServices and
        /// ISupportParentViewModel and get a command for each public method.
        /// </summary>
        static Type BuildType(Type baseType)
        {
            var builder = module.DefineType(baseType.FullName + "_" + Guid.NewGuid().ToString("N"),
                TypeAttributes.Public | TypeAttributes.Class, baseType);
            foreach (var ctor in baseType.GetConstructors(Instance).Where(c => c.IsPublic || c.IsFamily || c.IsFamilyOrAssembly))
                DefineConstructor(builder, ctor);

            FieldInfo handler = null;
            MethodInfo raise = null;
            // When the base already implements INotifyPropertyChanged, the generated setters raise
            // no event at all; DevExpress instead calls the base's protected
            // RaisePropertyChanged(string).
            if (!typeof(INotifyPropertyChanged).IsAssignableFrom(baseType))
            {
                handler = DefinePropertyChanged(builder);
                raise = typeof(ViewModelSource).GetMethod(nameof(RaisePropertyChanged));
            }

            foreach (var property in baseType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // Only a public setter counts here, so a property with a protected setter is left
                // as it is; DevExpress makes such properties bindable as well.
                var setter = property.GetSetMethod();
                if (setter == null || !setter.IsVirtual || setter.IsFinal || property.GetIndexParameters().Length > 0)
                    continue;
                DefineProperty(builder, baseType, property, handler, raise);
            }
            return builder.CreateType();
        }

        static void DefineConstructor(TypeBuilder builder, ConstructorInfo ctor)
        {
            var parameters = ctor.GetParameters();
            var attributes = (ctor.IsPublic ? MethodAttributes.Public : MethodAttributes.Family) | MethodAttributes.HideBySig;
            var result = builder.DefineConstructor(attributes, CallingConventions.Standard, parameters.Select(p => p.ParameterType).ToArray());
            for (var i = 0; i < parameters.Length; i++)
                result.DefineParameter(i + 1, parameters[i].Attributes, parameters[i].Name);
            var il = result.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            for (short i = 1; i <= parameters.Length; i++)
                il.Emit(OpCodes.Ldarg, i);
            il.Emit(OpCodes.Call, ctor);
            il.Emit(OpCodes.Ret);
        }

        static FieldInfo DefinePropertyChanged(TypeBuilder builder)
        {
            builder.AddInterfaceImplementation(typeof(INotifyPropertyChanged));
            var field = builder.DefineField("propertyChanged", typeof(PropertyChangedEventHandler), FieldAttributes.Private);
            var @event = builder.DefineEvent(nameof(INotifyPropertyChanged.PropertyChanged), EventAttributes.None, typeof(PropertyChangedEventHandler));
            const MethodAttributes attributes = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final |
                MethodAttributes.HideBySig | MethodAttributes.NewSlot | MethodAttributes.SpecialName;
            foreach (var (name, combine) in new[] { ("add_PropertyChanged", "Combine"), ("remove_PropertyChanged", "Remove") })
            {
                var method = builder.DefineMethod(name, attributes, null, new[] { typeof(PropertyChangedEventHandler) });
                var il = method.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldfld, field);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Call, typeof(Delegate).GetMethod(combine, new[] { typeof(Delegate), typeof(Delegate) }));
                il.Emit(OpCodes.Castclass, typeof(PropertyChangedEventHandler));
                il.Emit(OpCodes.Stfld, field);
                il.Emit(OpCodes.Ret);
                if (combine == "Combine")
                    @event.SetAddOnMethod(method);
                else
                    @event.SetRemoveOnMethod(method);
                builder.DefineMethodOverride(method, typeof(INotifyPropertyChanged).GetMethod(name));
            }
            return field;
        }

        static void DefineProperty(TypeBuilder builder, Type baseType, PropertyInfo property, FieldInfo handler, MethodInfo raise)
        {
            var type = property.PropertyType;
            var baseGetter = property.GetGetMethod();
            var baseSetter = property.GetSetMethod();
            var result = builder.DefineProperty(property.Name, PropertyAttributes.None, type, null);
            const MethodAttributes attributes = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName;

            if (baseGetter != null && baseGetter.IsVirtual && !baseGetter.IsFinal)
            {
                var getter = builder.DefineMethod(baseGetter.Name, attributes, type, Type.EmptyTypes);
                var gil = getter.GetILGenerator();
                gil.Emit(OpCodes.Ldarg_0);
                gil.Emit(OpCodes.Call, baseGetter);
                gil.Emit(OpCodes.Ret);
                result.SetGetMethod(getter);
            }

            var setter = builder.DefineMethod(baseSetter.Name, attributes, null, new[] { type });
            var il = setter.GetILGenerator();
            var oldValue = il.DeclareLocal(type);
            var done = il.DefineLabel();
            if (baseGetter != null)
            {
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Call, baseGetter);
                il.Emit(OpCodes.Stloc, oldValue);
                il.Emit(OpCodes.Ldloc, oldValue);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Call, typeof(ViewModelSource).GetMethod(nameof(AreEqual)).MakeGenericMethod(type));
                il.Emit(OpCodes.Brtrue, done);
            }
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, baseSetter);
            if (handler != null)
            {
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldfld, handler);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, raise);
            }
            var changed = FindChangedMethod(baseType, property);
            if (changed != null)
            {
                il.Emit(OpCodes.Ldarg_0);
                if (changed.GetParameters().Length == 1)
                    il.Emit(OpCodes.Ldloc, oldValue);
                il.Emit(OpCodes.Call, changed);
            }
            il.MarkLabel(done);
            il.Emit(OpCodes.Ret);
            result.SetSetMethod(setter);
        }

        /// <summary>
        /// Looked up by name first, so that no other method's signature is ever resolved.
        /// </summary>
        static MethodInfo FindChangedMethod(Type baseType, PropertyInfo property)
        {
            // Only On<Name>Changed is looked up; DevExpress also calls an On<Name>Changing method
            // before the new value is set.
            var name = "On" + property.Name + "Changed";
            for (var type = baseType; type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMember(name, MemberTypes.Method, Instance | BindingFlags.DeclaredOnly).Cast<MethodInfo>())
                {
                    if (method.IsPrivate || method.IsAssembly || method.IsStatic)
                        continue;
                    var parameters = method.GetParameters();
                    if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType == property.PropertyType))
                        return method;
                }
            }
            return null;
        }
    }
}
