/*
 * Declares a type-keyed service registry: factories are registered per type argument, services are
 * looked up by type, and initialization has a method, event, flag and wait.
 */
using System;

namespace Fenvaza.Simulator
{
    public interface IServiceLocator
    {
        void RegisterService<T>(Func<object> serviceCreator);

        bool IsServiceRegistered<T>();

        T GetService<T>();

        void InitializeServices();

        event EventHandler ServicesIntitialized;

        bool IsServicesInitialized { get; }

        void WaitForServiceInitialized();
    }
}
