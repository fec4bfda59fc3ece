/*
 * Keeps one factory per type and caches one instance per type. GetService creates the instance
 * lazily, and InitializeServices creates all of them eagerly. Current returns a static default
 * locator unless SetLocationProvider has installed a provider. The registry, the cache and each
 * factory delegate are used as lock objects, and creating a service always happens under its
 * factory's lock, so GetService and InitializeServices build a type's instance at most once
 * between them. InitializeServices holds a mutex for its whole run, and WaitForServiceInitialized
 * polls that mutex until the initialized flag is set.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Fenvaza.Simulator
{
    public class ServiceLocator : IServiceLocator
    {
        private readonly Mutex serviceInitializationMutex = new Mutex();
        /// <summary>
        /// Registration uses Add, so registering the same type twice throws ArgumentException.
        /// </summary>
        private readonly Dictionary<Type, Func<object>> registeredServices = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        /// <summary>
        /// When null, Current falls back to defaultProvider; passing null to SetLocationProvider
        /// restores that default.
        /// </summary>
        private static Func<IServiceLocator> locationProvider;
        private static readonly ServiceLocator defaultProvider = new ServiceLocator();
        public bool IsServicesInitialized { get; private set; }

        public static IServiceLocator Current
        {
            get
            {
                if (locationProvider == null)
                {
                    return defaultProvider;
                }
                else
                {
                    // The provider is called on every read of Current, so it alone decides whether
                    // callers share one locator.
                    return locationProvider();
                }
            }
        }

        public static void SetLocationProvider(Func<IServiceLocator> locationProvider)
        {
            ServiceLocator.locationProvider = locationProvider;
        }

        /// <summary>
        /// The factory returns object; a result of the wrong type fails with InvalidCastException
        /// only later, when GetService casts it to T.
        /// </summary>
        public void RegisterService<T>(Func<object> serviceCreator)
        {
            lock (registeredServices)
                registeredServices.Add(typeof(T), serviceCreator);
        }

        public bool IsServiceRegistered<T>()
        {
            Type t = typeof(T);
            bool registeredService;

            lock (registeredServices)
                registeredService = registeredServices.ContainsKey(t);

            return registeredService;
        }

        public T GetService<T>()
        {
            Type t = typeof(T);
            bool registeredService;

            lock (registeredServices)
                registeredService = registeredServices.ContainsKey(t);
            if (!registeredService)
                throw new KeyNotFoundException(string.Format("No service registered for type {0}", t));

            bool createdService;
            // Locking the factory serializes creation for this type: a second caller waits here,
            // then finds the cached instance and skips creation.
            lock (registeredServices[t])
            {
                lock (services)
                    createdService = services.ContainsKey(t);
                if (!createdService)
                {
                    // If the factory throws, nothing is cached, so the next call runs the factory
                    // again.
                    object service = registeredServices[t]();
                    lock (services)
                        services[t] = service;
                }
            }
            T fenvazaService;
            lock (services)
                fenvazaService = (T)services[t];

            return fenvazaService;
        }

        public void InitializeServices()
        {
            // The mutex is held until the finally block releases it on this same thread, which a
            // Mutex requires.
            serviceInitializationMutex.WaitOne();

            try
            {
                // Holding the registry lock for the whole loop keeps RegisterService from changing
                // the dictionary while it is being enumerated; registrations wait until
                // initialization ends.
                lock (registeredServices)
                {
                    foreach (KeyValuePair<Type, Func<object>> service in registeredServices)
                    {
                        lock (service.Value)
                        {
                            if (!services.ContainsKey(service.Key))
                            {
                                object s = service.Value();
                                lock (services)
                                    services[service.Key] = s;
                            }
                        }
                    }
                }

                // Reached only when every factory succeeded; an exception leaves through finally
                // with IsServicesInitialized still false.
                OnServicesIntitialized();
            }
            finally
            {
                serviceInitializationMutex.ReleaseMutex();
            }
        }

        public event EventHandler ServicesIntitialized;

        private void OnServicesIntitialized()
        {
            IsServicesInitialized = true;
            // The event is raised with a null sender, not the locator.
            ServicesIntitialized?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Each pass blocks while InitializeServices holds the mutex, releases it at once and
        /// sleeps 1 ms, so it returns only after some thread has completed InitializeServices.
        /// </summary>
        public void WaitForServiceInitialized()
        {
            while (!IsServicesInitialized)
            {
                serviceInitializationMutex.WaitOne();
                serviceInitializationMutex.ReleaseMutex();
                Thread.Sleep(1);
            }
        }
    }
}
