/*
 * A small dependency-injection container that maps service types to registrations and keeps one
 * instance per name for each registration. Resolve finds the registration under the lock, then
 * asks it for the named instance. On first use the registration builds that instance with its
 * factory, or with Create, which resolves each constructor parameter from the same container.
 * Registering a service again replaces its registration and drops the instances it held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// The application's container. Each registration keeps one instance per name: the default
    /// name (null, empty or <see cref="DefaultInstanceName"/>) gives the default instance, any
    /// other name its own instance, created on first use.
    /// </summary>
    public class VelbebexIoC
    {
        /// <summary>
        /// Resolve maps a null or empty name to this key, so all three spellings share one
        /// instance.
        /// </summary>
        public const string DefaultInstanceName = "VelbebexIoC.DefaultInstanceName";

        public static VelbebexIoC Default { get; } = new VelbebexIoC();

        /// <summary>
        /// Keyed by service type; guarded by _lock, which is never held while instances are built.
        /// </summary>
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly object _lock = new object();

        public Registration Register<TInterface, TImpl>() where TImpl : TInterface
        {
            return Register(typeof(TInterface), typeof(TImpl));
        }

        public Registration Register<T>()
        {
            return Register(typeof(T), typeof(T));
        }

        private Registration Register(Type service, Type implementation)
        {
            var registration = new Registration(this, implementation);
            // Overwrites any earlier registration for the service, discarding its cached
            // instances.
            lock (_lock)
                _registrations[service] = registration;
            return registration;
        }

        public bool IsRegistered<T>()
        {
            lock (_lock)
                return _registrations.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Removes the registration of T, and every registration that T implements.
        /// </summary>
        public void UnRegister<T>()
        {
            lock (_lock)
            {
                // Matches on the service key or on the implementation type, and collects the keys
                // before removing them so the dictionary is not changed while being enumerated.
                foreach (var key in _registrations.Where(r => r.Key == typeof(T) || r.Value.Implementation == typeof(T)).Select(r => r.Key).ToList())
                    _registrations.Remove(key);
            }
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        public T Resolve<T>(string name)
        {
            return (T)Resolve(typeof(T), name);
        }

        public object Resolve(Type type, string name = null)
        {
            Registration registration;
            lock (_lock)
                _registrations.TryGetValue(type, out registration);
            // Unregistered types fail here, including constructor parameters reached through
            // Create.
            if (registration == null)
                throw new InvalidOperationException($"{type.FullName} is not registered");
            return registration.GetInstance(string.IsNullOrEmpty(name) ? DefaultInstanceName : name);
        }

        /// <summary>
        /// Creates the type, filling its constructor's parameters from the container.
        /// </summary>
        public object Create(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // A constructor marked with the attribute wins, even a non-public one; otherwise the
            // public constructor with the fewest parameters is used.
            var constructor = constructors.FirstOrDefault(c => c.GetCustomAttribute<IoCConstructorAttribute>() != null)
                ?? constructors.Where(c => c.IsPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new InvalidOperationException($"{type.FullName} has no constructor to call");
            // Each parameter is resolved by type under the default name, so every parameter type
            // must itself be registered.
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }

        public sealed class Registration
        {
            private readonly VelbebexIoC _container;
            /// <summary>
            /// Named instances of this registration, with the instance dictionary itself as the
            /// lock.
            /// </summary>
            private readonly Dictionary<string, object> _instances = new Dictionary<string, object>();
            private Func<Type, object> _factory;

            internal Registration(VelbebexIoC container, Type implementation)
            {
                _container = container;
                Implementation = implementation;
            }

            internal Type Implementation { get; }

            /// <summary>
            /// Instances are made by the factory, given the implementation type, instead of by
            /// the constructor.
            /// </summary>
            public Registration Factory(Func<Type, object> factory)
            {
                _factory = factory;
                return this;
            }

            /// <summary>
            /// Creates the default instance now rather than on first use.
            /// </summary>
            public Registration PreCreateInstance()
            {
                // Builds and caches the default instance at once, so any construction error shows
                // up during registration.
                GetInstance(DefaultInstanceName);
                return this;
            }

            internal object GetInstance(string name)
            {
                lock (_instances)
                {
                    if (_instances.TryGetValue(name, out var instance))
                        return instance;
                }
                // Built outside the lock, so two threads asking for a new name at the same time
                // can each build an object.
                var created = _factory != null ? _factory(Implementation) : _container.Create(Implementation);
                lock (_instances)
                {
                    // Checked again: if another thread stored an instance first, that one is
                    // returned and the newly built object is dropped.
                    if (_instances.TryGetValue(name, out var instance))
                        return instance;
                    _instances[name] = created;
                    return created;
                }
            }
        }
    }
}
