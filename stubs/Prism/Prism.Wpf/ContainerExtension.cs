// Stand-in for Prism's dependency injection container (Prism library over DryIoc): registered
// singletons, and every other class built through its widest constructor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Ioc
{
    public class ContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly Dictionary<Type, Type> singletons = new();
        private readonly Dictionary<Type, object> instances = new();

        internal Dictionary<string, (Type View, Type ViewModel)> Dialogs { get; } = new();

        public void RegisterInstance<TInterface>(TInterface instance) where TInterface : notnull => instances[typeof(TInterface)] = instance;

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => singletons[typeof(TFrom)] = typeof(TTo);

        public void RegisterDialog<TView, TViewModel>(string name) => Dialogs[name] = (typeof(TView), typeof(TViewModel));

        public T Resolve<T>() => (T)Resolve(typeof(T));

        internal object Resolve(Type type)
        {
            if (instances.TryGetValue(type, out var instance))
            {
                return instance;
            }
            if (singletons.TryGetValue(type, out var implementation))
            {
                return instances[type] = Create(implementation);
            }
            return Create(type);
        }

        private object Create(Type type)
        {
            // Takes the constructor with the most parameters even when some of them can't be
            // resolved, whereas Prism's DryIoc rules pick the widest constructor whose arguments
            // all resolve.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
