/*
 * Provides container-style registration and resolution on top of Splat's global Locator, so every
 * registration made here is visible process-wide. Resolution first asks Splat. When nothing is
 * registered, it builds a Func<T> that resolves lazily or an array of all registrations for
 * IEnumerable<T>. New instances are built through the public constructor with the most resolvable
 * parameters. When EnablePropertyInjection is on, every resolved object also gets its writable
 * interface-typed properties filled from the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Splat;

namespace EvbeVo.v2.Client.BusinessLogic.Implementations
{
    public class TALNOFENSimpleContainer
    {
        public Action OnChangeTheme { get; set; }

        /// <summary>
        /// When true, every GetInstance and GetAllInstances result passes through BuildUp,
        /// including objects already built earlier, such as singletons.
        /// </summary>
        public bool EnablePropertyInjection { get; set; }

        public TALNOFENSimpleContainer()
        {
        }

        public void RegisterInstance(Type service, string key, object implementation)
        {
            Splat.Locator.CurrentMutable.RegisterConstant(implementation, service, key);
        }

        /// <summary>
        /// The factory runs on each resolve, so every request builds a fresh instance with freshly
        /// resolved constructor arguments.
        /// </summary>
        public void RegisterPerRequest(Type service, string key, Type implementation)
        {
            Splat.Locator.CurrentMutable.Register(() => BuildInstance(implementation), service, key);
        }

        public void RegisterSingleton(Type service, string key, Type implementation)
        {
            // Captured per call, so two RegisterSingleton calls for the same implementation each
            // create and keep their own instance.
            object singleton = null;
            Splat.Locator.CurrentMutable.RegisterLazySingleton(() => singleton ?? (singleton = BuildInstance(implementation)), service, key);
        }

        public void UnregisterHandler(Type service, string key)
        {
            // The check calls GetService, which runs a per-request factory or a not-yet-created
            // lazy singleton just to test for a handler.
            if (Splat.Locator.Current.GetService(service, key) != null)
            {
                Splat.Locator.CurrentMutable.UnregisterCurrent(service, key);
            }
        }

        public TService GetInstance<TService>(string key = null) where TService : class
        {
            var instance = Splat.Locator.Current.GetService<TService>(key);
            if (instance != null)
            {
                if (EnablePropertyInjection)
                {
                    BuildUp(instance);
                }
                return instance;
            }

            var serviceType = typeof(TService);

            // Any delegate type enters this branch, and the first generic argument becomes the
            // resolved type. For example, Func<IFoo> yields a lambda that calls GetInstance<IFoo>
            // each time it is invoked.
            if (delegateType.GetTypeInfo().IsAssignableFrom(serviceType.GetTypeInfo()))
            {
                var funcParamType = serviceType.GetTypeInfo().GenericTypeArguments[0];
                var factoryFactoryType = typeof(FactoryFactory<>).MakeGenericType(funcParamType);
                var factoryFactory = Activator.CreateInstance(factoryFactoryType);
                return factoryFactoryType.GetRuntimeMethod("Create", new[] { typeof(TALNOFENSimpleContainer) }).Invoke(factoryFactory, new object[] { this }) as TService;
            }

            // For IEnumerable<IFoo>, all IFoo registrations are copied into an IFoo[]. With none
            // registered, the result is an empty array rather than null.
            if (enumerableType.GetTypeInfo().IsAssignableFrom(serviceType.GetTypeInfo()) && serviceType.GetTypeInfo().IsGenericType)
            {
                var paramType = serviceType.GetTypeInfo().GenericTypeArguments[0];

                var items = GetAllInstances(paramType).ToList();
                var array = Array.CreateInstance(paramType, items.Count);
                for (var i = 0; i < array.Length; i++)
                {
                    if (EnablePropertyInjection)
                    {
                        BuildUp(items[i]);
                    }
                    array.SetValue(items[i], i);
                }
                return array as TService;
            }

            return null;
        }

        public object GetInstance(Type service, string key)
        {
            var instance = Splat.Locator.Current.GetService(service, key);
            if (instance != null)
            {
                if (EnablePropertyInjection)
                {
                    BuildUp(instance);
                }
                return instance;
            }

            if (service == null)
            {
                return null;
            }

            // Unlike the generic overload, this one only builds a factory for Func<> itself. Other
            // delegate types fall through and return null.
            if (delegateType.GetTypeInfo().IsAssignableFrom(service.GetTypeInfo()) && service.GetTypeInfo().IsGenericType && service.GetGenericTypeDefinition() == typeof(Func<>))
            {
                var funcParamType = service.GetTypeInfo().GenericTypeArguments[0];
                var factoryFactoryType = typeof(FactoryFactory<>).MakeGenericType(funcParamType);
                var factoryFactory = Activator.CreateInstance(factoryFactoryType);
                return factoryFactoryType.GetRuntimeMethod("Create", new[] { typeof(TALNOFENSimpleContainer) }).Invoke(factoryFactory, new object[] { this });
            }

            if (enumerableType.GetTypeInfo().IsAssignableFrom(service.GetTypeInfo()) && service.GetTypeInfo().IsGenericType)
            {
                var paramType = service.GetTypeInfo().GenericTypeArguments[0];

                var items = GetAllInstances(paramType).ToList();
                var array = Array.CreateInstance(paramType, items.Count);
                for (var i = 0; i < array.Length; i++)
                {
                    if (EnablePropertyInjection)
                    {
                        BuildUp(items[i]);
                    }
                    array.SetValue(items[i], i);
                }
                // The array is returned only if the requested type accepts it. For example,
                // IEnumerable<IFoo> is satisfied by IFoo[] while List<IFoo> gets null.
                return service.GetTypeInfo().IsAssignableFrom(array.GetType().GetTypeInfo()) ? array : null;
            }

            return null;
        }

        /// <summary>
        /// Exists so that a Func&lt;T&gt; for a type known only at runtime can be created through
        /// MakeGenericType and reflection.
        /// </summary>
        class FactoryFactory<T>
               where T : class
        {
            public Func<T> Create(TALNOFENSimpleContainer container)
            {
                return () => container.GetInstance<T>();
            }
        }

        /// <summary>
        /// Ignores Func and IEnumerable fallbacks, so only real registrations count as handled.
        /// </summary>
        public bool HasHandler(Type service, string key)
        {
            return Splat.Locator.Current.GetService(service, key) != null;
        }

        public IEnumerable<object> GetAllInstances(Type service, string key = null)
        {
            // A null result from Splat becomes an empty sequence. ToArray makes sure the objects
            // passed to BuildUp are the same ones returned, because re-enumerating could run
            // per-request factories again.
            var resultList = Splat.Locator.Current.GetServices(service, key)
                   ?? new object[0];
            var returnList = resultList.ToArray();

            foreach (var result in returnList)
            {
                if (EnablePropertyInjection && result != null)
                {
                    BuildUp(result);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Each readable and writable property whose type is an interface is resolved with a null
        /// key. Unresolved properties keep their value, and a failing setter is skipped. Since
        /// GetInstance may call BuildUp again, resolved services are built up recursively.
        /// </summary>
        public void BuildUp(object instance)
        {
            var properties = instance.GetType().GetRuntimeProperties()
                .Where(p => p.CanRead && p.CanWrite && p.PropertyType.GetTypeInfo().IsInterface);
            foreach (var prop in properties)
            {
                var service = GetInstance(prop.PropertyType, null);
                if (service != null)
                {
                    try
                    {
                        prop.SetValue(instance, service, null);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        protected T BuildInstance<T>() where T : class
        {
            var args = DetermineConstructorArgs(typeof(T));
            return ActivateInstance<T>(args);
        }

        protected object BuildInstance(Type type)
        {
            var args = DetermineConstructorArgs(type);
            return ActivateInstance(type, args);
        }

        /// <summary>
        /// With no arguments the parameterless overload is used. This is also the path when the
        /// type has no public constructor.
        /// </summary>
        protected static object ActivateInstance(Type type, object[] args)
        {
            if (args.Length == 0)
                return Activator.CreateInstance(type);

            return Activator.CreateInstance(type, args);
        }
        protected static T ActivateInstance<T>(object[] args)
        {
            if (args.Length == 0)
                return Activator.CreateInstance<T>();

            return (T)Activator.CreateInstance(typeof(T), args);
        }

        /// <summary>
        /// A constructor parameter with no handler still gets whatever GetInstance returns for it,
        /// which may be null, an array or a Func.
        /// </summary>
        object[] DetermineConstructorArgs(Type implementation)
        {
            var parameters = new List<object>();
            var constructor = SelectEligibleConstructor(implementation);
            if (constructor != null)
            {
                parameters.AddRange(constructor.GetParameters().Select(
                    info => GetInstance(info.ParameterType, null)));
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Public constructors are ranked by how many parameters have a registered handler, and
        /// ties keep declaration order. Example: with IA and IB registered, ctor(IA) scores 1 and
        /// ctor(IA, IB) scores 2, so the second is used. With only IA registered, both score 1 and
        /// the first declared wins. Scoring calls GetService, so it can build instances.
        /// </summary>
        ConstructorInfo SelectEligibleConstructor(Type type)
        {
            return type.GetTypeInfo().DeclaredConstructors
                .Where(c => c.IsPublic)
                .Select(c => new { Constructor = c, HandledParamters = c.GetParameters().Count(p => HasHandler(p.ParameterType, null)) })
                .OrderByDescending(c => c.HandledParamters)
                .Select(c => c.Constructor)
                .FirstOrDefault();
        }

        // Fluent API:
        public TALNOFENSimpleContainer Singleton<TImplementation>(string key = null) where TImplementation : class
        {
            // Registers the implementation under its own type as the service.
            return Singleton<TImplementation, TImplementation>(key);
        }

        public TALNOFENSimpleContainer Singleton<TService, TImplementation>(string key = null)
            where TImplementation : class, TService
        {
            // Every resolve after the first returns this cached instance. The captured variable is
            // separate for each Singleton call.
            TImplementation singleton = null;
            Splat.Locator.CurrentMutable.RegisterLazySingleton<TService>(
                    () => singleton ?? (singleton = BuildInstance<TImplementation>()),
                    key);
            return this;
        }

        public TALNOFENSimpleContainer PerRequest<TImplementation>(string key = null) where TImplementation : class
        {
            // BuildInstance<TImplementation> is the factory, so each resolve picks a constructor
            // and resolves its arguments again.
            Splat.Locator.CurrentMutable.Register(BuildInstance<TImplementation>, key);
            return this;
        }

        public TALNOFENSimpleContainer PerRequest<TService, TImplementation>(string key = null)
            where TImplementation : class, TService
        {
            Splat.Locator.CurrentMutable.Register<TService>(BuildInstance<TImplementation>, key);
            return this;
        }

        public TALNOFENSimpleContainer Instance<TService>(TService instance)
        {
            // Registered with a null key only, so a keyed lookup will not find it.
            Splat.Locator.CurrentMutable.RegisterConstant<TService>(instance, null);
            return this;
        }

        /// <summary>
        /// Every concrete type in the assembly that can be assigned to TService, and that the
        /// filter accepts, becomes a separate singleton registration under TService with a null
        /// key. Together they are returned by GetAllInstances&lt;TService&gt;. With no filter, all
        /// such types are taken.
        /// </summary>
        public TALNOFENSimpleContainer AllTypesOf<TService>(Assembly assembly, Func<Type, bool> filter = null)
        {
            if (filter == null)
            {
                filter = type => true;
            }

            var serviceType = typeof(TService);
            foreach (var type in assembly.DefinedTypes
                   .Where(type => serviceType.GetTypeInfo().IsAssignableFrom(type) &&
                          !type.IsAbstract && !type.IsInterface &&
                          filter(type.AsType())))
            {
                RegisterSingleton(typeof(TService), null, type.AsType());
            }

            return this;
        }

        public IEnumerable<TService> GetAllInstances<TService>(string key = null)
        {
            return GetAllInstances(typeof(TService), key).Cast<TService>();
        }


        public bool HasHandler<TService>(string key = null)
        {
            return HasHandler(typeof(TService), key);
        }

        public void UnregisterHandler<TService>(string key = null)
        {
            UnregisterHandler(typeof(TService), key);
        }

        /// <summary>
        /// Base types for the IsAssignableFrom checks that decide when a Func or IEnumerable
        /// fallback is built.
        /// </summary>
        private static readonly Type delegateType = typeof(Delegate);
        private static readonly Type enumerableType = typeof(System.Collections.IEnumerable);
    }
}
